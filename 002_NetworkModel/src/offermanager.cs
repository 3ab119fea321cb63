/*
 * A persistent singleton that gathers IOffer components from two containers into a dictionary by
 * id. It picks the offer to show and refreshes the OfferButton on the current screen whenever
 * either container reports a change. offers stays null until Start runs, so CancelPurchases and
 * currentOffer need Start to have run first.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

public class OfferManager : MonoBehaviour
{
    public static OfferManager instance = null;

    public OfferUpgradeCar offerUpgradeCarLure;

    public PoorManOfferContainer poorManOfferContainer;
    public OfferUpgradeLikeBestCar offerUpgradeLikeBestCar;
    /// <summary>
    /// Builds a new array on each call, holding only the lure container and the poor-man container.
    /// </summary>
    public MonoBehaviour[] offerContainers { 
        get
        {
            return new MonoBehaviour[]{ offerUpgradeCarLure, poorManOfferContainer}; ;
        }
	}
    
	public Dictionary<string,IOffer> offers = null;
    
	void Awake ()
	{
        // A second copy destroys itself, so only the first manager survives scene loads.
        if (instance)
		{
			Destroy(gameObject);
			return;
		}
		DontDestroyOnLoad(gameObject);
		instance = this;
	}

    /// <summary>
    /// Offers with no offer data are skipped. Only offers waiting for a purchase are cancelled.
    /// </summary>
    public void CancelPurchases()
    {
        foreach(IOffer i in offers.Values)
        {
            NetworkModel.OfferData offerData = i.GetOfferData();
            if (offerData == null )
                continue;
            if (i.WaitPurchase())
                i.CancelPurchase();
        }
    }

    // Use this for initialization
    void Start ()
    {
        offerUpgradeCarLure.OnUpdateOfferLure += (lure) =>
        {
            UpdateButton();
        };

        poorManOfferContainer.OnUpdateOffer += offer =>
        {
            UpdateButton();
        };
        
        // ToDictionary throws if two offers share an id.
        offers = offerContainers
				.SelectMany(x => x.GetComponentsInChildren<IOffer>())
				.ToDictionary(v => v.id);
    }
	
    void OnDestroy ()
	{
		if (instance == this)
		{
			instance = null;
		}
	}
	
    /// <summary>
    /// Skips offers with no data, accepted offers, offers waiting for a purchase, and offers
    /// outside [StartDate, EndDate] in UTC ticks. Among offers that pass Check, the latest
    /// StartDate wins. On a tie, the one enumerated later wins. Returns null if none qualify.
    /// </summary>
    public IOffer currentOffer
	{
		get
		{
			IOffer curOffer = null;
			var time = UnbiasedTime.Instance.Now().ToUniversalTime();
			foreach(var v in offers.Values)
            {                                
                NetworkModel.OfferData offerData = v.GetOfferData();
                if (offerData == null || offerData.Accept || v.WaitPurchase())
                    continue;

				if (time.Ticks > offerData.EndDate || time.Ticks < offerData.StartDate)
					continue;
				
				if (curOffer != null && curOffer.GetOfferData().StartDate > offerData.StartDate)
					continue;
				
				if (v.Check())
					curOffer = v;
			}
			return curOffer;
		}
	}

    /// <summary>
    /// Does nothing if there is no screen controller or current screen. The search includes
    /// inactive children, and Setup may receive null.
    /// </summary>
    public void UpdateButton()
    {
        if (!ScreenController.instance || !ScreenController.instance.current)
            return;
        var button = ScreenController.instance.current.GetComponentInChildren<OfferButton>(true);
        if (button == null)
            return;
        button.Setup(currentOffer);
        button.CheckOffer();
    }
}
