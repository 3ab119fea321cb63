// Stand-in for the NGUI toolkit: UIButton — click handlers run on OnClick while the button is enabled.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>The button whose onClick list is running.</summary>
	public static UIButton current;

	public List<EventDelegate> onClick = new List<EventDelegate>();

	/// <summary>The object that gets the selection when Tab is pressed on this button.</summary>
	public GameObject selectOnTab;

	/// <summary>Enabled, and its collider (if any) accepts input. Setting it switches the collider, or the component when there is none.</summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled) return false;
			Collider c = GetComponent<Collider>();
			return c == null || c.enabled;
		}
		set
		{
			Collider c = GetComponent<Collider>();
			if (c != null) c.enabled = value;
			else enabled = value;
		}
	}

	protected virtual void OnClick()
	{
		if (current != null || !isEnabled) return;
		current = this;
		try { EventDelegate.Execute(onClick); }
		finally { current = null; }
	}

	protected virtual void OnKey(KeyCode key)
	{
		if (key == KeyCode.Tab && selectOnTab != null && isEnabled) UICamera.selectedObject = selectOnTab;
	}
}
