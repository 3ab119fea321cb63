/*
 * Starts lure offers in the Garage. It runs on Start and after each scene load whose active scene
 * name starts with "Garage". A lure is started only if the profile's OfferData has no entry for
 * its id and its Check passes. The lure list is collected from child components on each use.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class OfferUpgradeCar : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty handler so it can be invoked without a null check.
    /// </summary>
    public Action<OfferUpgradeCarLure> OnUpdateOfferLure = (a) => { };
	
    List<OfferUpgradeCarLure> lures 
	{
		get
		{
            return new List<OfferUpgradeCarLure>(gameObject.GetComponentsInChildren<OfferUpgradeCarLure>());
        }
	}
	// Use this for initialization
	void Start ()
    {
        // Unity does not send a load message for the scene that is already open, so Start runs the
        // check once by hand.
        OnLevelWasLoaded(SceneManager.GetActiveScene().buildIndex);
    }
    
	void OnLevelWasLoaded(int sceneIdx)
	{
		if (SceneManager.GetActiveScene().name.StartsWith("Garage"))
			CheckLures();
	}
	
    public void CheckLures ()
	{
        var time = UnbiasedTime.Instance.Now().ToUniversalTime();
		var md = Settings.Instance.profile.OfferData;
		foreach(var l in lures)
		{
			if (!md.ContainsKey(l.id))
			{
				if (l.Check())
				{
					l.StartOffer ();
				}
			}
		}
	}
}
