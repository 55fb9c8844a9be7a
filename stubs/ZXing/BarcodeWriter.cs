// Stand-in for the Unity flavour of ZXing.Net's BarcodeWriter (the one giving Color32[] pixels):
// an adapter over the served ZXing.Net package, which does the real encoding.
using UnityEngine;
using ZXing.Common;

namespace ZXing
{
    /// <summary>
    /// Encodes text as a barcode image of Options.Width x Options.Height pixels, returned as Unity
    /// pixels (rows bottom-up, as Texture2D.SetPixels32 takes them): black modules on white.
    /// </summary>
    public class BarcodeWriter
    {
        public BarcodeFormat Format { get; set; }

        public EncodingOptions Options { get; set; }

        public Color32[] Write(string contents)
        {
            EncodingOptions options = Options ?? new EncodingOptions();
            BitMatrix matrix = new MultiFormatWriter().encode(contents, Format, options.Width, options.Height, options.Hints);

            int width = matrix.Width;
            int height = matrix.Height;
            var pixels = new Color32[width * height];
            var black = new Color32(0, 0, 0, 255);
            var white = new Color32(255, 255, 255, 255);
            for (int y = 0; y < height; y++)
            {
                int row = (height - 1 - y) * width;
                for (int x = 0; x < width; x++)
                    pixels[row + x] = matrix[x, y] ? black : white;
            }
            return pixels;
        }
    }
}
