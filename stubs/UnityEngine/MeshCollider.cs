// Stand-in for UnityEngine.MeshCollider: a collision shape made from a mesh.
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        public override Bounds bounds
        {
            get
            {
                Transform t = transform;
                if (sharedMesh == null || t == null) return base.bounds;
                Bounds b = sharedMesh.bounds;
                // Rotation is ignored here, unlike Unity's world-space bounds.
                return new Bounds(t.TransformPoint(b.center), Vector3.Scale(b.size, t.lossyScale));
            }
        }
    }
}
