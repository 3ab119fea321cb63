/*
 * Handles a false start while a tournament is current. On enable, it turns off race input and
 * offers one of two choices: use a start insurance or a free false start, or pay premium to
 * relaunch. Use consumes the insurance and restarts the race. PayAndRelaunch spends the price,
 * reports the purchase and restarts, or opens the bank if the spend fails. Cancel ends the game
 * through the first current stage.
 */
using UnityEngine;
using System;

public class FalseStartScreen : IScreen
{
    public UIButton useBooster;
    public UIButton payAndRelaunch;
    public UIButton cancel;

    public UILabel priceText;
	public UILabel buttonText;

    Money relaunchPrice;

    /// <summary>
    /// Use and Cancel are each followed by ActivateInput, so those two buttons turn back on the
    /// input that OnEnable turned off. PayAndRelaunch is wired without it.
    /// </summary>
    void Start()
    {
        useBooster.AddOnClick(Use);
        useBooster.AddOnClick(ActivateInput);

        payAndRelaunch.AddOnClick(PayAndRelaunch);

        cancel.AddOnClick(Cancel);
        cancel.AddOnClick(ActivateInput);
    }

    void ActivateInput()
    {
        if (CarInfoDesk.Instance != null)
        {
            CarInfoDesk.Instance.gameObject.SetActive(true);
        }

        var resScr = ScreenController.instance.GetScreen<ResultScreen>();
        resScr.SetInput(true);
    }

    void DeactivateInput()
    {
        if (CarInfoDesk.Instance != null)
        {
            CarInfoDesk.Instance.gameObject.SetActive(false);
        }

        var resScr = ScreenController.instance.GetScreen<ResultScreen>();
        resScr.SetInput(false);
    }

    /// <summary>
    /// With no current tournament nothing changes. Otherwise input stays off until a button turns
    /// it back on.
    /// </summary>
    void OnEnable()
    {
        if (!Tournament.current)
            return;
        
        DeactivateInput();

        // Owning a start insurance or having a free false start shows only the use button and
        // disables cancel. Otherwise the paid relaunch and cancel are offered.
        if (Tournament.current.boosters.Contains(BoosterData.Type.StartInsurance) || Tournament.current.freeFalseStart )
        {
            useBooster.gameObject.SetActive(true);
            payAndRelaunch.gameObject.SetActive(false); 
            cancel.isEnabled = false;
			if (buttonText)
			{
				int count = 1;
				int nCount = 1;
				// Free false starts count the remaining uses, including this one. For example, 2
				// allowed with falseStartCount 1 gives 2 - 1 + 1 = 2, shown as 2/2.
				if (!Tournament.current.boosters.Contains(BoosterData.Type.StartInsurance))
				{
					count = Tournament.current.tournamentData.freeFalseStart - Tournament.current.falseStartCount + 1;
					nCount = Tournament.current.tournamentData.freeFalseStart;	
				} else 
				{
					count = Tournament.current.boosters.Amount(BoosterData.Type.StartInsurance);
					nCount = 5;
				}
				buttonText.text = string.Format (LocaleContainer.Process ("USE {0}/{1}"), count, nCount );
			}
        }
        else
        {
            // The booster tables are loaded on demand before the relaunch premium price is read
            // from them.
            if (!UpgradeData2.dataIsLoaded)
                UpgradeData2.ReloadTables();
           
            relaunchPrice = new Money(0, (double)UpgradeData2.boosterData.GetValue("StartInsuranceInRace", "PremiumPrice"));
            priceText.text = relaunchPrice.premium.ToString();

            useBooster.gameObject.SetActive(false);
            payAndRelaunch.gameObject.SetActive(true);
            cancel.isEnabled = true;
        }
    }



    /// <summary>
    /// Tries to consume a start insurance first. Only if that returns false does a free false start
    /// still allow the restart. The stat saver starts before the screen pops and the race restarts.
    /// </summary>
    void Use()
    {
        if (Tournament.current.UseBooster(BoosterData.Type.StartInsurance) || Tournament.current.freeFalseStart)
        {
            Tournament.current.StartStatSaver();
            ScreenController.instance.PopScreen();
            ActionButton.Restart(false);
        }
    }

    /// <summary>
    /// A successful spend reports the purchase, flags LaunchRestart and restarts the race. A failed
    /// spend opens the bank with the relaunch price.
    /// </summary>
    void PayAndRelaunch()
    {
        if (relaunchPrice.SpendIt(Money.SpendType.FalseStartRelaunch))
        {
            GameEvents.Push(GameEvents.Event.BuyRaceRestart, new string[]
            {
                "Chapter", Career.currentChapter.ToString(),
                "RaceNumber", Tournament.current.RoundPlayed().ToString(),
                "Purchased", "FalseStart",
                "Lvl", Fame.instance.level.ToString()
            });
            Tournament.current.LaunchRestart = true;
            ScreenController.instance.PopScreen();
            ActionButton.Restart(false);     
        }
        else
        {
            ScreenController.instance.ShowBank(ScreenController.Transition2Bank.FalseStartRelaunch, relaunchPrice);
        }
    }

    void Cancel()
    {
        StagesManager.CurrentStages()[0].GameOver();
    }


 

}
