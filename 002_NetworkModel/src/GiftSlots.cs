/*
 * Assigns rewards to its slots by index, so the list needs at least as many items as there are
 * slots.
 */
using System.Collections.Generic;
using UnityEngine;


public class GiftSlots : MonoBehaviour 
{
    public GiftSlot[] slots;

    public void Redraw(IList<Reward> rewardList)
    {
        for (var i = 0; i < slots.Length; ++i)
        {
            slots[i].reward = rewardList[i];
        }
    }
}
