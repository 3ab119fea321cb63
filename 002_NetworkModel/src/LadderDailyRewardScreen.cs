/*
 * Screen that exposes two UI labels, one for the place and one for the reward.
 */
using UnityEngine;

public class LadderDailyRewardScreen : IScreen
{
    public UILabel place;
    public UILabel reward;
}
