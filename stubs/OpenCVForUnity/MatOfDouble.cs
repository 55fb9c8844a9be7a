// Stand-in for OpenCVForUnity's MatOfDouble: a column of doubles (CV_64FC1), e.g. the per-channel
// results of Core.meanStdDev.
namespace OpenCVForUnity
{
    public class MatOfDouble : Mat
    {
        public MatOfDouble()
        {
        }
    }
}
