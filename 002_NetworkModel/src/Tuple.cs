/*
 * Unity-serializable, mutable tuples of two to four values with public fields, plus a static
 * Create helper that infers the type arguments. The two- and three-value forms compare and hash by
 * contents. The four-value form keeps reference equality.
 */
using UnityEngine;
using System;

[Serializable]
public class Tuple<T1,T2>
{
	[SerializeField]
	public T1 _1;
	
	[SerializeField]
	public T2 _2;
	
	public Tuple() 
	{
		_1 = default(T1);
		_2 = default(T2);
	}

	public Tuple(Tuple<T1, T2> src)
	{
		_1 = src._1;
		_2 = src._2;
	}

	public Tuple(T1 t1, T2 t2)
	{
		_1 = t1;
		_2 = t2;
	}

	public override int GetHashCode ()
	{
		var h2 = _2.GetHashCode();
		// Rotating the second hash by 16 bits before the XOR makes (a,b) and (b,a) usually hash
		// differently; for example, h2 = 0x00010002 becomes 0x00020001.
		return _1.GetHashCode() ^ ((h2 & 0xFFFF) << 16 | (int)((h2 & 0xFFFF0000L) >> 16));
	}
	
	public override bool Equals(object obj) 
	{
		// Requires exactly the same closed type, so a subclass instance never compares equal; each
		// field is compared with its own Equals.
		return (obj.GetType() == typeof(Tuple<T1, T2>)) && _1.Equals(((Tuple<T1,T2>)obj)._1) && _2.Equals(((Tuple<T1,T2>)obj)._2);
	}
	
	public override string ToString() 
	{
		return "<" + _1.ToString () + "," + _2.ToString() + ">";
	}
}

[Serializable]
public class Tuple<T1,T2,T3>
{
	[SerializeField]
	public T1 _1;
	
	[SerializeField]
	public T2 _2;

	[SerializeField]
	public T3 _3;

	public Tuple() { _1 = default(T1); _2 = default(T2); _3 = default(T3); }
	public Tuple(Tuple<T1,T2,T3> src) { _1 = src._1; _2 = src._2; _3 = src._3; }
	public Tuple(T1 t1, T2 t2, T3 t3) { _1 = t1; _2 = t2; _3 = t3; }

	public override int GetHashCode ()
	{
		var h2 = _2.GetHashCode();
		var h3 = _3.GetHashCode();
		// The second hash is rotated by 16 bits and the third by 12: its low 20 bits move up 12
		// places and its high 12 bits move down 20.
		return _1.GetHashCode() ^ ((h2 & 0x0FFFF) << 16 | (int)((h2 & 0xFFFF0000L) >> 16)) ^ ((h3 & 0x000FFFFF) << 12 | (int)((h3 & 0xFFF00000) >> 20));
	}

	public override bool Equals(object obj) 
	{
		return (obj.GetType() == typeof(Tuple<T1,T2,T3>))
				&& _1.Equals(((Tuple<T1,T2,T3>)obj)._1)
				&& _2.Equals(((Tuple<T1,T2,T3>)obj)._2)
				&& _3.Equals(((Tuple<T1,T2,T3>)obj)._3);
	}

	public override string ToString() {
		return "<" + _1.ToString () + "," + _2.ToString() + "," + _3.ToString() + ">";
	}
}

[Serializable]
public class Tuple<T1,T2,T3,T4>
{
	[SerializeField]
	public T1 _1;
	
	[SerializeField]
	public T2 _2;
	
	[SerializeField]
	public T3 _3;
	
	[SerializeField]
	public T4 _4;
	
	/// <summary>
	/// With no Equals or GetHashCode override, instances compare by reference.
	/// </summary>
	public Tuple() { _1 = default(T1); _2 = default(T2); _3 = default(T3); _4 = default(T4); }
	public Tuple(Tuple<T1,T2,T3,T4> src) { _1 = src._1; _2 = src._2; _3 = src._3; _4 = src._4; }
	public Tuple(T1 t1, T2 t2, T3 t3, T4 t4) { _1 = t1; _2 = t2; _3 = t3; _4 = t4; }
}

public static class Tuple
{
	public static Tuple<T1, T2> Create<T1, T2>(T1 t1, T2 t2) { return new Tuple<T1, T2>(t1, t2); }
	public static Tuple<T1, T2, T3> Create<T1, T2, T3>(T1 t1, T2 t2, T3 t3) { return new Tuple<T1, T2, T3>(t1, t2, t3); }
	public static Tuple<T1, T2, T3, T4> Create<T1, T2, T3, T4>(T1 t1, T2 t2, T3 t3, T4 t4) { return new Tuple<T1, T2, T3, T4>(t1, t2, t3, t4); }
}
