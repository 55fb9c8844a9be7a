// Stand-in for UnityEngine.Renderer: holds the materials and sorting of something drawn (nothing is drawn).
namespace UnityEngine
{
    public class Renderer : Component
    {
        private Material[] m_SharedMaterials = new Material[0];
        // What the material setters assigned (used as given, not copied again).
        // (Only for this renderer: a copy made by Instantiate has another instance id and makes its own copies.)
        private Material[] m_Assigned = new Material[0];
        private int m_AssignedBy;
        private bool m_Enabled = true;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        /// <summary>
        /// Here only the enabled flag and the object's active state count; in Unity isVisible is
        /// true only while some camera actually renders the object.
        /// </summary>
        public bool isVisible => m_Enabled && gameObject != null && gameObject.activeInHierarchy;
        public int sortingOrder { get; set; }
        public int sortingLayerID { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public bool receiveShadows { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;

        /// <summary>
        /// A zero-size box at the object's position; in Unity this is the world-space box around
        /// what the renderer draws.
        /// </summary>
        public virtual Bounds bounds
        {
            get
            {
                Transform t = transform;
                return new Bounds(t != null ? t.position : Vector3.zero, Vector3.zero);
            }
        }

        public Material sharedMaterial
        {
            get { return m_SharedMaterials.Length > 0 ? m_SharedMaterials[0] : null; }
            set
            {
                if (m_SharedMaterials.Length == 0) Resize(1);
                m_SharedMaterials[0] = value;
                m_Assigned[0] = null;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])m_SharedMaterials.Clone(); }
            set
            {
                value = value ?? new Material[0];
                m_SharedMaterials = (Material[])value.Clone();
                m_Assigned = new Material[value.Length];
            }
        }

        // The renderer's own copy of its first material, made on first use.
        public Material material
        {
            get
            {
                if (m_SharedMaterials.Length == 0) Resize(1);
                return Instance(0);
            }
            set
            {
                if (m_SharedMaterials.Length == 0) Resize(1);
                m_SharedMaterials[0] = value;
                Claim();
                m_Assigned[0] = value;
            }
        }

        public Material[] materials
        {
            get
            {
                Material[] result = new Material[m_SharedMaterials.Length];
                for (int i = 0; i < result.Length; i++) result[i] = Instance(i);
                return result;
            }
            set
            {
                value = value ?? new Material[0];
                m_SharedMaterials = (Material[])value.Clone();
                Claim();
                m_Assigned = (Material[])value.Clone();
            }
        }

        private Material Instance(int i)
        {
            Material shared = m_SharedMaterials[i];
            if (!(shared is null) && (ReferenceEquals(shared.m_Owner, this) || (m_AssignedBy == GetInstanceID() && ReferenceEquals(m_Assigned[i], shared)))) return shared;
            Material copy = shared is null ? new Material((Shader)null) : new Material(shared);
            if (!(shared is null)) copy.name = shared.name + " (Instance)";
            copy.m_Owner = this;
            m_SharedMaterials[i] = copy;
            return copy;
        }

        // Forgets what a copied-from renderer had assigned before this one assigns anything.
        private void Claim()
        {
            if (m_AssignedBy == GetInstanceID()) return;
            m_Assigned = new Material[m_SharedMaterials.Length];
            m_AssignedBy = GetInstanceID();
        }

        private void Resize(int n)
        {
            System.Array.Resize(ref m_SharedMaterials, n);
            System.Array.Resize(ref m_Assigned, n);
        }
    }
}
