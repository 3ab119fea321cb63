/*
 * Fills a reward panel with championship prize items: a car render and name, a row of crate icons,
 * a VP boost line, a cash label and silver upgrade parts. Show takes one ChampionshipPrize and
 * passes each part to its own Show method, and HideAll switches every piece off so the panel can
 * be reset before reuse. The crate row and the silver-mod row follow the same pattern: the first
 * count entries of a pooled list are switched on and styled, the rest are switched off, and any
 * items beyond the pool's size are dropped. Execute is an editor context-menu helper that fills
 * empty serialized references by searching child objects named box_1 to box_4.
 */
using System;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.common;
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;
using Random = System.Random;

public class ChampionshipCollectReward : MonoBehaviour
{
    /// <summary>
    /// ShowVP formats this string with the percent as {0}, so 15 gives "+15% VP Boost (next
    /// championship)".
    /// </summary>
    public const string VP_BOOST_TXT = "+{0}% VP Boost (next championship)";
    /// <summary>
    /// Sprite names written to the UISprite of each active crate icon, chosen by ShowCrate's isIron
    /// flag.
    /// </summary>
    public const string IRON_SPRITE = "GUI_black_market_iron_icon";
    public const string PLATINUM_SPRITE = "GUI_black_market_platinum_icon";
    public const string IRON_TXT = "IRON CRATE";
    public const string PLATINUM_TXT = "PLATINUM CRATE";
    
    [SerializeField] UITexture carRender;
    [SerializeField] UILabel carTxt;

    [SerializeField] UILabel cashTxt;

    [SerializeField] UILabel vpTxt;

    [SerializeField] UILabel crateTxt;
    /// <summary>
    /// Pool of crate icon objects; entry i stands for the (i+1)-th crate, so a count larger than
    /// the pool shows only as many icons as the pool holds.
    /// </summary>
    [SerializeField] List<GameObject> crateList;

    /// <summary>
    /// Pool of upgrade-part views used by ShowSilverMods, filled in order from the category list.
    /// </summary>
    [SerializeField] List<UpgradePart> silverModeList;

    /// <summary>
    /// True only when a render texture is assigned, so Show skips the car entirely, name label
    /// included, on panels without a render.
    /// </summary>
    public bool isCarRender
    {
        get { return carRender != null; }
    }
    
    public void Show(ChampionshipPrize prize, bool iswinCar)
    {
        if (iswinCar && isCarRender) ShowCar(prize.Car);
        // Iron and platinum share crateTxt and crateList; if both counts are positive the platinum
        // call runs last and its label and sprites replace the iron ones.
        ShowIron(prize.IronCrates);
        ShowPlatinum(prize.PlatinumCrates);
        ShowVP(prize.NextChampionshipScoreBoostInPercent);
        ShowCash(prize.Cash);
    }

    public void HideAll()
    {
        foreach (var i in crateList)
        {
            i.SetActive(false);
        }
        foreach (var i in silverModeList)
        {
            i.gameObject.SetActive(false);
        }
        if (carRender) carRender.gameObject.SetActive(false);
        if (carTxt) carTxt.gameObject.SetActive(false);
        if (vpTxt) vpTxt.gameObject.SetActive(false);
        if (crateTxt) crateTxt.gameObject.SetActive(false);
        // Hides the cash label's parent container, not just the label, matching the way
        // showCash(true) reveals it.
        showCash(false);
    }

    public void ShowCar(string carID)
    {
        if (carRender)
        {
            carRender.gameObject.SetActive(true);
            // The object is activated before the asynchronous texture load starts, so the render
            // is visible while the texture arrives.
            InfoCarData.LoadCarTextureAsync(carID, carRender);
        }
        if (carTxt)
        {
            carTxt.gameObject.SetActive(true);
            carTxt.text = InfoCarData.instance.CarInfoByName(carID).fullName;
        }
    }

    public void ShowCash(int count)
    {
        if (cashTxt)
        {
            showCash(true);
            // Cash is formatted through the shared Money helper so it matches money text
            // elsewhere.
            cashTxt.text = Money.ToStringCommon(count, true);
        }
    }

