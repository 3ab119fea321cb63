/*
 * Renders one row of a prize table from a ChampionshipPrize: the rank percent, either the prize
 * car (top row) or the VP boost, one crate type with its count, cash, silver mods, real cash and a
 * marker for the player's own place. Each label is optional and is skipped when it is not
 * assigned.
 */
using System;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.grouptournament;
using UnityEngine;

public class ChampionshipPrizeRaw : MonoBehaviour 
{
    [SerializeField]
    UILabel percentTxt;
    [SerializeField]
    UILabel vpTxt;
    [SerializeField]
    UILabel crateTxt;
    [SerializeField]
    UILabel cashTxt;

    [SerializeField]
    UILabel silverModsTxt;

    [SerializeField]
    GameObject yourPlaceGO;

    [SerializeField]
    GameObject ironGO;
    [SerializeField]
    GameObject platinumGO;
    [SerializeField]
    UITexture carTexture;

    [SerializeField]
    UILabel realCash;

    /// <summary>
    /// Remembers the car whose texture was last loaded, so repeated Show calls with the same car
    /// don't start another load.
    /// </summary>
    string _carID;

    /// <summary>
    /// Optional format for the VP boost text; when empty, "{0} %" is used, so a boost of 10 reads
    /// "10 %".
    /// </summary>
    public string vpTextFormat { get; set; }

    public void Show(ChampionshipPrize prize, bool myPlace)
	{
		if ( percentTxt ) 
		{
			percentTxt.text = string.Format( "{0}%", prize.RankInPercent );	
		}
        
        // The car branch runs only when RankInPercent equals 1 and a car is named; in that case
        // vpTxt shows the car's name instead of the VP boost.
        if (prize.RankInPercent == 1 && !String.IsNullOrEmpty(prize.Car))
        {
            if (vpTxt) vpTxt.text = InfoCarData.instance.CarInfoByName(prize.Car).fullName;
            if (carTexture && _carID != prize.Car)
            {
                InfoCarData.LoadCarTextureAsync(prize.Car, carTexture);
                _carID = prize.Car;
            }
        }
        else
        {
            string format = String.IsNullOrEmpty(vpTextFormat) ? "{0} %" : vpTextFormat;
            if (vpTxt)
            {
                vpTxt.text = string.Format(format, prize.NextChampionshipScoreBoostInPercent);
            }
            if (vpTxt)
            {
                // The boost label is hidden when the boost is zero or less.
                vpTxt.gameObject.SetActive(prize.NextChampionshipScoreBoostInPercent > 0);
            }
        }

        // Platinum takes priority: with 0 platinum and 2 iron crates the iron icon shows with
        // "x2"; with 3 platinum the platinum icon shows "x3" whatever the iron count.
        bool isPlatinum = prize.PlatinumCrates > 0;
        showPlatinumCrate(isPlatinum);
        if (crateTxt)
        {
            crateTxt.text = string.Format("x{0}", isPlatinum ? prize.PlatinumCrates : prize.IronCrates);
        }

        if (cashTxt)
        {
            cashTxt.text = Money.ToStringCommon(prize.Cash, true);
        }

        if (yourPlaceGO)
        {
            yourPlaceGO.SetActive(myPlace);
        }


        if (silverModsTxt)
        {
            // The label is hidden at zero but its text is still updated, so it reads correctly the
            // next time it is shown.
            silverModsTxt.gameObject.SetActive(prize.SilverMods > 0);
            silverModsTxt.text = string.Format("x{0}", prize.SilverMods);
        }
        if (realCash)
        {
            realCash.gameObject.SetActive(prize.RealCash > 0);
            realCash.text = string.Format("{0} рублей", Money.ToStringCommon(prize.RealCash, false));
        }
    }

    /// <summary>
    /// Shows exactly one of the two crate icons; either object may be unassigned.
    /// </summary>
    void showPlatinumCrate(bool state)
    {
        if (platinumGO)
        {
            platinumGO.SetActive(state);
        }

        if (ironGO)
        {
            ironGO.SetActive(!state);
        }
    }
}
