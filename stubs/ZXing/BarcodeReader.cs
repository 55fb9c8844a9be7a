// Stand-in for the Unity flavour of ZXing.Net's BarcodeReader (the one taking Color32[] pixels):
// an adapter over the served ZXing.Net package, which does the real decoding.
using UnityEngine;

namespace ZXing
{
    /// <summary>
    /// Decodes a barcode from a Unity pixel buffer (Color32[], rows bottom-up as Unity's
    /// GetPixels32 gives them).
    /// </summary>
    public class BarcodeReader
    {
        private readonly BarcodeReaderGeneric mReader = new BarcodeReaderGeneric();

        /// <summary>Also try the image turned by 90, 180 and 270 degrees.</summary>
        public bool AutoRotate
        {
            get { return mReader.AutoRotate; }
            set { mReader.AutoRotate = value; }
        }

        /// <summary>Spend more time looking for a code (ZXing's TRY_HARDER hint).</summary>
        public bool TryHarder
        {
            get { return mReader.Options.TryHarder; }
            set { mReader.Options.TryHarder = value; }
        }

        /// <summary>
        /// Decodes the pixels (width x height, Unity's bottom-up row order). Returns null when no
        /// code is found.
        /// </summary>
        public Result Decode(Color32[] pixels, int width, int height)
        {
            if (pixels == null || width <= 0 || height <= 0 || pixels.Length < width * height)
                return null;

            // Luminance, rows turned top-down as ZXing reads images.
            var luminance = new byte[width * height];
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width;
                int dst = y * width;
                for (int x = 0; x < width; x++)
                {
                    Color32 c = pixels[src + x];
                    luminance[dst + x] = (byte)((c.r * 306 + c.g * 601 + c.b * 117 + 512) >> 10);
                }
            }

            var source = new RGBLuminanceSource(luminance, width, height, RGBLuminanceSource.BitmapFormat.Gray8);
            return mReader.Decode(source);
        }
    }
}
