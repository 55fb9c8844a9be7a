// Stand-in for UnityEngine.RenderTexture: a texture cameras would draw into. Nothing is drawn; it holds
// pixels only when something is copied into it (Graphics.Blit), otherwise it reads as blank.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Shadowmap = 3,
        RGB565 = 4,
        ARGB4444 = 5,
        ARGB1555 = 6,
        Default = 7,
        ARGB2101010 = 8,
        DefaultHDR = 9,
        ARGBFloat = 11,
        RGFloat = 12,
        RGHalf = 13,
        RFloat = 14,
        RHalf = 15,
        R8 = 16,
    }

    public enum RenderTextureReadWrite
    {
        Default = 0,
        Linear = 1,
        sRGB = 2,
    }

    public class RenderTexture : Texture
    {
        private static readonly List<RenderTexture> sPool = new List<RenderTexture>();

        private bool m_Created;
        private Color32[] m_Pixels;

        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
            this.depth = depth;
            this.format = format;
        }

        /// <summary>
        /// readWrite is ignored here; in Unity it chooses linear or sRGB conversion for the
        /// texture.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite)
            : this(width, height, depth, format)
        {
        }

        public static RenderTexture active { get; set; }

        /// <summary>
        /// Resizing just drops any copied pixels here; Unity refuses to resize a texture that is
        /// already created and logs an error.
        /// </summary>
        public override int width { get { return m_Width; } set { m_Width = value; m_Pixels = null; } }
        public override int height { get { return m_Height; } set { m_Height = value; m_Pixels = null; } }
        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
        public int antiAliasing { get; set; } = 1;
        public bool useMipMap { get; set; }
        public bool autoGenerateMips { get; set; } = true;
        public bool isPowerOfTwo { get; set; }
        internal bool inPool;

        public bool Create()
        {
            m_Created = true;
            return true;
        }

        public void Release()
        {
            m_Created = false;
            m_Pixels = null;
        }

        public bool IsCreated() => m_Created;

        public void DiscardContents() { m_Pixels = null; }

        public void MarkRestoreExpected() { }

        public static RenderTexture GetTemporary(int width, int height) => GetTemporary(width, height, 0, RenderTextureFormat.Default);
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer) => GetTemporary(width, height, depthBuffer, RenderTextureFormat.Default);

        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format)
        {
            lock (sPool)
            {
                for (int i = 0; i < sPool.Count; i++)
                {
                    RenderTexture rt = sPool[i];
                    if (rt != null && rt.m_Width == width && rt.m_Height == height && rt.depth == depthBuffer && rt.format == format)
                    {
                        sPool.RemoveAt(i);
                        rt.inPool = false;
                        return rt;
                    }
                }
            }
            RenderTexture created = new RenderTexture(width, height, depthBuffer, format);
            created.Create();
            return created;
        }

        /// <summary>
        /// readWrite is dropped here as well.
        /// </summary>
        public static RenderTexture GetTemporary(int width, int height, int depthBuffer, RenderTextureFormat format, RenderTextureReadWrite readWrite)
        {
            return GetTemporary(width, height, depthBuffer, format);
        }

        /// <summary>
        /// Released textures stay in the pool until a matching request takes them; Unity frees
        /// pooled textures left unused for a few frames.
        /// </summary>
        public static void ReleaseTemporary(RenderTexture temp)
        {
            if (temp is null || temp.inPool) return;
            temp.DiscardContents();
            temp.inPool = true;
            lock (sPool) sPool.Add(temp);
        }

        // The pixel at (x, y), rows bottom-up; blank (opaque black) where nothing was copied in.
        internal Color32 GetPixel32(int x, int y)
        {
            if (m_Pixels == null || x < 0 || y < 0 || x >= m_Width || y >= m_Height) return new Color32(0, 0, 0, 255);
            return m_Pixels[y * m_Width + x];
        }

        // Fills the whole texture from a source texture, nearest pixel.
        internal void CopyFrom(Texture2D source)
        {
            if (source is null || m_Width <= 0 || m_Height <= 0) return;
            Color32[] src = source.GetPixels32();
            int sw = source.width, sh = source.height;
            if (sw == 0 || sh == 0) return;
            Color32[] dst = new Color32[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
            {
                int sy = y * sh / m_Height;
                for (int x = 0; x < m_Width; x++)
                {
                    dst[y * m_Width + x] = src[sy * sw + x * sw / m_Width];
                }
            }
            m_Pixels = dst;
        }

        internal void CopyFrom(RenderTexture source)
        {
            if (source is null || source.m_Pixels == null)
            {
                m_Pixels = null;
                return;
            }
            Color32[] dst = new Color32[m_Width * m_Height];
            for (int y = 0; y < m_Height; y++)
                for (int x = 0; x < m_Width; x++)
                    dst[y * m_Width + x] = source.GetPixel32(x * source.m_Width / m_Width, y * source.m_Height / m_Height);
            m_Pixels = dst;
        }
    }
}
