/*
 * Shows the bottom tip panel that matches the current screen. Each time the component is enabled,
 * Repaint reads the screen name from the shared ScreenController and the tournament state, turns
 * the matching tip roots on and the others off, and one frame later moves the panel back to its
 * local origin.
 */
using UnityEngine;
using System.Collections;

public class BottomInfoDesk : MonoBehaviour
{
	[SerializeField]
	GameObject garageTipRoot;

	[SerializeField]
	GameObject carViewTipRoot;

	[SerializeField]
	GameObject carListTipRoot;

	[SerializeField]
	GameObject mapScreenTipRoot;

	[SerializeField]
	GameObject undergroundTipRoot;


	private ScreenController screenController
	{
		get { return ScreenController.instance; }
	}

	void OnEnable()
	{
		Repaint();
	}

	void Repaint()
	{
		bool isCarViewScreen = screenController.currentScreen == "CarViewScreen";

		// The garage tip shows only when none of the car view, car list or map screens is current
		// and no tournament is running. Any root left unassigned is skipped.
		if (garageTipRoot != null)
		{
			garageTipRoot.SetActive(!isCarViewScreen
				&& screenController.currentScreen != "CarList"
				&& screenController.currentScreen != "MapScreen_3dmap"
				&& Tournament.current == null);
		}

		if (carViewTipRoot != null)
		{
			carViewTipRoot.SetActive(isCarViewScreen);
		}

		if (carListTipRoot != null)
		{
			carListTipRoot.SetActive(screenController.currentScreen == "CarList");
		}

		if (mapScreenTipRoot != null)
		{
			mapScreenTipRoot.SetActive(screenController.currentScreen == "MapScreen_3dmap");
		}

		if (undergroundTipRoot != null)
		{
			undergroundTipRoot.SetActive(Tournament.current != null);
		}

		StartCoroutine(WaitAndResetPosition());
	}

	IEnumerator WaitAndResetPosition()
	{
		// The reset runs one frame after Repaint instead of in the same frame.
		yield return null;
		transform.localPosition = Vector3.zero;
	}
}
