// Stand-in helper: finds a class of the program by name (component types in prefab JSON, asset types).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class TypeFinder
    {
        private static readonly Dictionary<string, Type> s_Cache = new Dictionary<string, Type>();

        // The type named (full name, or plain name) that derives from baseType; the game's own
        // (global namespace) first, then the engine's, then others.
        public static Type Find(string name, Type baseType)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string key = baseType.FullName + "|" + name;
            lock (s_Cache)
            {
                Type cached;
                if (s_Cache.TryGetValue(key, out cached)) return cached;
            }
            Type best = null;
            int bestRank = int.MaxValue;
            foreach (Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (asm.IsDynamic) continue;
                string asmName = asm.GetName().Name ?? "";
                if (asmName.StartsWith("System") || asmName.StartsWith("Microsoft") || asmName == "mscorlib" || asmName == "netstandard") continue;
                Type[] types;
                try
                {
                    types = asm.GetTypes();
                }
                catch (ReflectionTypeLoadException e)
                {
                    types = e.Types;
                }
                foreach (Type t in types)
                {
                    if (t == null || !baseType.IsAssignableFrom(t)) continue;
                    int rank;
                    if (t.FullName == name) rank = 0;
                    else if (t.Name == name && !t.IsNested && string.IsNullOrEmpty(t.Namespace)) rank = 1;
                    else if (t.Name == name && t.Namespace != null && t.Namespace.StartsWith("UnityEngine")) rank = 2;
                    else if (t.Name == name) rank = 3;
                    else continue;
                    if (rank < bestRank)
                    {
                        best = t;
                        bestRank = rank;
                    }
                }
            }
            if (best != null)
            {
                lock (s_Cache) s_Cache[key] = best;
            }
            return best;
        }
    }
}
