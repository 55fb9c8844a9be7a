// Stand-in for UnityEngine.Events.UnityEventBase: the list of listeners behind every UnityEvent.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    [Serializable]
    public abstract class UnityEventBase
    {
        private readonly List<Delegate> m_Listeners = new List<Delegate>();

        protected void AddDelegate(Delegate listener)
        {
            if (listener != null) m_Listeners.Add(listener);
        }

        // Removes every registration of the listener (same target and method).
        protected void RemoveDelegate(Delegate listener)
        {
            if (listener == null) return;
            m_Listeners.RemoveAll(d => d.Equals(listener));
        }

        // A copy, so a listener may add or remove listeners while the event runs.
        protected Delegate[] Snapshot() => m_Listeners.ToArray();

        public void RemoveAllListeners() => m_Listeners.Clear();

        public int GetPersistentEventCount() => 0;

        public string GetPersistentMethodName(int index) => "";

        public Object GetPersistentTarget(int index) => null;

        public void SetPersistentListenerState(int index, UnityEventCallState state)
        {
        }

        internal int ListenerCount => m_Listeners.Count;

        public override string ToString() => base.ToString() + " " + GetType().FullName;
    }

    public enum UnityEventCallState
    {
        Off = 0,
        EditorAndRuntime = 1,
        RuntimeOnly = 2,
    }
}
