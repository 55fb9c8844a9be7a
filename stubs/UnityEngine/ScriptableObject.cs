// Stand-in for UnityEngine.ScriptableObject: a data object that is no component (assets loaded by
// Resources, or made by CreateInstance, which calls its Awake and OnEnable).
using System;
using System.Reflection;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            return (T)CreateInstance(typeof(T));
        }

        public static ScriptableObject CreateInstance(Type type)
        {
            if (type == null || !typeof(ScriptableObject).IsAssignableFrom(type) || type.IsAbstract) return null;
            ScriptableObject so = (ScriptableObject)Cloner.NewInstance(type);
            so.Created();
            return so;
        }

        public static ScriptableObject CreateInstance(string className)
        {
            return CreateInstance(TypeFinder.Find(className, typeof(ScriptableObject)));
        }

        // Made at run time (not an asset): live, so Awake and OnEnable run.
        internal void Created()
        {
            Engine.s_ScriptableObjects.Add(this);
            CallMessage("Awake");
            CallMessage("OnEnable");
        }

        internal void CallMessage(string message)
        {
            MethodInfo m = Messages.Find(GetType(), message);
            if (m == null) return;
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Engine.Report(e.InnerException ?? e);
            }
        }
    }
}
