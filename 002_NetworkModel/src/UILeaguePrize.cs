/*
 * Shows a league's name and the premium and real-money prizes of its first three winner places on
 * six labels. Setup must be called first, since Redraw reads the stored league.
 */
using UnityEngine;

public class UILeaguePrize : MonoBehaviour
{
    private League league;
    public UILabel title;
    public UILabel reward1_gold;
    public UILabel reward1_rub;
    public UILabel reward2_gold;
    public UILabel reward2_rub;
    public UILabel reward3_gold;
    public UILabel reward3_rub;

    public void Setup(League league)
    {
        this.league = league;
        Redraw();
    }

    private void Redraw()
    {
        title.text = league.name;
        // A place without a prize shows zeros; e.g. with two prizes the third row reads 0 and 0
        // рублей. Prizes past the third are not shown.
        if (league.winnerPrizes.Count < 1)
        {
            reward1_gold.text = "0";
            reward1_rub.text = "0 рублей";
        }
        else
        {
            reward1_gold.text = league.winnerPrizes[0].PremiumMoney.ToString();
            reward1_rub.text = league.winnerPrizes[0].RealMoney.ToString() + " рублей";
        }

        if (league.winnerPrizes.Count < 2)
        {
            reward2_gold.text = "0";
            reward2_rub.text = "0 рублей";
        }
        else
        {
            reward2_gold.text = league.winnerPrizes[1].PremiumMoney.ToString();
            reward2_rub.text = league.winnerPrizes[1].RealMoney.ToString() + " рублей";
        }

        if (league.winnerPrizes.Count < 3)
        {
            reward3_gold.text = "0";
            reward3_rub.text = "0 рублей";

        }
        else
        {
            reward3_gold.text = league.winnerPrizes[2].PremiumMoney.ToString();
            reward3_rub.text = league.winnerPrizes[2].RealMoney.ToString() + " рублей";
        }

    }
}
