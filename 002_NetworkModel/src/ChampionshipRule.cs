/*
 * Draws one day of championship or group-tournament rules: the bonus car class, a list of bonus
 * car names styled by ownership, a background for the day's state, a countdown on the current day,
 * and buy and select buttons. The two ShowRule overloads do the same steps for ChampionshipDay and
 * GroupTournamentDay, except that the group version parses its car class from a string. The first
 * bonus car is stored in carID, and both buttons and the popup act on it. What the buttons do and
 * when they appear depends on whether a Tournament is current.
 */
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.common;
using com.cyrevex.dragracing.protocol.grouptournament;
using UnityEngine;

public class ChampionshipRule : MonoBehaviour {

    /// <summary>
    /// State of the shown day relative to now; it picks the background, whether the timer runs, and
    /// the colouring and button rules.
    /// </summary>
    public enum DayType
    {
        Today,
        Passed,
        WillBe
    }

	[SerializeField]
	private CarClassLabel carClassLabel;

    [SerializeField]
    GameObject bkgWillBe;
    [SerializeField]
    GameObject todayBkg;
    [SerializeField]
    GameObject passedGameObject;

    [SerializeField]
    List<UILabel> rowList;

    [SerializeField]
    TimerContainer timer;

    [SerializeField]
    UIButton buyBtn;
    [SerializeField]
    UIButton selectBtn;

    /// <summary>
    /// First bonus car of the last day passed to ShowRule; the buy and select buttons act on it.
    /// </summary>
    string carID;

    /// <summary>
    /// True whenever a Tournament is current, which switches the buy button from opening the shop
    /// to opening the car popup.
    /// </summary>
    bool isUndergroundScreen { get { return Tournament.current != null; } }

    void Awake()
    {
        buyBtn.AddOnClick(buyBtn_click);
        selectBtn.AddOnClick(ShowCarPopUp);
        // Makes sure the buttons' shared container is active; the buttons themselves are toggled
        // one by one in ShowButtons.
        if (!buyBtn.transform.parent.gameObject.activeSelf) buyBtn.transform.parent.gameObject.SetActive(true);
    }

    void buyBtn_click()
    {
        if (isUndergroundScreen)
        {
            ShowCarPopUp();   
        }
        else
        {
            // The car is handed to the shop through a static field before the screen is pushed.
            ShopMenu.CarToSelect = carID;
            ScreenController.instance.PushScreen<ShopMenu>(true, true);
        }
    }

    void ShowCarPopUp()
    {
        var popup = ScreenController.instance.PushScreen<ChampionshipCarPopUP>(false, true);
        // The popup is repainted with whatever carID the latest ShowRule call stored.
        popup.Repaint(carID);
    }

    public void ShowRule(ChampionshipDay day, ChampionshipRulesScreen.Settings settings, DayType daytype)
    {
        // BonusCars must hold at least one entry; reading index 0 of an empty list throws.
        carID = day.BonusCars[0];
		carClassLabel.carClass = Championship.GetCarClass(day.BonusCarClass);
        // Cars beyond the number of rows are not shown, and every row label needs an AnimatedColor
        // component.
        for (var i = 0; i < day.BonusCars.Count; i++)
        {
            if (i < rowList.Count)
            {
                rowList[i].gameObject.SetActive(true);
                rowList[i].text = GetCarText(day.BonusCars[i], settings);
                rowList[i].GetComponent<AnimatedColor>().color = GetTextColor(day.BonusCars[i], daytype, settings);
            }
        }

		// Hides rows left unused, e.g. 2 bonus cars with 4 rows hides rows 2 and 3.
		for (var i = day.BonusCars.Count; i < rowList.Count; i++)
        {
            rowList[i].gameObject.SetActive(false);
        }

        ShowToday(daytype);
        SetTimer(daytype);
        ShowButtons(day, daytype);
    }

    public void ShowRule(GroupTournamentDay day, ChampionshipRulesScreen.Settings settings, DayType daytype)
    {
        carID = day.BonusCars[0];
        // Enum.Parse throws if the string is not a CarClass member name.
        carClassLabel.carClass = Championship.GetCarClass((CarClass) System.Enum.Parse(typeof (CarClass), day.BonusCarClass));
        for (var i = 0; i < day.BonusCars.Count; i++)
        {
            if (i < rowList.Count)
            {
                rowList[i].gameObject.SetActive(true);
                rowList[i].text = GetCarText(day.BonusCars[i], settings);
                rowList[i].GetComponent<AnimatedColor>().color = GetTextColor(day.BonusCars[i], daytype, settings);
            }
        }

        for (var i = day.BonusCars.Count; i < rowList.Count; i++)
        {
            rowList[i].gameObject.SetActive(false);
        }

        ShowToday(daytype);
        SetTimer(daytype);
        ShowButtons(day, daytype);
    }

