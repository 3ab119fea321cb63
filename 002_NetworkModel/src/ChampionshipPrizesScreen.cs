using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;

/// <summary>
/// The championship's prize table: one row per prize bracket of the current status, the player's
/// current bracket marked; rows beyond the brackets are hidden.
/// </summary>
public class ChampionshipPrizesScreen : IScreen
{
    public List<ChampionshipPrizeRaw> rows = new List<ChampionshipPrizeRaw>();
    public UIButton closeButton;

    private void Awake()
    {
        if (closeButton)
            closeButton.onClick.Add(new EventDelegate(PopMe));
    }

    public override void OnPush()
    {
        base.OnPush();
        Repaint();
    }

    public void Repaint()
    {
        var championship = Championship.Instance;
        var status = championship != null ? championship.Status : null;
        int count = status != null && status.Prizes != null ? status.Prizes.Count : 0;
        for (int i = 0; i < rows.Count; i++)
        {
            rows[i].gameObject.SetActive(i < count);
            if (i < count)
                rows[i].Show((ChampionshipPrize)status.Prizes[i], i == championship.currentPrizeIndex);
        }
    }
}
