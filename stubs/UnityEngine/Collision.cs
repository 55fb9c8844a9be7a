// Stand-in for UnityEngine.Collision: what OnCollision* receives (the stand-in never sends any).
namespace UnityEngine
{
    public struct ContactPoint
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public Collider thisCollider { get; set; }
        public Collider otherCollider { get; set; }
        public float separation { get; set; }
    }

    public class Collision
    {
        /// <summary>
        /// These are settable in this stub; Unity's Collision exposes them read-only.
        /// </summary>
        public Vector3 relativeVelocity { get; set; }
        public Rigidbody rigidbody { get; set; }
        public Collider collider { get; set; }
        public ContactPoint[] contacts { get; set; } = new ContactPoint[0];
        public Vector3 impulse { get; set; }
        public Transform transform => collider != null ? collider.transform : (rigidbody != null ? rigidbody.transform : null);
        public GameObject gameObject => collider != null ? collider.gameObject : (rigidbody != null ? rigidbody.gameObject : null);
    }
}
