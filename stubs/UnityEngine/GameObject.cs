// Stand-in for UnityEngine.GameObject: a node of the scene holding components (a Transform first),
// with SetActive/activeSelf/activeInHierarchy driving Awake/OnEnable/OnDisable of its scripts.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal readonly bool m_IsAsset;
        internal bool m_DontDestroyOnLoad;

        /// <summary>
        /// This is a plain field with no check. Unity's layer property rejects any value outside 0
        /// to 31.
        /// </summary>
        public int layer;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object")
        {
        }

        public GameObject(string name)
        {
            this.name = name;
            m_IsAsset = Engine.s_AssetMode > 0;
            m_Transform = (Transform)CreateComponent(typeof(Transform));
            if (!m_IsAsset) Engine.s_GameObjects.Add(this);
        }

        public GameObject(string name, params Type[] components) : this(name)
        {
            if (components == null) return;
            foreach (Type type in components) AddComponent(type);
        }

        public Transform transform
        {
            get { return m_Transform; }
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public string tag
        {
            get { return m_Tag; }
            // Any tag string is accepted here, and null or empty becomes "Untagged". Unity throws
            // for a tag that is not defined in the project.
            set { m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value; }
        }

        public bool CompareTag(string tag)
        {
            // This is a plain string comparison, so an undefined tag just gives false. Unity
            // reports an error for a tag that is not defined.
            return m_Tag == tag;
        }

        // ---- active state -----------------------------------------------------------------------

        public bool activeSelf
        {
            get { return m_ActiveSelf; }
        }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_Destroyed || m_ActiveSelf == value) return;
            bool was = activeInHierarchy;
            m_ActiveSelf = value;
            bool now = activeInHierarchy;
            if (was != now) Engine.ActiveChanged(this, now);
        }

        // ---- components -------------------------------------------------------------------------

        public T AddComponent<T>() where T : Component
        {
            return (T)AddComponent(typeof(T));
        }

        public Component AddComponent(Type type)
        {
            if (type == null) throw new ArgumentNullException("type");
            if (m_Destroyed) return null;
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract || type.IsInterface)
            {
                Debug.LogError("AddComponent: " + type.Name + " is not a component class.");
                return null;
            }
            if (type == typeof(Transform)) return m_Transform;
            if (type == typeof(RectTransform)) return UseRectTransform();

            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (Type needed in new[] { req.m_Type0, req.m_Type1, req.m_Type2 })
                {
                    if (needed != null && needed != type && GetComponent(needed) == null && !needed.IsAbstract)
                    {
                        AddComponent(needed);
                    }
                }
            }

            // The stub does not check DisallowMultipleComponent, so a second copy of such a
            // component is added. Unity refuses to add it.
            Component c = CreateComponent(type);
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null && !m_IsAsset)
            {
                Engine.s_Behaviours.Add(mb);
                if (activeInHierarchy) Engine.AwakeAndEnable(mb);
            }
            return c;
        }

        // Makes the component with its gameObject already set while its constructor runs.
        internal Component CreateComponent(Type type)
        {
            Component c = (Component)RuntimeHelpers.GetUninitializedObject(type);
            c.m_GameObject = this;
            ConstructorInfo ctor = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            if (ctor != null)
            {
                try
                {
                    ctor.Invoke(c, null);
                }
                catch (TargetInvocationException e)
                {
                    Engine.Report(e.InnerException ?? e);
                }
            }
            c.m_GameObject = this;
            if (c is MonoBehaviour) FillSerializedContainers(c);
            m_Components.Add(c);
            return c;
        }

        // As Unity's serializer does, a script's serialized arrays, lists and plain serializable
        // classes are never null: the ones the constructor left null get empty instances.
        private static void FillSerializedContainers(Component c)
        {
            for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!Cloner.IsSerialized(f) || f.GetValue(c) != null) continue;
                    Type ft = f.FieldType;
                    if (ft.IsArray) f.SetValue(c, Array.CreateInstance(ft.GetElementType(), 0));
                    else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(c, Activator.CreateInstance(ft));
                    else if (ft.IsClass && !typeof(Object).IsAssignableFrom(ft) && ft != typeof(string) && ft.GetConstructor(Type.EmptyTypes) != null) f.SetValue(c, Activator.CreateInstance(ft));
                }
            }
        }

        // Adding a RectTransform replaces the plain Transform, keeping the place in the hierarchy.
        private RectTransform UseRectTransform()
        {
            RectTransform existing = m_Transform as RectTransform;
            if (existing != null) return existing;
            Transform old = m_Transform;
            m_Components.Remove(old);
            RectTransform rt = (RectTransform)CreateComponent(typeof(RectTransform));
            m_Components.Remove(rt);
            m_Components.Insert(0, rt);
            rt.localPosition = old.localPosition;
            rt.localRotation = old.localRotation;
            rt.localScale = old.localScale;
            if (old.m_Parent != null)
            {
                int index = old.m_Parent.m_Children.IndexOf(old);
                old.m_Parent.m_Children[index] = rt;
                rt.m_Parent = old.m_Parent;
            }
            foreach (Transform child in old.m_Children)
            {
                child.m_Parent = rt;
                rt.m_Children.Add(child);
            }
            old.m_Children.Clear();
            old.m_Parent = null;
            old.m_Destroyed = true;
            m_Transform = rt;
            return rt;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
            {
                object o = c;
                if (o is T) return (T)o;
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
            {
                if (type.IsInstanceOfType(c)) return c;
            }
            return null;
        }

        public Component GetComponent(string type)
        {
            foreach (Component c in m_Components)
            {
                for (Type t = c.GetType(); t != null; t = t.BaseType)
                {
                    if (t.Name == type) return c;
                }
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            AddMatches(this, found);
            return found.ToArray();
        }

        public Component[] GetComponents(Type type)
        {
            List<Component> found = new List<Component>();
            AddMatches(this, type, found);
            return found.ToArray();
        }

        public T GetComponentInChildren<T>()
        {
            return GetComponentInChildren<T>(false);
        }

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            T[] all = GetComponentsInChildren<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInChildren(Type type)
        {
            return GetComponentInChildren(type, false);
        }

        public Component GetComponentInChildren(Type type, bool includeInactive)
        {
            Component[] all = GetComponentsInChildren(type, includeInactive);
            return all.Length > 0 ? all[0] : null;
        }

        public T[] GetComponentsInChildren<T>()
        {
            return GetComponentsInChildren<T>(false);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            foreach (GameObject go in Walk(includeInactive)) AddMatches(go, found);
            return found.ToArray();
        }

        public Component[] GetComponentsInChildren(Type type)
        {
            return GetComponentsInChildren(type, false);
        }

        public Component[] GetComponentsInChildren(Type type, bool includeInactive)
        {
            List<Component> found = new List<Component>();
            foreach (GameObject go in Walk(includeInactive)) AddMatches(go, type, found);
            return found.ToArray();
        }

        public T GetComponentInParent<T>()
        {
            return GetComponentInParent<T>(false);
        }

        public T GetComponentInParent<T>(bool includeInactive)
        {
            T[] all = GetComponentsInParent<T>(includeInactive);
            return all.Length > 0 ? all[0] : default(T);
        }

        public Component GetComponentInParent(Type type)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!t.m_GameObject.activeInHierarchy) continue;
                Component c = t.m_GameObject.GetComponent(type);
                if (c != null) return c;
            }
            return null;
        }

        public T[] GetComponentsInParent<T>()
        {
            return GetComponentsInParent<T>(false);
        }

        public T[] GetComponentsInParent<T>(bool includeInactive)
        {
            List<T> found = new List<T>();
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                AddMatches(t.m_GameObject, found);
            }
            return found.ToArray();
        }

        private static void AddMatches<T>(GameObject go, List<T> into)
        {
            foreach (Component c in go.m_Components)
            {
                object o = c;
                if (o is T) into.Add((T)o);
            }
        }

        private static void AddMatches(GameObject go, Type type, List<Component> into)
        {
            foreach (Component c in go.m_Components)
            {
                if (type.IsInstanceOfType(c)) into.Add(c);
            }
        }

        // This object and its descendants depth first (skipping inactive ones unless asked).
        private IEnumerable<GameObject> Walk(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy) yield break;
            List<GameObject> all = new List<GameObject>();
            Collect(this, includeInactive, all);
            foreach (GameObject go in all) yield return go;
        }

        private static void Collect(GameObject go, bool includeInactive, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children)
            {
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child.m_GameObject, includeInactive, into);
            }
        }

        // ---- find -------------------------------------------------------------------------------

        // Finds an active scene object by name, or by path ("Parent/Child", "/Root/Child").
        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            bool fromRoot = name.StartsWith("/");
            string path = fromRoot ? name.Substring(1) : name;
            int slash = path.IndexOf('/');
            string first = slash < 0 ? path : path.Substring(0, slash);
            foreach (GameObject go in Engine.s_GameObjects.ToArray())
            {
                if (go.m_Destroyed || go.name != first || !go.activeInHierarchy) continue;
                if (fromRoot && go.m_Transform.m_Parent != null) continue;
                if (slash < 0) return go;
                Transform t = go.m_Transform.Find(path.Substring(slash + 1));
                if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
            }
            return null;
        }
    }
}
