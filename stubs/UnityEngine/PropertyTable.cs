// Stand-in helper (no Unity counterpart): a small key/value table kept in two lists, so that
// Instantiate's copy of an engine object gets its own table instead of sharing a Dictionary.
using System.Collections.Generic;

namespace UnityEngine
{
    internal sealed class PropertyTable<TKey, TValue>
    {
        private List<TKey> m_Keys = new List<TKey>();
        private List<TValue> m_Values = new List<TValue>();

        public PropertyTable()
        {
        }

        public PropertyTable(PropertyTable<TKey, TValue> source)
        {
            m_Keys = new List<TKey>(source.m_Keys);
            m_Values = new List<TValue>(source.m_Values);
        }

        public int Count => m_Keys.Count;
        public IEnumerable<TKey> Keys => m_Keys;

        public bool TryGetValue(TKey key, out TValue value)
        {
            int i = m_Keys.IndexOf(key);
            if (i < 0)
            {
                value = default(TValue);
                return false;
            }
            value = m_Values[i];
            return true;
        }

        public bool ContainsKey(TKey key) => m_Keys.IndexOf(key) >= 0;

        public TValue this[TKey key]
        {
            set
            {
                int i = m_Keys.IndexOf(key);
                if (i < 0)
                {
                    m_Keys.Add(key);
                    m_Values.Add(value);
                }
                else
                {
                    m_Values[i] = value;
                }
            }
        }

        public bool Remove(TKey key)
        {
            int i = m_Keys.IndexOf(key);
            if (i < 0) return false;
            m_Keys.RemoveAt(i);
            m_Values.RemoveAt(i);
            return true;
        }

        public void Clear()
        {
            m_Keys.Clear();
            m_Values.Clear();
        }
    }
}
