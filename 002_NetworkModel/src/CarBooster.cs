/*
 * Shows or hides each configured booster icon based on whether its booster type is in the
 * installed container.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarBooster : MonoBehaviour
{
    //Icons place:
    //top(boost) | right(revers) | bot(start ins)
    [SerializeField] List<UndergroundScreen.BoosterIcon> boosters = new List<UndergroundScreen.BoosterIcon>();
      
    public void SetBoosters(BoosterData.BoostersContainer boostersInstalled, bool fakeFirstOpponentIcon = false)
    {
        
        for (var i = 0; i < boosters.Count; i++)
        {
            var b = boosters[i];
            // When fakeFirstOpponentIcon is set, the icon at index 0 shows even if its booster is
            // not installed.
            b.icon.gameObject.SetActive(boostersInstalled.Contains(b.type) || (i==0 && fakeFirstOpponentIcon )); 
        }

    }
}
