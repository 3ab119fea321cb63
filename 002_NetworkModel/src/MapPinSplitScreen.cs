/*
 * Split-screen pin whose OnClick shows a message box on the TV version when fewer than two
 * joystick names are reported, and otherwise pushes the local multiplayer screen.
 */
using UnityEngine;

public class MapPinSplitScreen : MapPin
{
	static string errorMessageNoController = "Please connect second controller.";

	public override bool isAvailable { get	{ return base.isAvailable; } }

	void OnClick()
	{
		if (Settings.TvVersion && Input.GetJoystickNames().Length < 2)
			MsgBox.ShowMsgBox(errorMessageNoController);
		else
			ScreenController.instance.PushScreen<LocalMultiplayerMainScreen>(true, true);
	}
}
