// Stand-in for UnityEngine.Texture2D: an image held in memory as 8-bit RGBA pixels, rows bottom-up as
// in Unity (pixel 0,0 is the lower left). Image files are read with StbImageSharp and written with
// StbImageWriteSharp.
using System;
using System.IO;

namespace UnityEngine
{
    public sealed class Texture2D : Texture
    {
        /// <summary>
        /// Every format is held as 8-bit RGBA here, so float and half formats lose precision; Unity
        /// keeps each format's own layout and precision.
        /// </summary>
        private Color32[] m_Pixels;
        private TextureFormat m_Format;
        private bool m_MipChain;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
            : this(width, height, textureFormat, mipChain, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
        {
            if (width < 0 || height < 0) throw new ArgumentException("Texture dimensions can't be negative");
            m_Width = width;
            m_Height = height;
            m_Format = textureFormat;
            m_MipChain = mipChain;
            // Unity's new textures start out grey-ish undefined; the stand-in starts them transparent black.
            m_Pixels = new Color32[width * height];
            if (!HasAlpha(textureFormat))
            {
                for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i].a = 255;
            }
        }

        public TextureFormat format => m_Format;
        public override int mipmapCount => m_MipChain ? 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(m_Width, m_Height)), 2)) : 1;
        public bool isReadable => true;
        public bool alphaIsTransparency { get; set; }

        /// <summary>
        /// A new 4x4 texture each call here; Unity returns one shared built-in texture.
        /// </summary>
        public static Texture2D whiteTexture => Filled(new Color32(255, 255, 255, 255));
        public static Texture2D blackTexture => Filled(new Color32(0, 0, 0, 255));

        private static Texture2D Filled(Color32 c)
        {
            Texture2D t = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            for (int i = 0; i < t.m_Pixels.Length; i++) t.m_Pixels[i] = c;
            return t;
        }

        private static bool HasAlpha(TextureFormat f)
        {
            switch (f)
            {
                case TextureFormat.RGB24:
                case TextureFormat.RGB565:
                case TextureFormat.DXT1:
                case TextureFormat.ETC_RGB4:
                case TextureFormat.ETC2_RGB:
                case TextureFormat.PVRTC_RGB2:
                case TextureFormat.PVRTC_RGB4:
                case TextureFormat.R8:
                case TextureFormat.R16:
                case TextureFormat.RHalf:
                case TextureFormat.RFloat:
                case TextureFormat.RGHalf:
                case TextureFormat.RGFloat:
                    return false;
                default:
                    return true;
            }
        }

        private Color32 Store(Color32 c)
        {
            if (!HasAlpha(m_Format)) c.a = 255;
            return c;
        }

        // ---- pixels -----------------------------------------------------------------------------

        private int Wrap(int v, int size)
        {
            if (size <= 0) return 0;
            if (wrapMode == TextureWrapMode.Clamp) return v < 0 ? 0 : (v >= size ? size - 1 : v);
            if (wrapMode == TextureWrapMode.Mirror)
            {
                int period = size * 2;
                int m = ((v % period) + period) % period;
                return m < size ? m : period - 1 - m;
            }
            return ((v % size) + size) % size;
        }

        public Color GetPixel(int x, int y)
        {
            if (m_Pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
            return m_Pixels[Wrap(y, m_Height) * m_Width + Wrap(x, m_Width)];
        }

        /// <summary>
        /// mipLevel is ignored here, as in every overload taking one, so level 0 is read or
        /// written; Unity addresses that mip level.
        /// </summary>
        public Color GetPixel(int x, int y, int mipLevel) => GetPixel(x, y);

        public Color GetPixelBilinear(float u, float v)
        {
            if (m_Pixels.Length == 0) return new Color(0f, 0f, 0f, 0f);
            float fx = u * m_Width - 0.5f, fy = v * m_Height - 0.5f;
            int x0 = (int)Math.Floor(fx), y0 = (int)Math.Floor(fy);
            float tx = fx - x0, ty = fy - y0;
            Color a = Color.LerpUnclamped(GetPixel(x0, y0), GetPixel(x0 + 1, y0), tx);
            Color b = Color.LerpUnclamped(GetPixel(x0, y0 + 1), GetPixel(x0 + 1, y0 + 1), tx);
            return Color.LerpUnclamped(a, b, ty);
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= m_Width || y >= m_Height) return;
            m_Pixels[y * m_Width + x] = Store(color);
        }

        public void SetPixel(int x, int y, Color color, int mipLevel) => SetPixel(x, y, color);

        public Color[] GetPixels() => GetPixels(0, 0, m_Width, m_Height);
        public Color[] GetPixels(int miplevel) => GetPixels();

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            Color[] result = new Color[blockWidth * blockHeight];
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    result[j * blockWidth + i] = m_Pixels[(y + j) * m_Width + x + i];
            return result;
        }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight, int miplevel) => GetPixels(x, y, blockWidth, blockHeight);

        public Color32[] GetPixels32() => (Color32[])m_Pixels.Clone();
        public Color32[] GetPixels32(int miplevel) => GetPixels32();

        public void SetPixels(Color[] colors) => SetPixels(0, 0, m_Width, m_Height, colors);
        public void SetPixels(Color[] colors, int miplevel) => SetPixels(colors);

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors, int miplevel) => SetPixels(x, y, blockWidth, blockHeight, colors);

        public void SetPixels32(Color32[] colors) => SetPixels32(0, 0, m_Width, m_Height, colors);
        public void SetPixels32(Color32[] colors, int miplevel) => SetPixels32(colors);

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight)
                throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                for (int i = 0; i < blockWidth; i++)
                    m_Pixels[(y + j) * m_Width + x + i] = Store(colors[j * blockWidth + i]);
        }

        public void SetPixels32(int x, int y, int blockWidth, int blockHeight, Color32[] colors, int miplevel) => SetPixels32(x, y, blockWidth, blockHeight, colors);

        private void CheckBlock(int x, int y, int w, int h)
        {
            if (x < 0 || y < 0 || w < 0 || h < 0 || x + w > m_Width || y + h > m_Height)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + w + " > " + m_Width + " or " + y + " + " + h + " > " + m_Height + ")");
        }

        /// <summary>
        /// Empty here, so pixel changes count at once and makeNoLongerReadable is ignored; Unity
        /// uploads the pixels to the GPU on Apply and, with makeNoLongerReadable, frees the
        /// readable copy.
        /// </summary>
        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height) => Resize(width, height, m_Format, m_MipChain);

        public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
        {
            if (width < 0 || height < 0) return false;
            m_Width = width;
            m_Height = height;
            m_Format = format;
            m_MipChain = hasMipMap;
            // Starts transparent black here, even in formats without alpha, which the constructor
            // makes opaque; Unity leaves the pixels undefined after a resize.
            m_Pixels = new Color32[width * height];
            return true;
        }

        // Internal: replaces size and pixels (rows bottom-up).
        internal void SetData(int width, int height, Color32[] pixels)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = pixels;
        }

        // ---- raw data and image files -----------------------------------------------------------

        public byte[] GetRawTextureData()
        {
            // Always four bytes per pixel of level 0 here, in ARGB, BGRA or else RGBA order, so a
            // 4x4 RGB24 texture gives 64 bytes; Unity returns the format's own bytes, 48 for that
            // texture without mips, and includes every mip level when there is a chain.
            byte[] data = new byte[m_Pixels.Length * 4];
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                Color32 c = m_Pixels[i];
                if (m_Format == TextureFormat.ARGB32)
                {
                    data[i * 4] = c.a; data[i * 4 + 1] = c.r; data[i * 4 + 2] = c.g; data[i * 4 + 3] = c.b;
                }
                else if (m_Format == TextureFormat.BGRA32)
                {
                    data[i * 4] = c.b; data[i * 4 + 1] = c.g; data[i * 4 + 2] = c.r; data[i * 4 + 3] = c.a;
                }
                else
                {
                    data[i * 4] = c.r; data[i * 4 + 1] = c.g; data[i * 4 + 2] = c.b; data[i * 4 + 3] = c.a;
                }
            }
            return data;
        }

        public void LoadRawTextureData(byte[] data)
        {
            // Only RGB24 (3 bytes) and Alpha8 and R8 (1 byte) get their own size here; every other
            // format, RGB565 and compressed ones included, is read as 4 bytes per pixel, while
            // Unity reads each format's real layout.
            int bpp = m_Format == TextureFormat.RGB24 ? 3 : (m_Format == TextureFormat.Alpha8 || m_Format == TextureFormat.R8 ? 1 : 4);
            if (data == null || data.Length < m_Pixels.Length * bpp)
                throw new UnityException("LoadRawTextureData: not enough data provided (will result in overread).");
            for (int i = 0; i < m_Pixels.Length; i++)
            {
                int o = i * bpp;
                Color32 c;
                if (bpp == 1) c = m_Format == TextureFormat.Alpha8 ? new Color32(255, 255, 255, data[o]) : new Color32(data[o], 0, 0, 255);
                else if (bpp == 3) c = new Color32(data[o], data[o + 1], data[o + 2], 255);
                else if (m_Format == TextureFormat.ARGB32) c = new Color32(data[o + 1], data[o + 2], data[o + 3], data[o]);
                else if (m_Format == TextureFormat.BGRA32) c = new Color32(data[o + 2], data[o + 1], data[o], data[o + 3]);
                else c = new Color32(data[o], data[o + 1], data[o + 2], data[o + 3]);
                m_Pixels[i] = Store(c);
            }
        }

        // Decodes a PNG or JPG (any format StbImageSharp reads); the texture takes the image's size.
        // Returns false, leaving the texture as it was, when the data is no image.
        public bool LoadImage(byte[] data) => LoadImage(data, false);

        /// <summary>
        /// markNonReadable is ignored here; Unity then frees the CPU copy, so pixel reads fail
        /// afterwards.
        /// </summary>
        public bool LoadImage(byte[] data, bool markNonReadable)
        {
            if (data == null || data.Length == 0) return false;
            Color32[] pixels;
            int w, h;
            if (!Decode(data, out pixels, out w, out h)) return false;
            m_Width = w;
            m_Height = h;
            m_Pixels = pixels;
            if (m_Format != TextureFormat.ARGB32 && m_Format != TextureFormat.RGBA32 && m_Format != TextureFormat.BGRA32)
            {
                m_Format = TextureFormat.RGBA32;
            }
            return true;
        }

        // Decodes an image file to Color32 pixels, rows bottom-up.
        internal static bool Decode(byte[] data, out Color32[] pixels, out int width, out int height)
        {
            pixels = null;
            width = 0;
            height = 0;
            StbImageSharp.ImageResult image;
            try
            {
                image = StbImageSharp.ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha);
            }
            catch (Exception)
            {
                return false;
            }
            if (image == null || image.Data == null) return false;
            width = image.Width;
            height = image.Height;
            pixels = new Color32[width * height];
            byte[] d = image.Data;
            for (int y = 0; y < height; y++)
            {
                int src = (height - 1 - y) * width * 4;
                int dst = y * width;
                for (int x = 0; x < width; x++, src += 4)
                {
                    pixels[dst + x] = new Color32(d[src], d[src + 1], d[src + 2], d[src + 3]);
                }
            }
            return true;
        }

        // The pixels top-down as RGBA (or RGB) bytes, as image files store them.
        private byte[] TopDownBytes(int components)
        {
            byte[] data = new byte[m_Width * m_Height * components];
            int o = 0;
            for (int y = m_Height - 1; y >= 0; y--)
            {
                for (int x = 0; x < m_Width; x++)
                {
                    Color32 c = m_Pixels[y * m_Width + x];
                    data[o++] = c.r;
                    data[o++] = c.g;
                    data[o++] = c.b;
                    if (components == 4) data[o++] = c.a;
                }
            }
            return data;
        }

        public byte[] EncodeToPNG()
        {
            if (m_Width == 0 || m_Height == 0) return new byte[0];
            bool alpha = HasAlpha(m_Format);
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WritePng(TopDownBytes(alpha ? 4 : 3), m_Width, m_Height,
                    alpha ? StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha : StbImageWriteSharp.ColorComponents.RedGreenBlue, stream);
                return stream.ToArray();
            }
        }

        public byte[] EncodeToJPG() => EncodeToJPG(75);

        public byte[] EncodeToJPG(int quality)
        {
            if (m_Width == 0 || m_Height == 0) return new byte[0];
            using (MemoryStream stream = new MemoryStream())
            {
                new StbImageWriteSharp.ImageWriter().WriteJpg(TopDownBytes(3), m_Width, m_Height,
                    StbImageWriteSharp.ColorComponents.RedGreenBlue, stream, Mathf.Clamp(quality, 1, 100));
                return stream.ToArray();
            }
        }

        // Copies a rectangle of the active RenderTexture (rows bottom-up) to (destX, destY) of this texture.
        // With no active render texture (the screen) or one that was never drawn to, the pixels are blank.
        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        /// <summary>
        /// recalculateMipMaps is ignored and the pixels change at once here; in Unity the GPU copy
        /// changes only after Apply.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            RenderTexture rt = RenderTexture.active;
            int sx = (int)source.x, sy = (int)source.y, w = (int)source.width, h = (int)source.height;
            for (int j = 0; j < h; j++)
            {
                int ty = destY + j;
                if (ty < 0 || ty >= m_Height) continue;
                for (int i = 0; i < w; i++)
                {
                    int tx = destX + i;
                    if (tx < 0 || tx >= m_Width) continue;
                    Color32 c = rt != null ? rt.GetPixel32(sx + i, sy + j) : new Color32(0, 0, 0, 255);
                    m_Pixels[ty * m_Width + tx] = Store(c);
                }
            }
        }
    }
}
