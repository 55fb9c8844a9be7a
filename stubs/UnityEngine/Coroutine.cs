// Stand-in for UnityEngine.Coroutine: a running IEnumerator of a MonoBehaviour, stepped by the engine.
// Yielded values: null or anything else = next frame; WaitForSeconds = game time; WaitForSecondsRealtime;
// WaitForEndOfFrame; CustomYieldInstruction (WaitUntil/WaitWhile) = while keepWaiting; a Coroutine =
// until it ends; a nested IEnumerator = runs it in place; an object with a bool isDone (WWW, requests)
// = until done.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Root;
        internal readonly string m_MethodName;
        internal bool m_Done;

        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Waiting;
        private int m_YieldFrame;
        private float m_ResumeTime;
        private bool m_Realtime;

        private static readonly Dictionary<Type, PropertyInfo> s_IsDone = new Dictionary<Type, PropertyInfo>();

        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            m_Owner = owner;
            m_Root = routine;
            m_MethodName = methodName;
            m_Stack.Push(routine);
        }

        internal bool ReadyToResume(bool endOfFrame)
        {
            if (m_Waiting is WaitForEndOfFrame) return endOfFrame;
            if (endOfFrame) return false;
            if (m_Waiting == null) return Time.frameCount > m_YieldFrame;
            if (m_Waiting is WaitForSeconds)
            {
                return Time.frameCount > m_YieldFrame && Time.time >= m_ResumeTime;
            }
            if (m_Realtime)
            {
                return Time.frameCount > m_YieldFrame && Time.realtimeSinceStartup >= m_ResumeTime;
            }
            CustomYieldInstruction custom = m_Waiting as CustomYieldInstruction;
            if (custom != null) return !custom.keepWaiting;
            Coroutine other = m_Waiting as Coroutine;
            if (other != null) return other.m_Done;
            // Any yielded object with a public bool isDone waits here until it turns true; Unity
            // does this only for its own async operations and waits one frame for other objects.
            PropertyInfo isDone = IsDoneProperty(m_Waiting.GetType());
            if (isDone != null) return (bool)isDone.GetValue(m_Waiting);
            return Time.frameCount > m_YieldFrame;
        }

        // Runs the routine until its next yield that waits (or its end).
        internal void Step()
        {
            while (!m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    m_Done = true;
                    Engine.Report(e);
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    if (m_Stack.Count == 0)
                    {
                        m_Done = true;
                        ResumeWaiters();
                        return;
                    }
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator && !(current is CustomYieldInstruction))
                {
                    m_Stack.Push((IEnumerator)current);
                    continue;
                }
                if (!Wait(current)) continue;
                return;
            }
        }

        // Coroutines that yielded this one go on in the same frame, as in the engine.
        private void ResumeWaiters()
        {
            foreach (Coroutine co in Engine.s_Coroutines.ToArray())
            {
                if (co.m_Done || !ReferenceEquals(co.m_Waiting, this)) continue;
                MonoBehaviour owner = co.m_Owner;
                if (owner == null || owner.m_Destroyed || !owner.m_GameObject.activeInHierarchy) continue;
                co.Step();
            }
        }

        // Sets up waiting for a yielded value; false when it needs no wait (go on at once).
        private bool Wait(object current)
        {
            m_Waiting = current;
            m_YieldFrame = Time.frameCount;
            m_Realtime = false;
            WaitForSeconds seconds = current as WaitForSeconds;
            if (seconds != null)
            {
                m_ResumeTime = Time.time + seconds.m_Seconds;
                return true;
            }
            WaitForSecondsRealtime real = current as WaitForSecondsRealtime;
            if (real != null)
            {
                m_Realtime = true;
                m_ResumeTime = Time.realtimeSinceStartup + real.waitTime;
                return true;
            }
            Coroutine other = current as Coroutine;
            if (other != null) return !other.m_Done;
            CustomYieldInstruction custom = current as CustomYieldInstruction;
            if (custom != null) return custom.keepWaiting;
            return true;
        }

        private static PropertyInfo IsDoneProperty(Type type)
        {
            lock (s_IsDone)
            {
                PropertyInfo p;
                if (!s_IsDone.TryGetValue(type, out p))
                {
                    p = type.GetProperty("isDone", BindingFlags.Instance | BindingFlags.Public);
                    if (p != null && p.PropertyType != typeof(bool)) p = null;
                    s_IsDone[type] = p;
                }
                return p;
            }
        }
    }
}
