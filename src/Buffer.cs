/// <summary>
/// A growable array that is reused from frame to frame without allocating: a list (Add, index,
/// ToArray) that can also be used as a stack (Pop takes the last item). Clear keeps the storage.
/// </summary>
public class Buffer<T>
{
    private T[] mItems;
    private int mCount;

    public Buffer(int capacity = 16)
    {
        mItems = new T[capacity > 0 ? capacity : 16];
    }

    public int Count
    {
        get { return mCount; }
    }

    public T this[int index]
    {
        get
        {
            if (index < 0 || index >= mCount)
                throw new System.IndexOutOfRangeException();
            return mItems[index];
        }
        set
        {
            if (index < 0 || index >= mCount)
                throw new System.IndexOutOfRangeException();
            mItems[index] = value;
        }
    }

    public void Add(T item)
    {
        if (mCount == mItems.Length)
            System.Array.Resize(ref mItems, mItems.Length * 2);

        mItems[mCount++] = item;
    }

    /// <summary>
    /// Removes and returns the last item.
    /// </summary>
    public T Pop()
    {
        if (mCount == 0)
            throw new System.InvalidOperationException("Buffer is empty");

        mCount--;
        T item = mItems[mCount];
        mItems[mCount] = default(T);
        return item;
    }

    public void Clear()
    {
        System.Array.Clear(mItems, 0, mCount);
        mCount = 0;
    }

    public T[] ToArray()
    {
        T[] array = new T[mCount];
        System.Array.Copy(mItems, array, mCount);
        return array;
    }
}
