// Stand-in for the NGUI toolkit: EventDelegate, a callback (a delegate, or a target + method name) kept in event lists.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

[System.Serializable]
public class EventDelegate
{
	public delegate void Callback();

	// A delegate on a MonoBehaviour is also kept as target + method name, so a copied object calls its own copy.
	[SerializeField] MonoBehaviour mTarget;
	[SerializeField] string mMethodName;
	[System.NonSerialized] Callback mCallback;

	public EventDelegate(Callback call)
	{
		mCallback = call;
		mTarget = call != null ? call.Target as MonoBehaviour : null;
		mMethodName = call != null ? call.Method.Name : null;
	}

	public EventDelegate(MonoBehaviour target, string methodName)
	{
		mTarget = target;
		mMethodName = methodName;
	}

	/// <summary>Runs the callback; a named method is looked up on the target (any visibility, no arguments).</summary>
	public bool Execute()
	{
		if (mCallback != null)
		{
			// A delegate bound to a destroyed object is skipped, like a dead target.
			if (mCallback.Target is Object o && o == null) return false;
			mCallback();
			return true;
		}
		if (mTarget == null || string.IsNullOrEmpty(mMethodName)) return false;
		MethodInfo mi = null;
		for (System.Type t = mTarget.GetType(); t != null && mi == null; t = t.BaseType)
			mi = t.GetMethod(mMethodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, System.Type.EmptyTypes, null);
		if (mi == null) { Debug.LogError("Could not find method '" + mMethodName + "' on " + mTarget.GetType()); return false; }
		mi.Invoke(mTarget, null);
		return true;
	}

	bool Same(Callback cb)
	{
		if (mCallback != null) return mCallback.Equals(cb);
		return cb != null && (object)mTarget == cb.Target && mMethodName == cb.Method.Name;
	}

	public override bool Equals(object obj)
	{
		if (obj is Callback cb) return Same(cb);
		if (obj is EventDelegate d)
		{
			if (d.mCallback != null) return Same(d.mCallback);
			return mCallback == null && (object)mTarget == d.mTarget && mMethodName == d.mMethodName;
		}
		return false;
	}

	public override int GetHashCode() { return mMethodName != null ? mMethodName.GetHashCode() : 0; }

	/// <summary>Runs the delegates the list holds as the event fires, in order; callbacks may change the list while it
	/// runs: a delegate they remove no longer runs, one they add waits for the next event.</summary>
	public static void Execute(List<EventDelegate> list)
	{
		if (list == null) return;
		foreach (EventDelegate del in list.ToArray())
			if (del != null && list.Exists(d => (object)d == del)) del.Execute();
	}

	/// <summary>Adds the callback unless an equal one is in the list.</summary>
	public static void Add(List<EventDelegate> list, Callback callback)
	{
		if (list != null && callback != null && !list.Exists(d => d != null && d.Same(callback))) list.Add(new EventDelegate(callback));
	}

	public static void Add(List<EventDelegate> list, EventDelegate ev)
	{
		if (list != null && ev != null && !list.Exists(d => d != null && d.Equals(ev))) list.Add(ev);
	}

	public static bool Remove(List<EventDelegate> list, Callback callback)
	{
		int i = list != null ? list.FindIndex(d => d != null && d.Same(callback)) : -1;
		if (i >= 0) list.RemoveAt(i);
		return i >= 0;
	}

	public static bool Remove(List<EventDelegate> list, EventDelegate ev)
	{
		int i = list != null && ev != null ? list.FindIndex(d => d != null && d.Equals(ev)) : -1;
		if (i >= 0) list.RemoveAt(i);
		return i >= 0;
	}
}
