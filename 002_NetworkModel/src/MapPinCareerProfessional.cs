/*
 * Career pin with rewards that counts as completed only when the base chapter is complete and its
 * reward is marked collected in the profile, keyed by the sequence name. OnCollected sets that
 * flag, and OnEnable hides HideOnComplete once completed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MapPinCareerProfessional : MapPin, IHaveRewards
{
	[SerializeField]
	GameObject HideOnComplete;

	public CareerProfReward rewardData { get { return levels.GetComponent<CareerProfReward>();}}

	public List<Reward> rewards { get { return RewardExtestions.Copy(rewardData.rewards); } }
		
	public override bool isCompleted 
	{
		get
		{
			return base.isCompleted && collected;
		}
	}

	private bool collected 
	{
		get
		{
			Dictionary<string, bool> dict = Settings.Instance.profile.ProgressEvents.CareerProCollectedRewards;
			// A name missing from the dictionary reads as not collected; the setter adds the entry
			// on its first write.
			if (dict.ContainsKey(levels.name))
				return dict[levels.name];
			return false;
		}
		set
		{
			Dictionary<string, bool> dict = Settings.Instance.profile.ProgressEvents.CareerProCollectedRewards;
			if (dict.ContainsKey(levels.name))
				dict[levels.name] = value;
			else
				dict.Add(levels.name, value);
		}
	}

	public void OnCollected()
	{
		collected = true;
	}

    protected override void OnEnable()
    {
        base.OnEnable();

        if (HideOnComplete)
            HideOnComplete.SetActive(!isCompleted);
    }
}
