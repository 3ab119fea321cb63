/*
 * Holds level, money and upgrade pack settings; its Activate ends immediately.
 */
using UnityEngine;

public class TutorialPresentAfterFirstSlalom : TutorialBase
{
    public LevelData completedLevel;
    public MoneyPack moneyPresent;
    public UpgradePack startUpgradePack;

    protected override System.Collections.IEnumerator Activate()
    {
        yield break;
    }
}
