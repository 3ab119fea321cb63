/*
 * Daily quest that counts upgrade cards installed with a non-zero grade, listening to the install
 * event only while enabled. It is available once the upgrade feature is active.
 */
using System.Collections.Generic;
using UnityEngine;

public class DailyQuestInstallPart : DailyQuest
{
    public override bool isAvailable
    {
        get { return Career.upgradeActive; }
    }

    private void OnEnable()
    {
        EventsServer.onInstallParts += OnInstallParts;
    }

    private void OnDisable()
    {
        EventsServer.onInstallParts -= OnInstallParts;
    }

    private void OnInstallParts(List<NetworkModel.UpgradeCard> toInstall)
    {
        // For example, installing three cards where one has grade 0 adds 2.
        int val = toInstall.FindAll(a => a.Grade != 0).Count;
        AddNumberEvents(val);
    }

    public override void ShowQuestOnMap()
    {
        if (isAvailable)
        {
            ScreenController.instance.PushScreen<UpgradeScreen>(true, true);
        }
    }
}
