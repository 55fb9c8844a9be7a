// Stand-in for UnityEngine.Cubemap: a six-faced environment texture (size and format kept).
namespace UnityEngine
{
    public enum CubemapFace
    {
        Unknown = -1,
        PositiveX = 0,
        NegativeX = 1,
        PositiveY = 2,
        NegativeY = 3,
        PositiveZ = 4,
        NegativeZ = 5,
    }

    public sealed class Cubemap : Texture
    {
        public Cubemap()
        {
        }

        /// <summary>
        /// The mipmap argument is ignored here; Unity builds a mip chain for the cubemap when it is
        /// true.
        /// </summary>
        public Cubemap(int width, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = width;
            this.format = format;
        }

        public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
    }
}
