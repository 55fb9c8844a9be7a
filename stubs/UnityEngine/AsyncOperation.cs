// Stand-in for UnityEngine.AsyncOperation: a background operation a coroutine can yield on (it waits
// until isDone).
using System;

namespace UnityEngine
{
    /// <summary>
    /// isDone becomes true only through Finish, and progress jumps from 0 to 1. Unlike in Unity,
    /// allowSceneActivation is stored but holds nothing back.
    /// </summary>
    public class AsyncOperation : YieldInstruction
    {
        private bool m_IsDone;
        private Action<AsyncOperation> m_Completed;

        public AsyncOperation()
        {
        }

        internal AsyncOperation(bool done)
        {
            m_IsDone = done;
        }

        public bool isDone
        {
            get { return m_IsDone; }
        }

        public float progress
        {
            get { return m_IsDone ? 1f : 0f; }
        }

        public int priority { get; set; }

        public bool allowSceneActivation { get; set; } = true;

        public event Action<AsyncOperation> completed
        {
            add
            {
                if (m_IsDone) value(this);
                else m_Completed += value;
            }
            remove { m_Completed -= value; }
        }

        // Marks the operation finished and tells the listeners.
        internal void Finish()
        {
            if (m_IsDone) return;
            m_IsDone = true;
            Action<AsyncOperation> done = m_Completed;
            m_Completed = null;
            if (done != null) done(this);
        }
    }
}
