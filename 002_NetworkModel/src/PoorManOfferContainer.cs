/*
 * Starts PoorManOffer children when a scene whose name begins with "Garage" is active, both at
 * Start and on each later level load. Offers are tried in hierarchy order, and the first one that
 * has no profile record and passes its Check is started, so at most one starts per pass.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class PoorManOfferContainer : MonoBehaviour
{
	/// <summary>
	/// Defaults to an empty action so offers can invoke it without a null check.
	/// </summary>
	public Action<PoorManOffer> OnUpdateOffer = a => { };

	/// <summary>
	/// Builds a new list from the child components on each access.
	/// </summary>
	List<PoorManOffer> offers
	{
		get
		{
			return new List<PoorManOffer>(this.GetComponentsInChildren<PoorManOffer>());
		}
	}

	void Start()
	{
		this.OnLevelWasLoaded(SceneManager.GetActiveScene().buildIndex);
	}

	void OnLevelWasLoaded(int sceneIdx)
	{
		if (SceneManager.GetActiveScene().name.StartsWith("Garage"))
		{
			this.Check();
		}
	}

	public void Check()
	{
		var now = UnbiasedTime.Instance.Now().ToUniversalTime();
		
		var d = Settings.Instance.profile.OfferData;
		foreach (var offer in this.offers)
		{
			if (!d.ContainsKey(offer.id))
			{
				if (offer.Check())
				{
					offer.StartOffer();
					break; // один за раз всегда
				}
			}
		}
	}
}
