// Stand-in for UnityEngine.MeshFilter: the mesh a MeshRenderer draws.
namespace UnityEngine
{
    public sealed class MeshFilter : Component
    {
        private Mesh m_SharedMesh;

        public Mesh sharedMesh
        {
            get { return m_SharedMesh; }
            set { m_SharedMesh = value; }
        }

        // This filter's own copy of the mesh, made on first use (a new blank mesh if there is none).
        public Mesh mesh
        {
            get
            {
                if (m_SharedMesh == null || !ReferenceEquals(m_SharedMesh.m_Owner, this))
                {
                    Mesh copy = m_SharedMesh != null ? m_SharedMesh.Copy() : new Mesh();
                    if (m_SharedMesh != null) copy.name = m_SharedMesh.name + " Instance";
                    copy.m_Owner = this;
                    m_SharedMesh = copy;
                }
                return m_SharedMesh;
            }
            set
            {
                m_SharedMesh = value;
                if (value != null && value.m_Owner == null) value.m_Owner = this;
            }
        }
    }
}
