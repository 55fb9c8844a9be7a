// Stand-in for UnityEngine.Material: a shader and the values of its properties (kept, not drawn).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private Shader m_Shader;
        private PropertyTable<string, Color> m_Colors = new PropertyTable<string, Color>();
        private PropertyTable<string, float> m_Floats = new PropertyTable<string, float>();
        private PropertyTable<string, Vector4> m_Vectors = new PropertyTable<string, Vector4>();
        private PropertyTable<string, Texture> m_Textures = new PropertyTable<string, Texture>();
        private PropertyTable<string, Vector2> m_TextureOffsets = new PropertyTable<string, Vector2>();
        private PropertyTable<string, Vector2> m_TextureScales = new PropertyTable<string, Vector2>();
        private PropertyTable<string, Matrix4x4> m_Matrices = new PropertyTable<string, Matrix4x4>();
        private PropertyTable<string, bool> m_Keywords = new PropertyTable<string, bool>();
        private int m_RenderQueue = -1;
        // The renderer whose own copy this is (Renderer.material).
        internal Renderer m_Owner;

        public Material(Shader shader)
        {
            m_Shader = shader;
            name = "";
        }

        public Material(Material source)
        {
            if (source is null) return;
            name = source.name;
            m_Shader = source.m_Shader;
            m_Colors = new PropertyTable<string, Color>(source.m_Colors);
            m_Floats = new PropertyTable<string, float>(source.m_Floats);
            m_Vectors = new PropertyTable<string, Vector4>(source.m_Vectors);
            m_Textures = new PropertyTable<string, Texture>(source.m_Textures);
            m_TextureOffsets = new PropertyTable<string, Vector2>(source.m_TextureOffsets);
            m_TextureScales = new PropertyTable<string, Vector2>(source.m_TextureScales);
            m_Matrices = new PropertyTable<string, Matrix4x4>(source.m_Matrices);
            m_Keywords = new PropertyTable<string, bool>(source.m_Keywords);
            m_RenderQueue = source.m_RenderQueue;
        }

        public Material() : this((Shader)null)
        {
        }

        public Shader shader { get { return m_Shader; } set { m_Shader = value; } }

        public int renderQueue
        {
            // Where no queue has been set, Unity reports the shader's own queue; this stub gives
            // 2000 whatever the shader is.
            get { return m_RenderQueue >= 0 ? m_RenderQueue : 2000; }
            set { m_RenderQueue = value; }
        }

        /// <summary>
        /// Unity first uses a property that the shader marks as its main color or main texture, and
        /// only falls back to _Color and _MainTex when there is none; these four properties in this
        /// stub always use _Color and _MainTex.
        /// </summary>
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return GetTextureScale("_MainTex"); } set { SetTextureScale("_MainTex", value); } }
        public string[] shaderKeywords
        {
            get { return new List<string>(m_Keywords.Keys).ToArray(); }
            set
            {
                m_Keywords.Clear();
                foreach (string k in value ?? new string[0]) m_Keywords[k] = true;
            }
        }

        // A property counts as present once it has a value (the stand-in shaders declare none of their own),
        // and the usual main color and texture always exist.
        public bool HasProperty(string name)
        {
            if (name == "_Color" || name == "_MainTex") return true;
            return m_Colors.ContainsKey(name) || m_Floats.ContainsKey(name) || m_Vectors.ContainsKey(name) ||
                   m_Textures.ContainsKey(name) || m_Matrices.ContainsKey(name);
        }

        public bool HasProperty(int nameID) => HasProperty(Shader.IDToProperty(nameID));

        public void SetColor(string name, Color value) { m_Colors[name] = value; }
        public void SetColor(int nameID, Color value) => SetColor(Shader.IDToProperty(nameID), value);

        public Color GetColor(string name)
        {
            Color c;
            if (m_Colors.TryGetValue(name, out c)) return c;
            Vector4 v;
            if (m_Vectors.TryGetValue(name, out v)) return v;
            return name == "_Color" ? Color.white : new Color(0f, 0f, 0f, 0f);
        }

        public Color GetColor(int nameID) => GetColor(Shader.IDToProperty(nameID));

        public void SetFloat(string name, float value) { m_Floats[name] = value; }
        public void SetFloat(int nameID, float value) => SetFloat(Shader.IDToProperty(nameID), value);

        public float GetFloat(string name)
        {
            float f;
            return m_Floats.TryGetValue(name, out f) ? f : 0f;
        }

        public float GetFloat(int nameID) => GetFloat(Shader.IDToProperty(nameID));

        public void SetInt(string name, int value) => SetFloat(name, value);
        public void SetInt(int nameID, int value) => SetFloat(nameID, value);
        public int GetInt(string name) => (int)GetFloat(name);
        public int GetInt(int nameID) => (int)GetFloat(nameID);

        public void SetVector(string name, Vector4 value) { m_Vectors[name] = value; }
        public void SetVector(int nameID, Vector4 value) => SetVector(Shader.IDToProperty(nameID), value);

        public Vector4 GetVector(string name)
        {
            Vector4 v;
            if (m_Vectors.TryGetValue(name, out v)) return v;
            Color c;
            if (m_Colors.TryGetValue(name, out c)) return c;
            return Vector4.zero;
        }

        public Vector4 GetVector(int nameID) => GetVector(Shader.IDToProperty(nameID));

        public void SetMatrix(string name, Matrix4x4 value) { m_Matrices[name] = value; }

        public Matrix4x4 GetMatrix(string name)
        {
            Matrix4x4 m;
            return m_Matrices.TryGetValue(name, out m) ? m : Matrix4x4.identity;
        }

        public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
        public void SetTexture(int nameID, Texture value) => SetTexture(Shader.IDToProperty(nameID), value);

        public Texture GetTexture(string name)
        {
            Texture t;
            return m_Textures.TryGetValue(name, out t) ? t : null;
        }

        public Texture GetTexture(int nameID) => GetTexture(Shader.IDToProperty(nameID));

        public void SetTextureOffset(string name, Vector2 value) { m_TextureOffsets[name] = value; }

        public Vector2 GetTextureOffset(string name)
        {
            Vector2 v;
            return m_TextureOffsets.TryGetValue(name, out v) ? v : Vector2.zero;
        }

        public void SetTextureScale(string name, Vector2 value) { m_TextureScales[name] = value; }

        public Vector2 GetTextureScale(string name)
        {
            Vector2 v;
            return m_TextureScales.TryGetValue(name, out v) ? v : Vector2.one;
        }

        public void EnableKeyword(string keyword) { m_Keywords[keyword] = true; }
        public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) => m_Keywords.ContainsKey(keyword);

        public void CopyPropertiesFromMaterial(Material mat)
        {
            if (mat is null) return;
            Material copy = new Material(mat);
            m_Colors = copy.m_Colors;
            m_Floats = copy.m_Floats;
            m_Vectors = copy.m_Vectors;
            m_Textures = copy.m_Textures;
            m_TextureOffsets = copy.m_TextureOffsets;
            m_TextureScales = copy.m_TextureScales;
            m_Matrices = copy.m_Matrices;
            m_Keywords = copy.m_Keywords;
        }
    }
}
