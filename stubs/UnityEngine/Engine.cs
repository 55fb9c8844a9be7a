// Stand-in for the Unity player loop: the engine's part that the host drives (src never calls it).
// Engine.StepFrame(deltaTime) runs one frame in Unity's order; Engine.Reset() drops every object.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        // Live (scene) objects; assets loaded by Resources are not in here.
        internal static readonly List<GameObject> s_GameObjects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static readonly List<ScriptableObject> s_ScriptableObjects = new List<ScriptableObject>();
        private static readonly List<KeyValuePair<Object, float>> s_DestroyQueue = new List<KeyValuePair<Object, float>>();

        // Set while building an asset (a Resources prefab): objects made then are not live.
        [ThreadStatic] internal static int s_AssetMode;

        private static float s_FixedAccumulator;

        /// <summary>When true, an exception thrown by a script message or coroutine is rethrown out of
        /// StepFrame (and out of AddComponent/SetActive/Instantiate); when false (Unity's way) it is
        /// logged to the console and the frame goes on.</summary>
        public static bool RethrowExceptions;

        /// <summary>Set once Application.Quit was called.</summary>
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs one frame: Start for new behaviours, FixedUpdate (fixed steps), Update, coroutines
        /// (null / WaitForSeconds / WaitUntil ...), LateUpdate, WaitForEndOfFrame coroutines, then the
        /// destroys queued by Object.Destroy whose time has come.</summary>
        public static void StepFrame(float deltaTime)
        {
            if (deltaTime < 0f) deltaTime = 0f;
            Time.BeginFrame(deltaTime);

            RunStarts();

            s_FixedAccumulator += Time.deltaTime;
            if (Time.fixedDeltaTime > 0f)
            {
                int steps = 0;
                // Catch-up is capped at 50 fixed steps a frame, and the leftover time is then
                // thrown away; Unity instead limits catch-up through Time.maximumDeltaTime.
                while (s_FixedAccumulator >= Time.fixedDeltaTime && steps < 50)
                {
                    s_FixedAccumulator -= Time.fixedDeltaTime;
                    steps++;
                    Time.s_InFixedUpdate = true;
                    // A fixed step here only calls FixedUpdate on scripts; Unity also runs its
                    // physics simulation and sends trigger and collision messages at this point.
                    try { CallOnAll(m => m.FixedUpdate); }
                    finally { Time.s_InFixedUpdate = false; }
                }
                if (steps == 50) s_FixedAccumulator = 0f;
            }

            CallOnAll(m => m.Update);
            RunCoroutines(false);
            CallOnAll(m => m.LateUpdate);
            RunCoroutines(true);
            RunDestroyQueue();
            Compact();
        }

        /// <summary>Drops all objects, coroutines and queued destroys without calling any message, and
        /// resets Time (for tests that run several games one after another).</summary>
        public static void Reset()
        {
            foreach (GameObject go in s_GameObjects.ToArray())
            {
                go.m_Destroyed = true;
                foreach (Component c in go.m_Components) c.m_Destroyed = true;
            }
            s_GameObjects.Clear();
            s_Behaviours.Clear();
            foreach (Coroutine co in s_Coroutines) co.m_Done = true;
            s_Coroutines.Clear();
            s_ScriptableObjects.Clear();
            s_DestroyQueue.Clear();
            s_FixedAccumulator = 0f;
            QuitRequested = false;
            Time.Reset();
            Resources.ClearCache();
            PlayerPrefs.Unload();
            SceneManagement.SceneManager.Reset();
        }

        // ---- life cycle -------------------------------------------------------------------------

        internal static bool IsLive(GameObject go)
        {
            return go != null && !go.m_IsAsset && !go.m_Destroyed;
        }

        // Awake (once) then OnEnable, for a behaviour on an object that is active in the hierarchy.
        internal static void AwakeAndEnable(MonoBehaviour mb)
        {
            if (mb.m_Destroyed || !IsLive(mb.m_GameObject)) return;
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, Messages.Of(mb.GetType()).Awake);
                if (mb.m_Destroyed || !mb.m_GameObject.activeInHierarchy) return;
            }
            if (mb.m_Enabled && !mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = true;
                Call(mb, Messages.Of(mb.GetType()).OnEnable);
            }
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (mb.m_EnabledCalled)
            {
                mb.m_EnabledCalled = false;
                Call(mb, Messages.Of(mb.GetType()).OnDisable);
            }
        }

        // The object's activeInHierarchy changed to 'active': walk the subtree whose own activeSelf
        // keeps it following this change.
        internal static void ActiveChanged(GameObject go, bool active)
        {
            if (!IsLive(go)) return;
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb == null || mb.m_Destroyed) continue;
                if (active)
                {
                    if (!go.activeInHierarchy) return;
                    AwakeAndEnable(mb);
                }
                else
                {
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            foreach (Transform child in go.transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf) ActiveChanged(child.m_GameObject, active);
            }
        }

        internal static void StopCoroutines(MonoBehaviour mb)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if (co.m_Owner == mb) co.m_Done = true;
            }
        }

        private static void RunStarts()
        {
            // Start may create new behaviours; they start in the same pass.
            for (int guard = 0; guard < 100; guard++)
            {
                bool any = false;
                foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                {
                    if (mb.m_Started || mb.m_Destroyed || !mb.m_Awoken || !mb.m_Enabled) continue;
                    if (!mb.m_GameObject.activeInHierarchy) continue;
                    mb.m_Started = true;
                    any = true;
                    Messages msgs = Messages.Of(mb.GetType());
                    if (msgs.Start == null) continue;
                    if (typeof(System.Collections.IEnumerator).IsAssignableFrom(msgs.Start.ReturnType))
                    {
                        object routine = Call(mb, msgs.Start);
                        if (routine != null) mb.StartCoroutine((System.Collections.IEnumerator)routine);
                    }
                    else
                    {
                        Call(mb, msgs.Start);
                    }
                }
                if (!any) break;
            }
        }

        private static void CallOnAll(Func<Messages, MethodInfo> pick)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!mb.m_Started || mb.m_Destroyed || !mb.m_Enabled) continue;
                MethodInfo method = pick(Messages.Of(mb.GetType()));
                if (method == null) continue;
                if (!mb.m_GameObject.activeInHierarchy) continue;
                Call(mb, method);
            }
        }

        private static void Compact()
        {
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_GameObjects.RemoveAll(go => go.m_Destroyed);
            s_Coroutines.RemoveAll(co => co.m_Done);
            s_ScriptableObjects.RemoveAll(so => so.m_Destroyed);
        }

        internal static object Call(MonoBehaviour target, MethodInfo method, params object[] args)
        {
            if (method == null) return null;
            try
            {
                return method.Invoke(target, args.Length == 0 ? null : args);
            }
            catch (TargetInvocationException e)
            {
                Report(e.InnerException ?? e);
                return null;
            }
        }

        internal static void Report(Exception e)
        {
            if (RethrowExceptions)
            {
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e).Throw();
            }
            Debug.LogException(e);
        }

        // ---- coroutines -------------------------------------------------------------------------

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done) continue;
                MonoBehaviour owner = co.m_Owner;
                if (owner == null || owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy)
                {
                    co.m_Done = true;
                    continue;
                }
                if (co.ReadyToResume(endOfFrame)) co.Step();
            }
        }

        // ---- destroy ----------------------------------------------------------------------------

        internal static void QueueDestroy(Object obj, float delay)
        {
            s_DestroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + Math.Max(0f, delay)));
        }

        private static void RunDestroyQueue()
        {
            if (s_DestroyQueue.Count == 0) return;
            List<KeyValuePair<Object, float>> due = new List<KeyValuePair<Object, float>>();
            for (int i = 0; i < s_DestroyQueue.Count; i++)
            {
                if (s_DestroyQueue[i].Value <= Time.time + 1e-6f)
                {
                    due.Add(s_DestroyQueue[i]);
                    s_DestroyQueue.RemoveAt(i);
                    i--;
                }
            }
            foreach (KeyValuePair<Object, float> entry in due) DestroyNow(entry.Key);
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj is null || obj.m_Destroyed) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                DestroyGameObject(go);
                return;
            }
            Component c = obj as Component;
            if (c != null)
            {
                if (c is Transform)
                {
                    Debug.LogError("Can't destroy Transform component of '" + c.name + "'. Destroy the GameObject instead.");
                    return;
                }
                MonoBehaviour mb = c as MonoBehaviour;
                if (mb != null)
                {
                    Disable(mb);
                    StopCoroutines(mb);
                    if (mb.m_Awoken) Call(mb, Messages.Of(mb.GetType()).OnDestroy);
                }
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
                c.m_Destroyed = true;
                return;
            }
            ScriptableObject so = obj as ScriptableObject;
            if (so != null) so.CallMessage("OnDisable");
            if (so != null) so.CallMessage("OnDestroy");
            obj.m_Destroyed = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed) continue;
                    Disable(mb);
                    StopCoroutines(mb);
                }
            }
            foreach (GameObject g in tree)
            {
                foreach (Component c in g.m_Components.ToArray())
                {
                    MonoBehaviour mb = c as MonoBehaviour;
                    if (mb == null || mb.m_Destroyed || !mb.m_Awoken) continue;
                    Call(mb, Messages.Of(mb.GetType()).OnDestroy);
                }
            }
            Transform t = go.m_Transform;
            if (t.m_Parent != null) t.m_Parent.m_Children.Remove(t);
            foreach (GameObject g in tree)
            {
                g.m_Destroyed = true;
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
            }
        }

        internal static void Collect(GameObject go, List<GameObject> into)
        {
            into.Add(go);
            foreach (Transform child in go.m_Transform.m_Children) Collect(child.m_GameObject, into);
        }

        internal static void ApplicationQuit()
        {
            QuitRequested = true;
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Destroyed || !mb.m_Awoken) continue;
                Call(mb, Messages.Of(mb.GetType()).OnApplicationQuit);
            }
        }
    }

    // The messages a script type answers, found by reflection (public or private, anywhere in the
    // class hierarchy) and cached per type.
    internal sealed class Messages
    {
        private static readonly Dictionary<Type, Messages> s_Cache = new Dictionary<Type, Messages>();

        /// <summary>
        /// Only these nine messages are ever called; Unity also sends others, such as
        /// OnApplicationPause, OnApplicationFocus and the trigger and collision messages.
        /// </summary>
        public MethodInfo Awake, Start, Update, LateUpdate, FixedUpdate, OnEnable, OnDisable, OnDestroy, OnApplicationQuit;

        public static Messages Of(Type type)
        {
            Messages m;
            lock (s_Cache)
            {
                if (s_Cache.TryGetValue(type, out m)) return m;
            }
            m = new Messages
            {
                Awake = Find(type, "Awake"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                FixedUpdate = Find(type, "FixedUpdate"),
                OnEnable = Find(type, "OnEnable"),
                OnDisable = Find(type, "OnDisable"),
                OnDestroy = Find(type, "OnDestroy"),
                OnApplicationQuit = Find(type, "OnApplicationQuit"),
            };
            lock (s_Cache) s_Cache[type] = m;
            return m;
        }

        // A parameterless instance method of that name declared on the type or a base class below the
        // engine's own classes.
        public static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject) && t != typeof(object); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }
    }
}
