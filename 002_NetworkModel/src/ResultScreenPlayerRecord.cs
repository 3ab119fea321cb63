using UnityEngine;

/// <summary>
/// One driver's row on a result or ladder screen: name, car, rating, race and reaction times, and the
/// win/lose marks. Labels left unset in the layout are skipped.
/// </summary>
public class ResultScreenPlayerRecord : MonoBehaviour
{
    public UILabel driverName;
    public UILabel carName;
    public UILabel raceTime;
    public UILabel reactionTime;
    public UILabel rank;
    public CarRaitingLabel raitingLabel;
    public UITexture avatar;
    public UITexture carIcon;
    public GameObject winMark;
    public GameObject loseMark;
    public string failedTimeText = "--.---";

    /// <summary>Fills the row from a finished race; a car that did not finish (false start, crash) shows no time.</summary>
    public void Setup(ResultScreenModificator modificator, RaceStats.DriverStats driver, RaceStats.CarStats car, float rating,
        bool isLaunch, bool raceResult, string name)
    {
        gameObject.SetActive(true);
        SetCar(car.carName, car.carPresetId, rating);
        SetText(driverName, name);
        SetText(rank, string.Empty);
        SetText(raceTime, car.success ? car.raceTime.ToString("F3") : failedTimeText);
        // A launch start has no reaction to the light.
        SetText(reactionTime, isLaunch || car.falseStart ? string.Empty : car.reactionTime.ToString("F3"));
        bool won = driver.isPlayer ? raceResult : !raceResult;
        UpdateRecordState(won, car.success ? car.raceTime : 0f);
    }

    /// <summary>A row for a car that has not raced (yet): who drives what, no times.</summary>
    public void SetupEmpty(float rating, string name, string car, int presetId)
    {
        gameObject.SetActive(true);
        SetCar(car, presetId, rating);
        SetText(driverName, name);
        SetText(raceTime, string.Empty);
        SetText(reactionTime, string.Empty);
        SetMarks(false, false);
    }

    /// <summary>A ladder opponent: the car they race with, their name and their rank.</summary>
    public void Setup(NetworkModel.Car car, string name, string rankText, bool isPlayer)
    {
        gameObject.SetActive(true);
        SetCar(car.Model, car.PaintId, (float)car.Rating);
        SetText(driverName, name);
        SetText(rank, rankText);
        SetText(raceTime, string.Empty);
        SetText(reactionTime, string.Empty);
        SetMarks(false, false);
    }

    /// <summary>Shows the row as won or lost with the given total time (0 = no time).</summary>
    public void UpdateRecordState(bool won, float time)
    {
        SetMarks(won, !won);
        if (raceTime)
            raceTime.text = time > Mathf.Epsilon ? time.ToString("F3") : failedTimeText;
    }

    private void SetCar(string model, int presetId, float rating)
    {
        if (raitingLabel)
            raitingLabel.rating = rating;
        if (string.IsNullOrEmpty(model))
        {
            SetText(carName, string.Empty);
            return;
        }
        var info = InfoCarData.instance.CarInfoByName(model);
        SetText(carName, info != null ? info.fullName : model);
        if (carIcon)
        {
            carIcon.mainTexture = null;
            InfoCarData.instance.carThumbnails.GetThumbnailForCar(model, presetId, res => carIcon.mainTexture = res);
        }
    }

    private void SetMarks(bool win, bool lose)
    {
        if (winMark)
            winMark.SetActive(win);
        if (loseMark)
            loseMark.SetActive(lose);
    }

    private static void SetText(UILabel label, string text)
    {
        if (label)
            label.text = text;
    }
}
