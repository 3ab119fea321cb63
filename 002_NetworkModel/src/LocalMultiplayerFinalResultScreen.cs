/*
 * Final screen of a local two-player series. It shows the winning side's label, car name and
 * texture, plus the score, all read from the SplitCarsTexturesHolder singleton. Both pushing and
 * popping the screen destroy that holder, so the next series starts from a fresh one.
 */
using UnityEngine;

public class LocalMultiplayerFinalResultScreen : IScreen
{
    [SerializeField]
    private CarTextureWinScreen winnerCarTexture;
    [SerializeField]
    private GameObject player1LabelGO;
    [SerializeField]
    private GameObject player2LabelGO;
    [SerializeField]
    private UILabel leftScoreTxt;
    [SerializeField]
    private UILabel rightScoreTxt;

    public override void OnPush()
    {
        base.OnPush();
        
        // Repaint must run before the holder is destroyed below, since it reads every value from
        // it.
        Repaint();
        if (SplitCarsTexturesHolder.Instance)
            SplitCarsTexturesHolder.Instance.Destroy();
    }
    
    public override void OnPop()
    {
        base.OnPop();
        if (SplitCarsTexturesHolder.Instance)
            SplitCarsTexturesHolder.Instance.Destroy();
    }
    
    private void Repaint()
    {
        player1LabelGO.SetActive(SplitCarsTexturesHolder.Instance.isLeftWinner);
        // Exactly one player label is shown, the opposite of player 1's.
        player2LabelGO.SetActive(!player1LabelGO.activeSelf);
        winnerCarTexture.SetRaceResult(CarTextureWinScreen.RaceResultType.Win);
        winnerCarTexture.SetCarName(SplitCarsTexturesHolder.Instance.carNameWinner);
        winnerCarTexture.SetTexture(SplitCarsTexturesHolder.Instance.carTextureWinner);
        // The winner's score shows the wins target chosen on the main screen. The other score
        // shows the losing side's win counter.
        leftScoreTxt.text = SplitCarsTexturesHolder.Instance.wins.ToString();
        rightScoreTxt.text = (SplitCarsTexturesHolder.Instance.isLeftWinner ? SplitCarsTexturesHolder.Instance.winsRight : SplitCarsTexturesHolder.Instance.winsLeft).ToString();
    }
}
