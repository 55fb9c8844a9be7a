// Stand-in for OpenCVForUnity's Scalar: up to four per-channel values (a colour or a fill value).
namespace OpenCVForUnity
{
    public class Scalar
    {
        public double[] val;

        public Scalar(double v0, double v1, double v2)
        {
            val = new double[] { v0, v1, v2, 0 };
        }

        public Scalar(double v0, double v1, double v2, double v3)
        {
            val = new double[] { v0, v1, v2, v3 };
        }

        /// <summary>A scalar with the same value in all four channels.</summary>
        public static Scalar all(double v)
        {
            return new Scalar(v, v, v, v);
        }

        public override string ToString() { return "[" + val[0] + ", " + val[1] + ", " + val[2] + ", " + val[3] + "]"; }
    }
}
