// Stand-in for UnityEngine.Mesh: vertex, index and submesh data (kept and computed with, not drawn).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5,
    }

    public sealed class Mesh : Object
    {
        private Vector3[] m_Vertices = new Vector3[0];
        private Vector3[] m_Normals = new Vector3[0];
        private Vector4[] m_Tangents = new Vector4[0];
        private Vector2[] m_UV = new Vector2[0];
        private Vector2[] m_UV2 = new Vector2[0];
        private Color[] m_Colors = new Color[0];
        private List<int[]> m_SubMeshes = new List<int[]> { new int[0] };
        private List<MeshTopology> m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
        private Bounds m_Bounds;
        // The MeshFilter whose own copy this is (MeshFilter.mesh).
        internal MeshFilter m_Owner;

        public Mesh()
        {
            name = "";
        }

        /// <summary>
        /// Fixed at true here, even after UploadMeshData(true). In Unity, a mesh whose data was
        /// released that way reports false and refuses reads.
        /// </summary>
        public bool isReadable => true;
        public int vertexCount => m_Vertices.Length;

        public Vector3[] vertices
        {
            get { return (Vector3[])m_Vertices.Clone(); }
            set { m_Vertices = value == null ? new Vector3[0] : (Vector3[])value.Clone(); RecalculateBounds(); }
        }

        public Vector3[] normals
        {
            get { return (Vector3[])m_Normals.Clone(); }
            set { m_Normals = value == null ? new Vector3[0] : (Vector3[])value.Clone(); }
        }

        public Vector4[] tangents
        {
            get { return (Vector4[])m_Tangents.Clone(); }
            set { m_Tangents = value == null ? new Vector4[0] : (Vector4[])value.Clone(); }
        }

        public Vector2[] uv
        {
            get { return (Vector2[])m_UV.Clone(); }
            set { m_UV = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Vector2[] uv2
        {
            get { return (Vector2[])m_UV2.Clone(); }
            set { m_UV2 = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        public Color[] colors
        {
            get { return (Color[])m_Colors.Clone(); }
            set { m_Colors = value == null ? new Color[0] : (Color[])value.Clone(); }
        }

        public Color32[] colors32
        {
            get
            {
                Color32[] result = new Color32[m_Colors.Length];
                for (int i = 0; i < result.Length; i++) result[i] = m_Colors[i];
                return result;
            }
            set
            {
                if (value == null) { m_Colors = new Color[0]; return; }
                m_Colors = new Color[value.Length];
                for (int i = 0; i < value.Length; i++) m_Colors[i] = value[i];
            }
        }

        // All submeshes' indices, one after another.
        public int[] triangles
        {
            get
            {
                List<int> all = new List<int>();
                for (int i = 0; i < m_SubMeshes.Count; i++)
                {
                    if (m_Topologies[i] == MeshTopology.Triangles) all.AddRange(m_SubMeshes[i]);
                }
                return all.ToArray();
            }
            set
            {
                m_SubMeshes = new List<int[]> { value == null ? new int[0] : (int[])value.Clone() };
                m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
                RecalculateBounds();
            }
        }

        public int subMeshCount
        {
            get { return m_SubMeshes.Count; }
            set
            {
                if (value < 0) value = 0;
                while (m_SubMeshes.Count < value) { m_SubMeshes.Add(new int[0]); m_Topologies.Add(MeshTopology.Triangles); }
                while (m_SubMeshes.Count > value) { m_SubMeshes.RemoveAt(m_SubMeshes.Count - 1); m_Topologies.RemoveAt(m_Topologies.Count - 1); }
            }
        }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();
        public void GetVertices(List<Vector3> result) { result.Clear(); result.AddRange(m_Vertices); }
        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();
        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();
        public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();
        /// <summary>
        /// Only channels 0 and 1 are kept here, and any other channel is silently dropped. Unity
        /// accepts UV channels 0 to 7.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0) uv = uvs.ToArray();
            else if (channel == 1) uv2 = uvs.ToArray();
        }

        public void SetTriangles(int[] tris, int submesh) => SetIndices(tris, MeshTopology.Triangles, submesh);
        public void SetTriangles(int[] tris, int submesh, bool calculateBounds) => SetIndices(tris, MeshTopology.Triangles, submesh, calculateBounds);
        public void SetTriangles(List<int> tris, int submesh) => SetIndices(tris.ToArray(), MeshTopology.Triangles, submesh);
        public void SetTriangles(List<int> tris, int submesh, bool calculateBounds) => SetIndices(tris.ToArray(), MeshTopology.Triangles, submesh, calculateBounds);

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) => SetIndices(indices, topology, submesh, true);

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds)
        {
            if (submesh < 0) throw new IndexOutOfRangeException("Invalid submesh index " + submesh);
            // A submesh index past the end grows subMeshCount here. Unity instead logs an error
            // and leaves the mesh unchanged.
            if (submesh >= m_SubMeshes.Count) subMeshCount = submesh + 1;
            m_SubMeshes[submesh] = indices == null ? new int[0] : (int[])indices.Clone();
            m_Topologies[submesh] = topology;
            if (calculateBounds) RecalculateBounds();
        }

        public int[] GetTriangles(int submesh) => m_Topologies[submesh] == MeshTopology.Triangles ? (int[])m_SubMeshes[submesh].Clone() : new int[0];
        public int[] GetIndices(int submesh) => (int[])m_SubMeshes[submesh].Clone();
        public MeshTopology GetTopology(int submesh) => m_Topologies[submesh];

        public void Clear() => Clear(true);

        public void Clear(bool keepVertexLayout)
        {
            m_Vertices = new Vector3[0];
            m_Normals = new Vector3[0];
            m_Tangents = new Vector4[0];
            m_UV = new Vector2[0];
            m_UV2 = new Vector2[0];
            m_Colors = new Color[0];
            m_SubMeshes = new List<int[]> { new int[0] };
            m_Topologies = new List<MeshTopology> { MeshTopology.Triangles };
            m_Bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0)
            {
                m_Bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(m_Vertices[0], Vector3.zero);
            for (int i = 1; i < m_Vertices.Length; i++) b.Encapsulate(m_Vertices[i]);
            m_Bounds = b;
        }

        // Each vertex normal is the normalized sum of the (area-weighted) normals of the triangles using it.
        public void RecalculateNormals()
        {
            Vector3[] n = new Vector3[m_Vertices.Length];
            for (int s = 0; s < m_SubMeshes.Count; s++)
            {
                if (m_Topologies[s] != MeshTopology.Triangles) continue;
                int[] tris = m_SubMeshes[s];
                for (int i = 0; i + 2 < tris.Length; i += 3)
                {
                    int a = tris[i], b = tris[i + 1], c = tris[i + 2];
                    if (a >= n.Length || b >= n.Length || c >= n.Length) continue;
                    Vector3 face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                    n[a] += face;
                    n[b] += face;
                    n[c] += face;
                }
            }
            for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
            m_Normals = n;
        }

        public void RecalculateTangents()
        {
            // Every tangent is set to the fixed (1, 0, 0, 1) here. Unity derives tangents from the
            // mesh's normals and UV coordinates.
            Vector4[] t = new Vector4[m_Vertices.Length];
            for (int i = 0; i < t.Length; i++) t[i] = new Vector4(1f, 0f, 0f, 1f);
            m_Tangents = t;
        }

        public void MarkDynamic()
        {
        }

        /// <summary>
        /// Does nothing here, so the mesh stays readable and keeps its arrays. In Unity, passing
        /// true frees the CPU-side data.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }

        internal Mesh Copy()
        {
            Mesh m = new Mesh();
            m.name = name;
            m.m_Vertices = (Vector3[])m_Vertices.Clone();
            m.m_Normals = (Vector3[])m_Normals.Clone();
            m.m_Tangents = (Vector4[])m_Tangents.Clone();
            m.m_UV = (Vector2[])m_UV.Clone();
            m.m_UV2 = (Vector2[])m_UV2.Clone();
            m.m_Colors = (Color[])m_Colors.Clone();
            m.m_SubMeshes = new List<int[]>();
            foreach (int[] s in m_SubMeshes) m.m_SubMeshes.Add((int[])s.Clone());
            m.m_Topologies = new List<MeshTopology>(m_Topologies);
            m.m_Bounds = m_Bounds;
            return m;
        }
    }
}
