// Stand-in for OpenCVForUnity's MatOfPoint: a column of integer 2D points (CV_32SC2, one point a row).
namespace OpenCVForUnity
{
    public class MatOfPoint : Mat
    {
        public MatOfPoint()
        {
        }

        /// <summary>Makes room for elemNumber points.</summary>
        public void alloc(int elemNumber)
        {
            if (elemNumber > 0)
                create(elemNumber, 1, CvType.CV_32SC2);
        }
    }
}
