/*
 * Shows a shared message box screen and runs an optional delegate after its button closes it.
 * ShowMsgBox sets a fixed title and the given text, then pushes the screen; it logs and returns
 * null when no ScreenController exists. Show takes its own title and clears any earlier delegate.
 */
using System;
using UnityEngine;

public class MsgBox : IScreen
{
	public const string networkNotReachableText = "Internet connection needed";

	public UILabel title, label;

	public UIButton button;

	[NonSerialized]
	public EventDelegate eventDelegate;

	/// <summary>
	/// The button is rewired on every enable and earlier handlers are cleared, so a click runs
	/// OnClick once.
	/// </summary>
	private void OnEnable()
	{
		button.onClick.Clear();
		button.onClick.Add(new EventDelegate(this, "OnClick"));
	}

	private void OnClick()
	{
		// The box is popped before the stored delegate executes.
		ScreenController.instance.PopScreen();
		if (eventDelegate != null)
		{
			eventDelegate.Execute();
		}
	}

	static public void ShowMsgBox(string text, EventDelegate.Callback callback)
	{
		ShowMsgBox(text, new EventDelegate(callback));
	}

	static public IScreen ShowMsgBox(string text, EventDelegate del = null)
	{
		if (ScreenController.instance == null)
		{
			Debug.LogError("MsgBox.ShowMsgBox : ScreenController is NULL");
			return null;
		}
		MsgBox msgbx = ScreenController.instance.GetScreen<MsgBox>(true);
        msgbx.title.text = "ОШИБКА";
		msgbx.label.text = text;
		// This replaces any delegate from an earlier call; a null delegate means the click only
		// closes the box.
		msgbx.eventDelegate = del;
		return ScreenController.instance.PushScreen(msgbx.name, false, true);
	}

	static public IScreen ShowMsgBoxNetworkNotReachable(EventDelegate del = null)
	{
		return ShowMsgBox(networkNotReachableText, del);
	}

	static public void Show(string text, string title)
	{
		MsgBox msgbx = ScreenController.instance.GetScreen<MsgBox>(true);
		msgbx.title.text = title;
		msgbx.label.text = text;
		msgbx.eventDelegate = null;
		ScreenController.instance.PushScreen(msgbx.name, false, true);
	}
}
