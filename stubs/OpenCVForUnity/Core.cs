// Stand-in for OpenCVForUnity's Core: the array statistics the callers use (countNonZero,
// meanStdDev), computed on the Mat's real data.
using System;

namespace OpenCVForUnity
{
    public static class Core
    {
        /// <summary>Number of non-zero elements of a single-channel Mat.</summary>
        public static int countNonZero(Mat src)
        {
            if (src.channels() != 1)
                throw new ArgumentException("countNonZero needs a single-channel Mat");
            if (src.isEmpty)
                return 0;
            int rows = src.rows(), cols = src.cols();
            int count = 0;
            if (src.depth() == CvType.CV_8U)
            {
                for (int r = 0; r < rows; r++)
                {
                    int off = src.index(r, 0);
                    for (int c = 0; c < cols; c++)
                        if (src.m_Data[off + c] != 0)
                            count++;
                }
                return count;
            }
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < cols; c++)
                    if (src.value(r, c, 0) != 0)
                        count++;
            return count;
        }

        /// <summary>
        /// Per-channel mean and (population) standard deviation of all elements; each output
        /// becomes a channels x 1 column of doubles.
        /// </summary>
        public static void meanStdDev(Mat src, MatOfDouble mean, MatOfDouble stddev)
        {
            int cn = src.channels();
            var sum = new double[cn];
            var sqSum = new double[cn];
            int rows = src.rows(), cols = src.cols();
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    for (int ch = 0; ch < cn; ch++)
                    {
                        double v = src.value(r, c, ch);
                        sum[ch] += v;
                        sqSum[ch] += v * v;
                    }
                }
            }
            long n = src.total();
            var means = new double[cn];
            var devs = new double[cn];
            for (int ch = 0; ch < cn; ch++)
            {
                if (n == 0)
                    continue;
                means[ch] = sum[ch] / n;
                devs[ch] = Math.Sqrt(Math.Max(0.0, sqSum[ch] / n - means[ch] * means[ch]));
            }
            mean.create(cn, 1, CvType.CV_64FC1);
            mean.put(0, 0, means);
            stddev.create(cn, 1, CvType.CV_64FC1);
            stddev.put(0, 0, devs);
        }
    }
}