    void ShowButtons(ChampionshipDay day, DayType daytype)
    {
        string carName = day.BonusCars[0];
        bool hasCar = Settings.Instance.HasCar(carName);
        if (isUndergroundScreen)
        {
            if (daytype == DayType.Today)
            {
                // Under a tournament, on the current day, buy appears for an unowned car that is
                // not locked, and select appears for an owned car that is not the current car.
                buyBtn.gameObject.SetActive(!hasCar && !InfoCarData.IsLocked(carName));
                selectBtn.gameObject.SetActive(hasCar && carName != Settings.Instance.profile.CurrentCar);
                
            }
            else
            {
                buyBtn.gameObject.SetActive(false);
                selectBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            // Outside a tournament, buy appears for an unowned car on any day that has not passed,
            // and select is never shown.
            buyBtn.gameObject.SetActive(!hasCar && daytype != DayType.Passed);
            selectBtn.gameObject.SetActive(false);
        }
    }

    void ShowButtons(GroupTournamentDay day, DayType daytype)
    {
        string carName = day.BonusCars[0];
        bool hasCar = Settings.Instance.HasCar(carName);
        if (isUndergroundScreen)
        {
            if (daytype == DayType.Today)
            {
                // Same rules as the ChampionshipDay overload, applied to the group-tournament
                // day's first bonus car.
                buyBtn.gameObject.SetActive(!hasCar && !InfoCarData.IsLocked(carName));
                selectBtn.gameObject.SetActive(hasCar && carName != Settings.Instance.profile.CurrentCar);
                
            }
            else
            {
                buyBtn.gameObject.SetActive(false);
                selectBtn.gameObject.SetActive(false);
            }
        }
        else
        {
            buyBtn.gameObject.SetActive(!hasCar && daytype != DayType.Passed);
            selectBtn.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Passed to the timer as a method rather than a number, so each time the timer calls it, it
    /// reads the championship's remaining seconds.
    /// </summary>
    static float DayEndsInSeconds()
    {
        return Championship.Instance.DayEndsInSeconds;
    }

    void SetTimer(DayType daytype)
    {
        // The timer is optional; without one, no countdown is shown on any day.
        if( timer == null ) return;
        
        if (daytype == DayType.Today)
        {
            timer.gameObject.SetActive(true);
            timer.StartTimer(DayEndsInSeconds);
        }else
        {
            timer.gameObject.SetActive(false);
        }
    }

    bool IsSelectedCurrentCar(string carName)
    {
        return Settings.Instance.profile.CurrentCar == carName;
    }

    string GetCarText(string carName, ChampionshipRulesScreen.Settings settings)
    {
        string text = string.Empty;
        string carShortName = InfoCarData.instance.CarInfoByName(carName).fullName;
        if (Settings.Instance.HasCar(carName))
        {
            // Owned cars get selectedFormat when they are the current car and ownedFormat
            // otherwise; the format is localized first, then {0} receives the car's full name,
            // while unowned cars show the plain name.
            string format = IsSelectedCurrentCar(carName) ? settings.selectedFormat : settings.ownedFormat;
            text = string.Format(LocaleContainer.Process(format), carShortName);
        }
        else { text = carShortName; }

        return text;
    }

    Color GetTextColor(string carName, DayType daytype, ChampionshipRulesScreen.Settings settings)
    {
        Color clr = Color.white;
        // Colour applies only to owned cars on the current day: the current car gets
        // ownedTodayColor, other owned cars get ownedNeedColor, and everything else stays white.
        if (daytype == DayType.Today && Settings.Instance.HasCar(carName))
            clr = IsSelectedCurrentCar(carName) ? settings.ownedTodayColor : settings.ownedNeedColor;

        return clr;
    }

    void ShowToday(DayType daytype)
    {
        // Exactly one background matches the day type; each object is optional.
        if (bkgWillBe) bkgWillBe.SetActive(daytype == DayType.WillBe);
        if (todayBkg) todayBkg.SetActive(daytype == DayType.Today);
        if (passedGameObject) passedGameObject.SetActive(daytype == DayType.Passed);
    }
}
