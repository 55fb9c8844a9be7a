// Stand-in for UnityEngine.Shader: a named shader (nothing is drawn); Find always gives one by that name.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, int> sPropertyIds = new Dictionary<string, int>();

        public int maximumLOD = 600;
        public static int globalMaximumLOD = 600;

        public Shader()
        {
        }

        public bool isSupported => true;

        /// <summary>
        /// Unity gives null for an unknown name; here a name's shader is made once and then reused.
        /// </summary>
        public static Shader Find(string name)
        {
            if (name == null) return null;
            lock (sShaders)
            {
                Shader s;
                if (!sShaders.TryGetValue(name, out s) || s == null)
                {
                    s = new Shader();
                    s.name = name;
                    sShaders[name] = s;
                }
                return s;
            }
        }

        public static int PropertyToID(string name)
        {
            lock (sPropertyIds)
            {
                int id;
                if (!sPropertyIds.TryGetValue(name, out id))
                {
                    id = sPropertyIds.Count + 1;
                    sPropertyIds[name] = id;
                }
                return id;
            }
        }

        internal static string IDToProperty(int id)
        {
            lock (sPropertyIds)
            {
                foreach (var pair in sPropertyIds)
                {
                    if (pair.Value == id) return pair.Key;
                }
            }
            return "";
        }

        /// <summary>
        /// These store nothing here; Unity sets the value for all shaders.
        /// </summary>
        public static void SetGlobalColor(string name, Color value) { }
        public static void SetGlobalFloat(string name, float value) { }
        public static void SetGlobalTexture(string name, Texture value) { }
        public static void SetGlobalVector(string name, Vector4 value) { }
    }
}
