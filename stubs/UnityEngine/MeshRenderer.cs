// Stand-in for UnityEngine.MeshRenderer: draws the MeshFilter's mesh (here only holds materials).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Transform t = transform;
                if (filter == null || filter.sharedMesh == null || t == null) return base.bounds;
                Bounds local = filter.sharedMesh.bounds;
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
