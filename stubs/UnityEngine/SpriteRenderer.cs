// Stand-in for UnityEngine.SpriteRenderer: holds a sprite and its tint.
namespace UnityEngine
{
    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }

        // The sprite's bounds placed by this object's transform.
        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (sprite == null || t == null) return base.bounds;
                Bounds local = sprite.bounds;
                Vector3 c = local.center, e = local.extents;
                Bounds world = new Bounds(t.TransformPoint(c), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = c + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                    world.Encapsulate(t.TransformPoint(corner));
                }
                return world;
            }
        }
    }
}
