// Stand-in for OpenCVForUnity's MatOfPoint2f: a column of float 2D points (CV_32FC2, one point a row).
namespace OpenCVForUnity
{
    public class MatOfPoint2f : Mat
    {
        public MatOfPoint2f()
        {
        }

        public MatOfPoint2f(params Point[] a)
        {
            if (a == null || a.Length == 0)
                return;
            alloc(a.Length);
            var values = new float[a.Length * 2];
            for (int i = 0; i < a.Length; i++)
            {
                values[2 * i] = (float)a[i].x;
                values[2 * i + 1] = (float)a[i].y;
            }
            put(0, 0, values);
        }

        /// <summary>Makes room for elemNumber points.</summary>
        public void alloc(int elemNumber)
        {
            if (elemNumber > 0)
                create(elemNumber, 1, CvType.CV_32FC2);
        }
    }
}
