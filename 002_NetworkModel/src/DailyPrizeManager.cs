/*
 * Runs a daily reward streak kept in the saved profile. Availability depends on the days since the
 * last collection: under one day it waits, one to two days allows collecting, and two or more
 * restarts the streak at the first prize. Collecting applies the prize at the stored index and
 * advances it. Every index change restamps the time and saves the profile.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using NetworkModel;



public class DailyPrizeManager : SingletonMonoBehaviour<DailyPrizeManager> {

	[SerializeField] private List<Prize> _prizes;
	
	public int CurrentDay{
		get { return Settings.Instance.profile.DailyPrize.Index + 1; }
	}
	

	public bool isAvailablePrize(){
		bool result = false;
		NetworkModel.DailyPrize prize = Settings.Instance.profile.DailyPrize;
		DateTime LastTime = new DateTime(prize.LastPrizeCollectedTime);
		DateTime CurrentTime = UnbiasedTime.Instance.Now();
		double dayDiff = CurrentTime.Subtract(LastTime).TotalDays;
		if (dayDiff < 1){
			Debug.Log("Daily prize not ready yet");
		}
		else if (dayDiff >= 1 && dayDiff < 2){
			result = true;
		}else if (dayDiff >= 2){
			// Resetting stamps the time as now, so this call returns false and the first prize
			// opens a day later.
			ResetPrize();
		}
		return result;
	}
	
	public void CollectPrize()
	{
		Debug.Log("Collect");
		int Index = Settings.Instance.profile.DailyPrize.Index;
		_prizes[Index].Apply();
		Index++;
		// With 7 prizes, index 6 becomes 7 % 7 = 0, so the cycle starts over.
		Index %= _prizes.Count;
		SetPrizeIndex(Index);
	}

	void ResetPrize(){
		Debug.Log("ResetPrize");
		SetPrizeIndex(0);
		
	}

	void SetPrizeIndex(int index)
	{
		Settings.Instance.profile.DailyPrize = new NetworkModel.DailyPrize();
		Settings.Instance.profile.DailyPrize.Index = index;
		Settings.Instance.profile.DailyPrize.LastPrizeCollectedTime = UnbiasedTime.Instance.Now().Ticks;
		Settings.Instance.SaveProfile();
	}

}
