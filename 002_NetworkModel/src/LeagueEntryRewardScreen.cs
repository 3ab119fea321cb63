/*
 * Shown when the player enters a league. When pushed, it writes the entry text for the current
 * league. It then places icons for the positive entry rewards (gold, money, iron crates, platinum
 * crates) onto layout positions chosen by how many rewards there are, up to three.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class LeagueEntryRewardScreen : IScreen
{
    [SerializeField] UILabel descLabel;

    public UILabel moneyLabel;
    public UILabel goldLabel;
    public UILabel ironCrateLabel;
    public UILabel platinumCrateLabel;

    public GameObject ironCrate;
    public GameObject platinumCrate;
    public GameObject money;
    public GameObject gold;

    /// <summary>
    /// Needs at least three transforms: index 1 is the middle slot, and 0 and 2 are the outer ones.
    /// </summary>
    public List<Transform> positions = new List<Transform>();

    public override void OnPush()
    {
        base.OnPush();

        League league = LeaguesManager.instance.current;

        descLabel.text = string.Format("Вы вошли в {0}!", league.accusative);

        // Hiding first keeps icons from a previous push from staying visible.
        HideAll();

        // The enumeration order of this dictionary decides which icon lands on which position.
        var prizes = new Dictionary<string, int>()
        {
            { "Gold"           , league.rewardForEnter.Gold          },  
            { "Money"          , league.rewardForEnter.Money         },  
            { "IronCrates"     , league.rewardForEnter.IronCrates    },  
            { "PlatinumCrates" , league.rewardForEnter.PlatinumCrates}, 
        };

        var i = 0;
        var pos  = GetPositions(prizes);
        foreach (var type in prizes)
        {
            // Non-positive amounts are skipped. With four positive prizes, only the first three
            // get positions. With none, pos is null, but every entry hits continue before
            // pos.Count is read.
            if (type.Value <= 0) continue;
            if (i >= pos.Count) break;
            DrawIcon(pos[i], type.Key, type.Value);
            i++;
        }
    }

    /// <summary>
    /// One icon goes to the middle position and two go to the outer positions. More than three
    /// positive prizes use the three positions. With zero positive prizes this returns null.
    /// </summary>
    List<Transform> GetPositions(Dictionary<string, int> prizes)
    {
        // Counts the positive amounts, capped at 3, to pick the layout.
        switch(Mathf.Min(prizes.Count(x => x.Value > 0), 3))
        {
            case 1: //OneIcon
                return new List<Transform>{ positions[1] };
            case 2: //TwoIcon
                return new List<Transform>{ positions[0], positions[2] };
            case 3: //ThreeIcon
                return positions;
        }
        return null;
    }

    /// <summary>
    /// Moves the matching icon under the position while keeping its local transform values, so it
    /// sits relative to that slot. Crate amounts get an x prefix.
    /// </summary>
    void DrawIcon(Transform pos, string type, int amount)
    {
        switch (type)
        {
            case "Gold":
                gold.SetActiveSafe(true);
                gold.transform.SetParent(pos, false);
                goldLabel.text = amount.ToString();

                break;
            case "Money":
                money.SetActiveSafe(true);
                money.transform.SetParent(pos, false);
                moneyLabel.text = amount.ToString();
                break;
            case "IronCrates":
                ironCrate.SetActiveSafe(true);
                ironCrate.transform.SetParent(pos, false);
                ironCrateLabel.text = "x" + amount;
                break;
            case "PlatinumCrates":
                platinumCrate.SetActiveSafe(true);
                platinumCrate.transform.SetParent(pos, false);
                platinumCrateLabel.text = "x" + amount;
                break;
        }
    }

    void HideAll()
    {
        gold.SetActiveSafe(false);
        money.SetActiveSafe(false);
        ironCrate.SetActiveSafe(false);
        platinumCrate.SetActiveSafe(false);
    }

}
