// Stand-in for UnityEngine.Sprite: a rectangle of a texture with a pivot and a size in world units.
namespace UnityEngine
{
    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1,
    }

    public sealed class Sprite : Object
    {
        private Texture2D m_Texture;
        private Rect m_Rect;
        private Vector2 m_Pivot;          // in pixels from the rect's lower left corner
        private float m_PixelsPerUnit = 100f;
        private Vector4 m_Border;

        public Sprite()
        {
        }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) => Create(texture, rect, pivot, pixelsPerUnit, 0, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude) => Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType) => Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);

        // pivot is normalized (0..1 across the rect), as Unity takes it.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
        {
            // extrude and meshType are unused here; Unity builds the sprite's mesh from them.
            if (texture is null) return null;
            if (rect.xMax > texture.width || rect.yMax > texture.height || rect.x < 0 || rect.y < 0)
            {
                Debug.LogError("Could not create sprite (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ") from a " + texture.width + "x" + texture.height + " texture.");
                return null;
            }
            Sprite s = new Sprite();
            s.m_Texture = texture;
            s.m_Rect = rect;
            s.m_Pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
            s.m_PixelsPerUnit = pixelsPerUnit > 0f ? pixelsPerUnit : 100f;
            s.m_Border = border;
            return s;
        }

        public Texture2D texture => m_Texture;
        public Texture2D associatedAlphaSplitTexture => null;
        public Rect rect => m_Rect;
        public Rect textureRect => m_Rect;
        public Vector2 textureRectOffset => Vector2.zero;
        public Vector2 pivot => m_Pivot;
        public float pixelsPerUnit => m_PixelsPerUnit;
        public Vector4 border => m_Border;
        public bool packed => false;

        // Local bounds in world units, the pivot at the origin.
        public Bounds bounds
        {
            get
            {
                Vector2 size = m_Rect.size / m_PixelsPerUnit;
                Vector2 center = (m_Rect.size * 0.5f - m_Pivot) / m_PixelsPerUnit;
                return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
            }
        }

        public Vector2[] uv
        {
            get
            {
                float w = m_Texture != null && m_Texture.width > 0 ? m_Texture.width : 1f;
                float h = m_Texture != null && m_Texture.height > 0 ? m_Texture.height : 1f;
                return new[]
                {
                    new Vector2(m_Rect.xMin / w, m_Rect.yMax / h), new Vector2(m_Rect.xMax / w, m_Rect.yMax / h),
                    new Vector2(m_Rect.xMin / w, m_Rect.yMin / h), new Vector2(m_Rect.xMax / w, m_Rect.yMin / h),
                };
            }
        }

        /// <summary>
        /// Always the rect's four corners here; with SpriteMeshType.Tight Unity fits the mesh
        /// around the opaque pixels, often with more vertices and triangles.
        /// </summary>
        public Vector2[] vertices
        {
            get
            {
                Bounds b = bounds;
                return new Vector2[]
                {
                    new Vector2(b.min.x, b.max.y), new Vector2(b.max.x, b.max.y),
                    new Vector2(b.min.x, b.min.y), new Vector2(b.max.x, b.min.y),
                };
            }
        }

        public ushort[] triangles => new ushort[] { 0, 1, 2, 2, 1, 3 };
    }
}
