// Stand-in for OpenCVForUnity's CvType: the Mat element type codes (depth + channels), coded as
// OpenCV codes them: type = depth + (channels - 1) * 8.
namespace OpenCVForUnity
{
    public static class CvType
    {
        internal const int CV_8U = 0;
        internal const int CV_32S = 4;
        internal const int CV_32F = 5;
        internal const int CV_64F = 6;

        public const int CV_8UC1 = CV_8U;
        public const int CV_8UC4 = CV_8U + 3 * 8;

        internal const int CV_32SC2 = CV_32S + 1 * 8;
        internal const int CV_32SC4 = CV_32S + 3 * 8;
        internal const int CV_32FC2 = CV_32F + 1 * 8;
        internal const int CV_64FC1 = CV_64F;

        internal static int makeType(int depth, int channels) { return depth + (channels - 1) * 8; }

        internal static int depth(int type) { return type & 7; }

        internal static int channels(int type) { return (type >> 3) + 1; }

        /// <summary>Bytes of one value of the given depth.</summary>
        internal static int depthSize(int depth)
        {
            switch (depth)
            {
                case 0: case 1: return 1;   // 8U, 8S
                case 2: case 3: return 2;   // 16U, 16S
                case 4: case 5: return 4;   // 32S, 32F
                case 6: return 8;           // 64F
            }
            throw new System.ArgumentException("Unknown depth " + depth);
        }

        /// <summary>Bytes of one element (all channels) of the given type.</summary>
        internal static int elemSize(int type) { return depthSize(depth(type)) * channels(type); }
    }
}
