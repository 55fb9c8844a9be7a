// Stand-in for UnityEngine.Texture: the base of images (size and sampling settings).
using System;

namespace UnityEngine
{
    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2,
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3,
    }

    public class Texture : Object
    {
        public static int masterTextureLimit { get; set; }

        protected int m_Width;
        protected int m_Height;

        public virtual int width { get { return m_Width; } set { throw new NotSupportedException("Can't set the width of this texture"); } }
        public virtual int height { get { return m_Height; } set { throw new NotSupportedException("Can't set the height of this texture"); } }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
        /// <summary>
        /// U and V share one mode here; Unity keeps them separate.
        /// </summary>
        public TextureWrapMode wrapModeU { get { return wrapMode; } set { wrapMode = value; } }
        public TextureWrapMode wrapModeV { get { return wrapMode; } set { wrapMode = value; } }
        public int anisoLevel { get; set; } = 1;
        public float mipMapBias { get; set; }
        public virtual int mipmapCount => 1;
        public Vector2 texelSize => new Vector2(m_Width > 0 ? 1f / m_Width : 0f, m_Height > 0 ? 1f / m_Height : 0f);

        /// <summary>
        /// Zero here; Unity returns the graphics API's texture handle.
        /// </summary>
        public IntPtr GetNativeTexturePtr() => IntPtr.Zero;
    }
}
