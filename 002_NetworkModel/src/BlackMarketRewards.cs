using System.Collections.Generic;
using UnityEngine;

/// <summary>The drop table of a crate kind: rewards handed out in turn, wrapping round (the profile keeps the position).</summary>
public class BlackMarketRewards : MonoBehaviour
{
    public List<Reward> rewards = new List<Reward>();

    public int Count
    {
        get { return rewards.Count; }
    }

    public Reward Get(int index)
    {
        return rewards[index];
    }
}
