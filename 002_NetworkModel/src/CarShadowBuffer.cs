/// <summary>
/// Growable array wrapper in which Size counts used elements while Data exposes the whole backing
/// array for direct reading. Add and AddRange grow the array by the fixed increment when it is
/// full; AddUnsafe skips that check, so the caller must ensure there is room. Discard only resets
/// the count, while Clear also zeroes the used part, or the whole array when full is set.
/// </summary>
public class CarShadowBuffer<T>
{
    private int _size;
    private int _expandIncrement;
    private T[] _data;

    /// <summary>
    /// The wrapped array is used as-is, and grows by the expand increment when it is full.
    /// </summary>
    public CarShadowBuffer(T[] buffer, int expandIncrement = 99)
    {
        _data = buffer;
        _expandIncrement = expandIncrement;
    }

    public CarShadowBuffer(int expandIncrement = 99, int size = 0)
    {
        _data = new T[size];
        _expandIncrement = expandIncrement;
    }

    public T[] Data
    {
        get
        {
            return _data;
        }
    }

    public int Size
    {
        get
        {
            return _size;
        }
        set
        {
            _size = value;
        }
    }

    public int Capacity
    {
        get
        {
            if (_data == null)
            {
                return 0;
            }
            return _data.Length;
        }
    }

    public void Discard()
    {
        _size = 0;
    }

    public void Clear(bool full = false)
    {
        if (_data != null)
        {
            if (full)
            {
                System.Array.Clear(_data, 0, _data.Length);
            }
            else
            {
                System.Array.Clear(_data, 0, Size);
            }
        }
        _size = 0;
    }

    public void SetAllZero()
    {
        System.Array.Clear(_data, 0, _data.Length);
    }

    public void Add(T item)
    {
        if (_size >= _data.Length)
        {
            this.Expand();
        }
        _data[_size] = item;
        _size++;
    }

    public void Add(ref T item)
    {
        if (_size >= _data.Length)
        {
            this.Expand();
        }
        _data[_size] = item;
        _size++;
    }

    public void AddUnsafe(ref T item)
    {
        _data[_size] = item;
        _size++;
    }

    public void AddRange(T[] items)
    {
        for (int i = 0; i < items.Length; ++i)
        {
            Add(ref items[i]);
        }
    }

    /// <summary>
    /// New length is the old length plus the increment, and only the first Size elements are
    /// copied; an empty buffer with increment 99 grows to 99.
    /// </summary>
    public void Expand()
    {
        T[] buffer = _data;
        _data = new T[buffer.Length + _expandIncrement];
        System.Array.Copy(buffer, _data, _size);
    }
}