    public void ShowIron(int count)
    {
        // A zero or negative count returns before touching the crate row, so whatever the row
        // showed before stays as it was.
        if (count <= 0) return;
        ShowCrate(count, true);
    }

    public void ShowPlatinum(int count)
    {
        if (count <= 0) return;
        ShowCrate(count, false);
    }

    private void ShowCrate(int count, bool isIron)
    {
        if (crateTxt)
        {
            crateTxt.gameObject.SetActive(true);
            crateTxt.text = isIron ? IRON_TXT : PLATINUM_TXT;
        }
        
        // The bounds check clips to the pool: count 5 with 3 icons activates only icons 0 to 2.
        for (int i = 0; i < count; i++)
        {
            if (i < crateList.Count)
            {
                var crate = crateList[i];
                crate.SetActive(true);
                crate.GetComponent<UISprite>().spriteName = isIron ? IRON_SPRITE : PLATINUM_SPRITE;
            }
        }
        // Turns off icons left over from an earlier, larger count: count 1 with 3 icons hides
        // icons 1 and 2.
        for (int i = count; i < crateList.Count; i++)
        {
            var crate = crateList[i];
            crate.SetActive(false);
        }
    }

    public void ShowVP(int percent)
    {
        if (vpTxt)
        {
            vpTxt.gameObject.SetActive(true);
            vpTxt.text = string.Format(VP_BOOST_TXT, percent);
        }
    }
    
    private void showCash(bool state)
    {
        if (cashTxt)
        {
            // Execute finds cashTxt under money_icon, so toggling the parent shows or hides the
            // icon together with the text.
            cashTxt.transform.parent.gameObject.SetActive(state);
        }
    }

    public void ShowSilverMods(List<int> categoryList)
    {
        for (int i = 0; i < categoryList.Count; i++)
        {
            if (i < silverModeList.Count)
            {
                var silverUpgrade = silverModeList[i];
                silverUpgrade.gameObject.SetActive(true);
                // Each int is cast directly to UpgradeCategory, so the list values must match that
                // enum's underlying values.
                silverUpgrade.category = (UpgradeData2.UpgradeCategory)categoryList[i];
                silverUpgrade.grade = UpgradeData2.UpgradeGrade.Silver;
                silverUpgrade.Repaint();
            }
        }
        for (int i = categoryList.Count; i < silverModeList.Count; i++)
        {
            var silverUpgrade = silverModeList[i];
            silverUpgrade.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Runs from the component's Inspector context menu in the editor, not at runtime.
    /// </summary>
    [ContextMenu("Execute")]
    void Execute()
    {
        foreach (UnityEngine.Transform t in transform)
        {
            if (t.name == "box_1")
            {
                // Fields are only filled when empty, so references set by hand in the Inspector
                // survive; box_1's child is named txt_crate but is used as the VP label.
                if (vpTxt == null) vpTxt = t.Find("txt_crate").GetComponent<UILabel>();
            }
                

            if (t.name == "box_2")
            {
                if (crateTxt == null) crateTxt = t.Find("txt_crate").GetComponent<UILabel>();

                if (crateList == null || crateList.Count == 0)
                {
                    crateList = new List<GameObject>();
                    foreach (UnityEngine.Transform childT in t)
                    {
                        // Every child whose name contains "icon" joins the crate pool in transform
                        // order, and that order decides which crate each icon stands for.
                        if (childT.name.Contains("icon"))
                        {
                            crateList.Add(childT.gameObject);
                        }

                }

                }
            }

            if (t.name == "box_3")
            {
                if (silverModeList == null || silverModeList.Count == 0)
                    silverModeList = new List<UpgradePart>(t.GetComponentsInChildren<UpgradePart>(true));
            }
            if (t.name == "box_4")
            {
                if (cashTxt == null) cashTxt = t.Find("money_icon").Find("money_txt_01").GetComponent<UILabel>();
            }
        }
    }
}
