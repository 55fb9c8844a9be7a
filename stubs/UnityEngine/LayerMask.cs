// Stand-in for UnityEngine.LayerMask: layer names to numbers (the built-in ones, then new names from 8 on).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct LayerMask
    {
        private int m_Mask;

        private static readonly Dictionary<string, int> sLayers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
        };
        private static int sNextLayer = 8;

        public int value { get { return m_Mask; } set { m_Mask = value; } }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;

        public static implicit operator LayerMask(int intVal)
        {
            LayerMask mask;
            mask.m_Mask = intVal;
            return mask;
        }

        // The layer number of a name; a name not seen before gets the next free user layer (8..31).
        public static int NameToLayer(string layerName)
        {
            // Unity returns -1 for any name the project does not define; here a new name takes the
            // next layer from 8 and keeps it, and -1 comes only once 31 is used.
            if (string.IsNullOrEmpty(layerName)) return -1;
            lock (sLayers)
            {
                int layer;
                if (sLayers.TryGetValue(layerName, out layer)) return layer;
                if (sNextLayer > 31) return -1;
                layer = sNextLayer++;
                sLayers[layerName] = layer;
                return layer;
            }
        }

        public static string LayerToName(int layer)
        {
            lock (sLayers)
            {
                foreach (var pair in sLayers)
                {
                    if (pair.Value == layer) return pair.Key;
                }
            }
            return "";
        }

        public static int GetMask(params string[] layerNames)
        {
            int mask = 0;
            foreach (string name in layerNames)
            {
                int layer = NameToLayer(name);
                if (layer != -1) mask |= 1 << layer;
            }
            return mask;
        }
    }
}
