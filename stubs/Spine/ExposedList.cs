// Stand-in for the Spine runtime's ExposedList<T>: a growable list whose backing array (Items) is
// public, read directly by callers up to Count.
using System;

namespace Spine
{
    public class ExposedList<T>
    {
        public T[] Items = new T[4];
        public int Count;

        public void Add(T item)
        {
            if (Count == Items.Length)
                Array.Resize(ref Items, Math.Max(4, Items.Length * 2));
            Items[Count++] = item;
        }
    }
}
