/*
 * Shows a button for the current IOffer only while this object sits under a screen whose name is
 * in allowedScreens. CheckOffer runs again on each screen stack change while enabled. It starts a
 * countdown to the offer's end date and opens the offer popup automatically if it has not been
 * shown yet. When the countdown completes, the offer is dropped and the button is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class OfferButton : MonoBehaviour
{
	public UIButton button;

	public TimerContainer timer;

	private EventDelegate dlg;

	public List<string> allowedScreens = new List<string>();

	public IOffer offer { get; private set; }

	public void Setup(IOffer offer)
	{
		this.offer = offer;
	}

	private void Awake()
	{
		button.gameObject.SetActive(false);
		button.onClick.Add(new EventDelegate(delegate
		{
			offer.OpenOfferPopup();
		}));
		dlg = new EventDelegate(CheckOffer);
	}

	private void OnEnable()
	{
		ScreenController.instance.onScreenStackChanged.Add(dlg);
		if (OfferManager.instance)
		{
			OfferManager.instance.UpdateButton();
		}
	}

	private void OnDisable()
	{
		ScreenController.instance.onScreenStackChanged.Remove(dlg);
	}

	public void CheckOffer()
	{
		IScreen componentInParent = GetComponentInParent<IScreen>();
		if (componentInParent == null || !allowedScreens.Contains(componentInParent.name))
		{
			button.gameObject.SetActive(false);
			return;
		}
		button.gameObject.SetActive(offer != null);
		if (offer == null)
		{
			return;
		}
		offer.OnActivated();
		// EndDate is read as ticks, and the remaining whole seconds are measured against
		// UnbiasedTime converted to UTC.
		DateTime endDate = new DateTime(offer.GetOfferData().EndDate);
		timer.StartTimer(delegate
		{
			DateTime dateTime = UnbiasedTime.Instance.Now().ToUniversalTime();
			return (int)endDate.Subtract(dateTime).TotalSeconds;
		}, OnTimerComplete, false);
		if (allowedScreens.Contains(componentInParent.name) && !offer.wasShowed)
		{
			offer.OpenOfferPopup();
		}
	}

	private void OnTimerComplete()
	{
		button.SetActiveSafe(false);
		offer = null;
	}
}
