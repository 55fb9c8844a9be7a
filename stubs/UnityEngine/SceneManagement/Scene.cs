// Stand-in for UnityEngine.SceneManagement.Scene: the one scene the stand-in has (all live root objects).
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        private readonly string m_Name;
        private readonly int m_BuildIndex;

        internal Scene(string name, int buildIndex)
        {
            m_Name = name;
            m_BuildIndex = buildIndex;
        }

        public string name
        {
            get { return m_Name; }
        }

        public int buildIndex
        {
            get { return m_BuildIndex; }
        }

        public bool isLoaded
        {
            get { return m_Name != null; }
        }

        public bool IsValid()
        {
            return m_Name != null;
        }

        public int rootCount
        {
            get { return GetRootGameObjects().Length; }
        }

        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            if (m_Name == null) return roots.ToArray();
            // Every live root counts here, including DontDestroyOnLoad objects, which Unity keeps
            // in a scene of their own.
            foreach (GameObject go in Engine.s_GameObjects)
            {
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null) roots.Add(go);
            }
            return roots.ToArray();
        }
    }
}
