// Stand-in for the NGUI toolkit: BetterList<T>, a growable list exposing its backing buffer and size.
using System.Collections.Generic;

public class BetterList<T>
{
	public T[] buffer;
	public int size;

	public BetterList() { }
	public BetterList(int capacity) { buffer = new T[capacity > 0 ? capacity : 0]; }

	public T this[int i]
	{
		get { return buffer[i]; }
		set { buffer[i] = value; }
	}

	public IEnumerator<T> GetEnumerator()
	{
		for (int i = 0; i < size; ++i) yield return buffer[i];
	}

	void Grow(int need)
	{
		if (buffer != null && buffer.Length >= need) return;
		int cap = buffer == null || buffer.Length == 0 ? 32 : buffer.Length * 2;
		while (cap < need) cap *= 2;
		T[] nb = new T[cap];
		if (buffer != null && size > 0) System.Array.Copy(buffer, nb, size);
		buffer = nb;
	}

	public void Add(T item)
	{
		Grow(size + 1);
		buffer[size++] = item;
	}

	/// <summary>Makes room for count more items and counts them in without initialising them.</summary>
	public void ReserveFast(int count)
	{
		Grow(size + count);
		size += count;
	}

	/// <summary>
	/// IndexOf, and RemoveAt below, are private in this stub, unlike NGUI's BetterList, where both
	/// are public.
	/// </summary>
	int IndexOf(T item)
	{
		if (buffer == null) return -1;
		EqualityComparer<T> cmp = EqualityComparer<T>.Default;
		for (int i = 0; i < size; ++i) if (cmp.Equals(buffer[i], item)) return i;
		return -1;
	}

	public bool Remove(T item)
	{
		int i = IndexOf(item);
		if (i < 0) return false;
		RemoveAt(i);
		return true;
	}

	void RemoveAt(int index)
	{
		if (index < 0 || index >= size) return;
		--size;
		if (index < size) System.Array.Copy(buffer, index + 1, buffer, index, size - index);
		buffer[size] = default(T);
	}

}
