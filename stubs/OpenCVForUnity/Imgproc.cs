// Stand-in for OpenCVForUnity's Imgproc: the image functions the marker detector uses, worked on the
// Mat's real data in managed code: colour to gray, adaptive and fixed (incl. Otsu) thresholds, border
// following (findContours), perspective transform and warp, and line drawing.
using System;
using System.Collections.Generic;

namespace OpenCVForUnity
{
    public static class Imgproc
    {
        public const int COLOR_BGR2GRAY = 6;

        public const int THRESH_BINARY = 0;
        public const int THRESH_BINARY_INV = 1;
        public const int THRESH_OTSU = 8;

        public const int ADAPTIVE_THRESH_GAUSSIAN_C = 1;

        public const int RETR_LIST = 1;
        public const int CHAIN_APPROX_NONE = 1;

        public const int INTER_NEAREST = 0;

        public const int LINE_AA = 16;

        // ------------------------------------------------------------------ cvtColor

        /// <summary>Colour conversion; COLOR_BGR2GRAY takes a 3- or 4-channel 8-bit Mat (channel 0 read
        /// as blue, 2 as red) to one 8-bit channel: 0.299 R + 0.587 G + 0.114 B.</summary>
        public static void cvtColor(Mat src, Mat dst, int code)
        {
            if (code != COLOR_BGR2GRAY)
                throw new NotSupportedException("cvtColor code " + code + " is not supported by the stand-in");
            int cn = src.channels();
            if (src.depth() != CvType.CV_8U || (cn != 3 && cn != 4))
                throw new ArgumentException("COLOR_BGR2GRAY needs an 8-bit Mat with 3 or 4 channels");

            int rows = src.rows(), cols = src.cols();
            var gray = new byte[rows * cols];
            for (int r = 0; r < rows; r++)
            {
                int off = src.index(r, 0);
                for (int c = 0; c < cols; c++, off += cn)
                {
                    int b = src.m_Data[off], g = src.m_Data[off + 1], rd = src.m_Data[off + 2];
                    // Fixed point with 14 fraction bits, rounded.
                    gray[r * cols + c] = (byte)((b * 1868 + g * 9617 + rd * 4899 + 8192) >> 14);
                }
            }
            dst.fromBytes(gray, rows, cols, CvType.CV_8UC1);
        }

        // ------------------------------------------------------------------ thresholds

        /// <summary>
        /// Per-pixel threshold against the Gaussian-weighted mean of the blockSize x blockSize
        /// neighbourhood minus C (edges replicated). THRESH_BINARY: maxValue where src > mean - C;
        /// THRESH_BINARY_INV: maxValue where src &lt;= mean - C; 0 elsewhere.
        /// </summary>
        public static void adaptiveThreshold(Mat src, Mat dst, double maxValue, int adaptiveMethod, int thresholdType, int blockSize, double C)
        {
            if (adaptiveMethod != ADAPTIVE_THRESH_GAUSSIAN_C)
                throw new NotSupportedException("adaptiveThreshold method " + adaptiveMethod + " is not supported by the stand-in");
            if (thresholdType != THRESH_BINARY && thresholdType != THRESH_BINARY_INV)
                throw new ArgumentException("adaptiveThreshold needs THRESH_BINARY or THRESH_BINARY_INV");
            if (blockSize % 2 != 1 || blockSize <= 1)
                throw new ArgumentException("adaptiveThreshold needs an odd blockSize greater than 1");
            if (src.type() != CvType.CV_8UC1)
                throw new ArgumentException("adaptiveThreshold needs an 8-bit single-channel Mat");

            int rows = src.rows(), cols = src.cols();
            byte[] image = src.toBytes();
            byte[] mean = GaussianBlur(image, rows, cols, blockSize);

            byte imaxval = (byte)Math.Clamp(Math.Round(maxValue), 0, 255);
            int idelta = thresholdType == THRESH_BINARY ? (int)Math.Ceiling(C) : (int)Math.Floor(C);
            var result = new byte[rows * cols];
            if (maxValue >= 0)
            {
                for (int i = 0; i < result.Length; i++)
                {
                    int diff = image[i] - mean[i];
                    bool above = diff > -idelta;
                    result[i] = (thresholdType == THRESH_BINARY ? above : !above) ? imaxval : (byte)0;
                }
            }
            dst.fromBytes(result, rows, cols, CvType.CV_8UC1);
        }

