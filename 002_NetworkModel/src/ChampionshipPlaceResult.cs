/*
 * Fills the player's place panel after a race with the place text, the places gained, a hint about
 * how much VP is still needed and the total VP. When the leagues feature is on, all values come
 * from LeaguesManager and the method returns early. Otherwise it reads
 * Championship.Instance.Status, and rankEarned only affects the places-gained badge and whether
 * the hint is hidden.
 */
using UnityEngine;
using com.cyrevex.dragracing.protocol.common;
using com.cyrevex.dragracing.protocol.championship;

public class ChampionshipPlaceResult : MonoBehaviour {

    [SerializeField]
    GameObject PlaceGroup;

    [SerializeField]
    UILabel placeTextLabel;
    /// <summary>
    /// Formatted with rank and rank percent, e.g. rank 12 at 5 percent gives "12(5%)"; an empty
    /// string falls back to the bare rank.
    /// </summary>
    [SerializeField]
    string placeText = "{0}({1}%)";

    [SerializeField]
    UILabel placeUP;
    [SerializeField]
    UILabel placeTillLabel;
    /// <summary>
    /// Not serialized, so it cannot be changed in the Inspector; {0} receives VpToNextPosition.
    /// </summary>
    string placeTillText = "До следующей отметки осталось набрать {0}";

    [Space(10)]
    [SerializeField]
    UILabel allVPLabel;

    [SerializeField]
    GameObject vpIcon;

    void Awake()
    {
        if (placeTextLabel) placeTextLabel.text = "0";
        if (placeTillLabel) placeTillLabel.text = "0";
    }

    public void SetActive(bool active)
    {
        // Passing true activates both this object and the group; passing false hides only the
        // group and leaves this object active.
        if (active) gameObject.SetActive(active);
        PlaceGroup.SetActive(active);
    }

    public void UpdatePlaceGroup(int rankEarned)
    {
        vpIcon.SetActiveSafe(false);

        if (LeaguesManager.featureEnabled)
        {
            LeaguesManager leaguesManager = LeaguesManager.instance;
            placeTextLabel.text = leaguesManager.currentPlace.ToString();

            placeUP.SetActiveSafe(false);
            placeTillLabel.SetActiveSafe(leaguesManager.next != null);
            // The label's visibility is set above even when the label is null, so the null check
            // here only guards the text assignment.
            if (LeaguesManager.instance.next != null && placeTillLabel != null)
            {
                if (LeaguesManager.instance.VpToNextLeague() > 0)
                {
                    vpIcon.SetActiveSafe(true);
                }
                
                placeTillLabel.text = LeaguesManager.instance.next.TransitionString();
            }
            if (allVPLabel != null)
            {
                allVPLabel.text = leaguesManager.currentVp.ToString();
            }
            return;
        }

        ChampionshipStatus status = Championship.Instance.Status;

        if (placeTextLabel)
        {
            // The top place, or a missing format, shows just the rank number without a percentage.
            if (string.IsNullOrEmpty(placeText) || Championship.Instance.isTopPlace)
            {
                placeTextLabel.text = status.Rank.ToString();
            }
            else
            {
                placeTextLabel.text = string.Format(placeText, status.Rank, Championship.Instance.currentRankInPercent);
            }
        }

        // A negative rankEarned is shown as its magnitude, e.g. -3 displays "3"; zero or a
        // positive value hides the badge.
        placeUP.text = Mathf.Abs(rankEarned).ToString();
        placeUP.gameObject.SetActive(rankEarned < 0);

        // True when the rank plus rankEarned equals 1 or the rank is already 1, e.g. rank 4 with
        // rankEarned -3 sums to 1.
        bool once = (status.Rank + rankEarned) == 1 || status.Rank == 1;

        if (placeTillLabel)
        {
            int toNextPos = status.VpToNextPosition;
            placeTillLabel.text = string.Format(placeTillText, toNextPos);

            // The hint is hidden when no VP remains to the next position or when once is true.
            bool hideTill = toNextPos <= 0 || once;
            placeTillLabel.gameObject.SetActive(!hideTill);
        }
        if (allVPLabel != null)
        {
            allVPLabel.text = status.Score.ToString();
        }
    }
}
