// Stand-in for OpenCVForUnity's Size: a width and a height (doubles, as OpenCV's Java/C# API has them).
namespace OpenCVForUnity
{
    public class Size
    {
        public double width;
        public double height;

        public Size(double width, double height)
        {
            this.width = width;
            this.height = height;
        }

        public override string ToString() { return width + "x" + height; }
    }
}
