/*
 * Runs every listed EventDelegate once each time Update_Impl sees the bound key released through
 * Joystick.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIKeyBindingEvent : UIInputEnable
{
	public KeyCode keyCode;
	public List<EventDelegate> listeners = new List<EventDelegate>();
	public bool enableOnTVOS = true;

	protected override void Update_Impl()
	{
		if (Joystick.GetKeyUp(keyCode))
		{
			EventDelegate.Execute(this.listeners);
		}
	}
}
