// Stand-in for OpenCVForUnity's Point: a 2D point with double coordinates.
namespace OpenCVForUnity
{
    public class Point
    {
        public double x;
        public double y;

        public Point(double x, double y)
        {
            this.x = x;
            this.y = y;
        }

        public override string ToString() { return "{" + x + ", " + y + "}"; }
    }
}