        // Gaussian kernel of an odd size with sigma derived from the size (as OpenCV does for sigma 0).
        private static double[] GaussianKernel(int ksize)
        {
            switch (ksize)
            {
                case 1: return new double[] { 1 };
                case 3: return new double[] { 0.25, 0.5, 0.25 };
                case 5: return new double[] { 0.0625, 0.25, 0.375, 0.25, 0.0625 };
                case 7: return new double[] { 0.03125, 0.109375, 0.21875, 0.28125, 0.21875, 0.109375, 0.03125 };
            }
            double sigma = 0.3 * ((ksize - 1) * 0.5 - 1) + 0.8;
            var kernel = new double[ksize];
            double sum = 0;
            for (int i = 0; i < ksize; i++)
            {
                double x = i - (ksize - 1) * 0.5;
                kernel[i] = Math.Exp(-x * x / (2 * sigma * sigma));
                sum += kernel[i];
            }
            for (int i = 0; i < ksize; i++)
                kernel[i] /= sum;
            return kernel;
        }

        // Separable Gaussian blur of a dense 8-bit single-channel image, edges replicated.
        private static byte[] GaussianBlur(byte[] image, int rows, int cols, int ksize)
        {
            double[] kernel = GaussianKernel(ksize);
            int half = ksize / 2;
            var tmp = new double[rows * cols];
            for (int r = 0; r < rows; r++)
            {
                int rowStart = r * cols;
                for (int c = 0; c < cols; c++)
                {
                    double s = 0;
                    for (int k = 0; k < ksize; k++)
                    {
                        int cc = Math.Clamp(c + k - half, 0, cols - 1);
                        s += kernel[k] * image[rowStart + cc];
                    }
                    tmp[rowStart + c] = s;
                }
            }
            var blurred = new byte[rows * cols];
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    double s = 0;
                    for (int k = 0; k < ksize; k++)
                    {
                        int rr = Math.Clamp(r + k - half, 0, rows - 1);
                        s += kernel[k] * tmp[rr * cols + c];
                    }
                    blurred[r * cols + c] = (byte)Math.Clamp((int)Math.Round(s, MidpointRounding.ToEven), 0, 255);
                }
            }
            return blurred;
        }

        /// <summary>
        /// Fixed threshold of an 8-bit Mat. With THRESH_OTSU (8-bit single channel) the threshold is
        /// chosen by Otsu's method and thresh is ignored. Returns the threshold used.
        /// Types: BINARY (v > t ? max : 0), BINARY_INV, TRUNC (2), TOZERO (3), TOZERO_INV (4).
        /// </summary>
        public static double threshold(Mat src, Mat dst, double thresh, double maxval, int type)
        {
            if (src.depth() != CvType.CV_8U)
                throw new NotSupportedException("The stand-in's threshold handles 8-bit Mats only");
            bool otsu = (type & THRESH_OTSU) != 0;
            int kind = type & 7;
            if (kind > 4)
                throw new ArgumentException("Unknown threshold type " + type);

            int rows = src.rows(), cols = src.cols(), cn = src.channels();
            byte[] image = src.toBytes();
            if (otsu)
            {
                if (cn != 1)
                    throw new ArgumentException("THRESH_OTSU needs a single-channel Mat");
                thresh = OtsuThreshold(image);
            }

            int ithresh = (int)Math.Floor(thresh);
            byte imaxval = (byte)Math.Clamp(Math.Round(maxval), 0, 255);
            var result = new byte[image.Length];
            for (int i = 0; i < image.Length; i++)
            {
                int v = image[i];
                bool above = v > ithresh;
                switch (kind)
                {
                    case 0: result[i] = above ? imaxval : (byte)0; break;
                    case 1: result[i] = above ? (byte)0 : imaxval; break;
                    case 2: result[i] = above ? (byte)Math.Clamp(ithresh, 0, 255) : (byte)v; break;
                    case 3: result[i] = above ? (byte)v : (byte)0; break;
                    default: result[i] = above ? (byte)0 : (byte)v; break;
                }
            }
            dst.fromBytes(result, rows, cols, src.type());
            return thresh;
        }

        // Otsu's method: the gray level that maximizes the between-class variance of the histogram.
        private static double OtsuThreshold(byte[] image)
        {
            var histogram = new int[256];
            foreach (byte v in image)
                histogram[v]++;
            double total = image.Length;
            if (total == 0)
                return 0;

            double mu = 0;
            for (int i = 0; i < 256; i++)
                mu += i * (double)histogram[i];
            mu /= total;

            double q1 = 0, mu1 = 0, maxSigma = 0;
            int best = 0;
            for (int i = 0; i < 256; i++)
            {
                double p = histogram[i] / total;
                double q1Before = q1;
                q1 += p;
                double q2 = 1.0 - q1;
                if (Math.Min(q1, q2) < 1e-7 || Math.Max(q1, q2) > 1.0 - 1e-7)
                {
                    mu1 = q1 > 0 ? (mu1 * q1Before + i * p) / q1 : 0;
                    continue;
                }
                mu1 = (mu1 * q1Before + i * p) / q1;
                double mu2 = (mu - q1 * mu1) / q2;
                double sigma = q1 * q2 * (mu1 - mu2) * (mu1 - mu2);
                if (sigma > maxSigma)
                {
                    maxSigma = sigma;
                    best = i;
                }
            }
            return best;
        }

        // ------------------------------------------------------------------ findContours

        /// <summary>
        /// Finds the borders of the non-zero regions of an 8-bit single-channel image by Suzuki and
        /// Abe's border following (8-connected). RETR_LIST: every outer border and hole border,
        /// without nesting (hierarchy gets [next, previous, -1, -1] per contour). CHAIN_APPROX_NONE:
        /// every border pixel, as (x, y) points. The image itself is left unchanged.
        /// </summary>
        public static void findContours(Mat image, List<MatOfPoint> contours, Mat hierarchy, int mode, int method)
        {
            if (mode != RETR_LIST)
                throw new NotSupportedException("findContours mode " + mode + " is not supported by the stand-in");
            if (method != CHAIN_APPROX_NONE)
                throw new NotSupportedException("findContours method " + method + " is not supported by the stand-in");
            if (image.type() != CvType.CV_8UC1)
                throw new ArgumentException("findContours needs an 8-bit single-channel Mat");

            int rows = image.rows(), cols = image.cols();
            // Labels with a one-pixel frame of zeros: 1 = object pixel, 0 = background,
            // +/-NBD = pixel on the border numbered NBD (negative: its right neighbour is background).
            int w = cols + 2, h = rows + 2;
            var f = new int[w * h];
            for (int r = 0; r < rows; r++)
            {
                int off = image.index(r, 0);
                for (int c = 0; c < cols; c++)
                    if (image.m_Data[off + c] != 0)
                        f[(r + 1) * w + c + 1] = 1;
            }

            var found = new List<List<int>>();
            int nbd = 1;
            for (int i = 1; i < h - 1; i++)
            {
                for (int j = 1; j < w - 1; j++)
                {
                    int p = i * w + j;
                    int fij = f[p];
                    if (fij == 0)
                        continue;

                    int fromDir;
                    if (fij == 1 && f[p - 1] == 0)
                        fromDir = 4;        // outer border: start looking from the left neighbour
                    else if (fij >= 1 && f[p + 1] == 0)
                        fromDir = 0;        // hole border: start looking from the right neighbour
                    else
                        continue;

                    nbd++;
                    found.Add(FollowBorder(f, w, i, j, fromDir, nbd));
                }
            }

            foreach (List<int> border in found)
            {
                var contour = new MatOfPoint();
                contour.alloc(border.Count / 2);
                contour.put(0, 0, border.ToArray());
                contours.Add(contour);
            }

            if (hierarchy != null)
            {
                int n = found.Count;
                if (n == 0)
                {
                    hierarchy.release();
                    return;
                }
                hierarchy.create(1, n, CvType.CV_32SC4);
                var links = new int[n * 4];
                for (int k = 0; k < n; k++)
                {
                    links[4 * k] = k + 1 < n ? k + 1 : -1;
                    links[4 * k + 1] = k - 1;
                    links[4 * k + 2] = -1;
                    links[4 * k + 3] = -1;
                }
                hierarchy.put(0, 0, links);
            }
        }

        // Neighbour directions counter-clockwise on screen (row index grows downwards):
        // 0 right, 1 up-right, 2 up, 3 up-left, 4 left, 5 down-left, 6 down, 7 down-right.
        private static readonly int[] s_DirRow = { 0, -1, -1, -1, 0, 1, 1, 1 };
        private static readonly int[] s_DirCol = { 1, 1, 0, -1, -1, -1, 0, 1 };

        // Follows one border from (i, j) (framed coordinates), labelling it with nbd; fromDir is the
        // direction of the background neighbour it was entered from. Returns x, y pairs (unframed).
        private static List<int> FollowBorder(int[] f, int w, int i, int j, int fromDir, int nbd)
        {
            var points = new List<int> { j - 1, i - 1 };
            int start = i * w + j;

            // Look clockwise from the entry neighbour for the first object pixel.
            int firstDir = -1;
            for (int k = 0; k < 8; k++)
            {
                int d = (fromDir - k + 8) & 7;
                if (f[(i + s_DirRow[d]) * w + j + s_DirCol[d]] != 0)
                {
                    firstDir = d;
                    break;
                }
            }
            if (firstDir < 0)
            {
                // A lone pixel.
                f[start] = -nbd;
                return points;
            }

            int firstPos = (i + s_DirRow[firstDir]) * w + j + s_DirCol[firstDir];
            int r3 = i, c3 = j;
            int prevDir = firstDir;   // direction from (r3, c3) to the previous border pixel
            while (true)
            {
                // Look counter-clockwise around (r3, c3), starting just after the previous pixel.
                bool rightIsExaminedZero = false;
                int nextDir = -1;
                for (int k = 1; k <= 8; k++)
                {
                    int d = (prevDir + k) & 7;
                    if (f[(r3 + s_DirRow[d]) * w + c3 + s_DirCol[d]] != 0)
                    {
                        nextDir = d;
                        break;
                    }
                    if (d == 0)
                        rightIsExaminedZero = true;
                }

                int p3 = r3 * w + c3;
                if (rightIsExaminedZero)
                    f[p3] = -nbd;
                else if (f[p3] == 1)
                    f[p3] = nbd;

                int r4 = r3 + s_DirRow[nextDir], c4 = c3 + s_DirCol[nextDir];
                if (r4 * w + c4 == start && p3 == firstPos)
                    break;

                // Step on: the new pixel's previous neighbour is the one just left.
                prevDir = (nextDir + 4) & 7;
                r3 = r4;
                c3 = c4;
                points.Add(c3 - 1);
                points.Add(r3 - 1);
            }
            return points;
        }

        // ------------------------------------------------------------------ perspective

        /// <summary>
        /// The 3x3 perspective matrix (CV_64FC1) taking the four src points to the four dst points
        /// (both Mats of four 2D float points), from the 8x8 linear system.
        /// </summary>
        public static Mat getPerspectiveTransform(Mat src, Mat dst)
        {
            double[] s = ReadPoints(src);
            double[] d = ReadPoints(dst);

            // Unknowns c00 c01 c02 c10 c11 c12 c20 c21 (c22 = 1):
            // u = (c00 x + c01 y + c02) / (c20 x + c21 y + 1), v likewise with c1*.
            var a = new double[8, 9];
            for (int i = 0; i < 4; i++)
            {
                double x = s[2 * i], y = s[2 * i + 1], u = d[2 * i], v = d[2 * i + 1];
                a[i, 0] = x; a[i, 1] = y; a[i, 2] = 1;
                a[i, 6] = -x * u; a[i, 7] = -y * u; a[i, 8] = u;
                a[i + 4, 3] = x; a[i + 4, 4] = y; a[i + 4, 5] = 1;
                a[i + 4, 6] = -x * v; a[i + 4, 7] = -y * v; a[i + 4, 8] = v;
            }
            double[] c = Solve(a, 8);

            var m = new Mat(3, 3, CvType.CV_64FC1);
            if (c == null)
                m.put(0, 0, new double[9]);   // degenerate points: a zero matrix, as OpenCV gives
            else
                m.put(0, 0, c[0], c[1], c[2], c[3], c[4], c[5], c[6], c[7], 1.0);
            return m;
        }

        private static double[] ReadPoints(Mat points)
        {
            if (points.total() * points.channels() != 8)
                throw new ArgumentException("getPerspectiveTransform needs four 2D points");
            var values = new double[8];
            int depth = points.depth();
            if (depth == CvType.CV_32F)
            {
                var f = new float[8];
                points.get(0, 0, f);
                for (int i = 0; i < 8; i++)
                    values[i] = f[i];
            }
            else if (depth == CvType.CV_64F)
                points.get(0, 0, values);
            else
                throw new ArgumentException("getPerspectiveTransform needs float points");
            return values;
        }

        // Gaussian elimination with partial pivoting of an n x (n+1) augmented matrix; null if singular.
        private static double[] Solve(double[,] a, int n)
        {
            for (int col = 0; col < n; col++)
            {
                int pivot = col;
                for (int r = col + 1; r < n; r++)
                    if (Math.Abs(a[r, col]) > Math.Abs(a[pivot, col]))
                        pivot = r;
                if (Math.Abs(a[pivot, col]) < 1e-12)
                    return null;
                if (pivot != col)
                    for (int k = 0; k <= n; k++)
                    {
                        double t = a[col, k]; a[col, k] = a[pivot, k]; a[pivot, k] = t;
                    }
                for (int r = col + 1; r < n; r++)
                {
                    double factor = a[r, col] / a[col, col];
                    if (factor == 0)
                        continue;
                    for (int k = col; k <= n; k++)
                        a[r, k] -= factor * a[col, k];
                }
            }
            var x = new double[n];
            for (int r = n - 1; r >= 0; r--)
            {
                double s = a[r, n];
                for (int k = r + 1; k < n; k++)
                    s -= a[r, k] * x[k];
                x[r] = s / a[r, r];
            }
            return x;
        }

        /// <summary>
        /// Perspective warp: each dst pixel (x, y) of size dsize takes the src pixel at M^-1 (x, y)
        /// (nearest neighbour, INTER_NEAREST); pixels mapping outside src become 0.
        /// </summary>
        public static void warpPerspective(Mat src, Mat dst, Mat M, Size dsize, int flags)
        {
            if (flags != INTER_NEAREST)
                throw new NotSupportedException("warpPerspective flags " + flags + " are not supported by the stand-in");
            if (M.rows() != 3 || M.cols() != 3 || M.channels() != 1)
                throw new ArgumentException("warpPerspective needs a 3x3 matrix");

            var m = new double[9];
            for (int k = 0; k < 9; k++)
                m[k] = M.value(k / 3, k % 3, 0);
            double[] inv = Invert3x3(m);

            int outRows = (int)dsize.height, outCols = (int)dsize.width;
            int type = src.type();
            int elem = CvType.elemSize(type);
            int srcRows = src.rows(), srcCols = src.cols();
            var result = new byte[outRows * outCols * elem];
            if (inv != null)
            {
                for (int y = 0; y < outRows; y++)
                {
                    for (int x = 0; x < outCols; x++)
                    {
                        double wgt = inv[6] * x + inv[7] * y + inv[8];
                        wgt = wgt != 0 ? 1.0 / wgt : 0;
                        double fx = (inv[0] * x + inv[1] * y + inv[2]) * wgt;
                        double fy = (inv[3] * x + inv[4] * y + inv[5]) * wgt;
                        if (double.IsNaN(fx) || double.IsNaN(fy))
                            continue;
                        int sx = (int)Math.Clamp(Math.Round(fx, MidpointRounding.ToEven), int.MinValue, int.MaxValue);
                        int sy = (int)Math.Clamp(Math.Round(fy, MidpointRounding.ToEven), int.MinValue, int.MaxValue);
                        if (sx < 0 || sy < 0 || sx >= srcCols || sy >= srcRows)
                            continue;
                        Buffer.BlockCopy(src.m_Data, src.index(sy, sx), result, (y * outCols + x) * elem, elem);
                    }
                }
            }
            dst.fromBytes(result, outRows, outCols, type);
        }

        private static double[] Invert3x3(double[] m)
        {
            double a = m[0], b = m[1], c = m[2], d = m[3], e = m[4], f = m[5], g = m[6], h = m[7], i = m[8];
            double A = e * i - f * h, B = -(d * i - f * g), C = d * h - e * g;
            double det = a * A + b * B + c * C;
            if (Math.Abs(det) < 1e-15)
                return null;
            double id = 1.0 / det;
            return new double[]
            {
                A * id, -(b * i - c * h) * id, (b * f - c * e) * id,
                B * id, (a * i - c * g) * id, -(a * f - c * d) * id,
                C * id, -(a * h - b * g) * id, (a * e - b * d) * id,
            };
        }

        // ------------------------------------------------------------------ drawing

        /// <summary>
        /// Draws a straight line segment of the colour on an 8-bit Mat (coordinates in whole pixels
        /// after shift fraction bits; anti-aliasing is drawn as a plain 8-connected line). Thicker lines
        /// are drawn with a round brush.
        /// </summary>
        public static void line(Mat img, Point pt1, Point pt2, Scalar color, int thickness, int lineType, int shift)
        {
            if (img.depth() != CvType.CV_8U)
                throw new NotSupportedException("The stand-in's line draws on 8-bit Mats only");
            if (thickness <= 0)
                throw new ArgumentException("line needs a positive thickness");
            double scale = 1.0 / (1 << shift);
            int x0 = (int)pt1.x, y0 = (int)pt1.y, x1 = (int)pt2.x, y1 = (int)pt2.y;
            if (shift > 0)
            {
                x0 = (int)Math.Round(x0 * scale); y0 = (int)Math.Round(y0 * scale);
                x1 = (int)Math.Round(x1 * scale); y1 = (int)Math.Round(y1 * scale);
            }

            int cn = img.channels();
            var values = new byte[cn];
            for (int ch = 0; ch < cn; ch++)
                values[ch] = (byte)Math.Clamp(Math.Round(color.val[Math.Min(ch, 3)]), 0, 255);

            int radius = thickness / 2;
            int dx = Math.Abs(x1 - x0), dy = -Math.Abs(y1 - y0);
            int sx = x0 < x1 ? 1 : -1, sy = y0 < y1 ? 1 : -1;
            int err = dx + dy;
            int x = x0, y = y0;
            while (true)
            {
                Stamp(img, x, y, radius, values);
                if (x == x1 && y == y1)
                    break;
                int e2 = 2 * err;
                if (e2 >= dy) { err += dy; x += sx; }
                if (e2 <= dx) { err += dx; y += sy; }
            }
        }

        private static void Stamp(Mat img, int cx, int cy, int radius, byte[] values)
        {
            int rows = img.rows(), cols = img.cols();
            for (int y = cy - radius; y <= cy + radius; y++)
            {
                if (y < 0 || y >= rows)
                    continue;
                for (int x = cx - radius; x <= cx + radius; x++)
                {
                    if (x < 0 || x >= cols)
                        continue;
                    if ((x - cx) * (x - cx) + (y - cy) * (y - cy) > radius * radius)
                        continue;
                    Buffer.BlockCopy(values, 0, img.m_Data, img.index(y, x), values.Length);
                }
            }
        }
    }
}
