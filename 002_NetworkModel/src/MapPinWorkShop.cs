/*
 * Workshop pin that is never completed. It initialises its CustomTimer on enable, and each frame
 * it hides the timer while the profile has no workshop data and shows it once the timer's IsNull
 * is false.
 */
using UnityEngine;

public class MapPinWorkShop : MapPin
{
	public override bool isCompleted { get { return false; } }

	[SerializeField]
	CustomTimer customTimer;

    protected override void OnEnable()
    {
		base.OnEnable();

		if (customTimer)
			customTimer.Init();
    }

	void Update () 
	{
		if (!customTimer)
			return;

		if (Settings.Instance.profile.ProgressEvents.Workshop == null)
		{
			customTimer.gameObject.SetActive(false);
			return;
		}

		if (customTimer.IsNull == false)
			customTimer.gameObject.SetActive(true);
	}
}
