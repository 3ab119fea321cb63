// Stand-in for the NGUI toolkit: UIToggle — an on/off state flipped by clicks; toggles sharing a non-zero group
// keep exactly one on. onChange runs on every change with UIToggle.current set.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	static readonly BetterList<UIToggle> list = new BetterList<UIToggle>();

	/// <summary>The toggle whose onChange list is running.</summary>
	public static UIToggle current;

	/// <summary>Toggles of the same non-zero group are exclusive.</summary>
	public int group;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] bool mIsActive;

	/// <summary>A grouped toggle can't be switched off directly: switching another one on turns it off.</summary>
	public bool value
	{
		get { return mIsActive; }
		set { if (value || group == 0) Set(value); }
	}

	void OnEnable() { list.Add(this); }
	void OnDisable() { list.Remove(this); }

	void OnClick()
	{
		if (!enabled) return;
		Collider c = GetComponent<Collider>();
		if (c == null || c.enabled) value = !value;
	}

	void Set(bool state)
	{
		if (mIsActive == state) return;
		if (state && group != 0)
		{
			for (int i = 0; i < list.size; ++i)
			{
				UIToggle t = list[i];
				if (t != this && t.group == group && t.mIsActive) t.Set(false);
			}
		}
		mIsActive = state;
		UIToggle prev = current;
		current = this;
		try { EventDelegate.Execute(onChange); }
		finally { current = prev; }
	}
}
