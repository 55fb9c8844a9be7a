// Stand-in for UnityEngine.SortingLayer: sorting layer names to their values ("Default" is 0, others in order of first use).
using System.Collections.Generic;

namespace UnityEngine
{
    public struct SortingLayer
    {
        private static readonly Dictionary<string, int> sValues = new Dictionary<string, int> { { "Default", 0 } };

        public static int GetLayerValueFromName(string name)
        {
            if (string.IsNullOrEmpty(name)) return 0;
            lock (sValues)
            {
                int value;
                if (!sValues.TryGetValue(name, out value))
                {
                    value = sValues.Count;
                    sValues[name] = value;
                }
                return value;
            }
        }

        public static int NameToID(string name) => GetLayerValueFromName(name);
    }
}
