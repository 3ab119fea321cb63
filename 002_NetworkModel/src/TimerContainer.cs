/*
 * Counts down a time in seconds and shows it on optional day, hour, minute and second labels, then
 * calls the completion action once the value reaches zero. One overload takes a fixed number of
 * seconds and decrements a copy once per second. The other calls a function each second to get the
 * remaining time. Each started tick takes a new taskId, which makes any earlier loop exit at its
 * next check. This also covers loops running on ScreenController, which StopAllCoroutines here
 * cannot reach.
 */
using UnityEngine;
using System.Collections;
using System;

public class TimerContainer : MonoBehaviour
{
    public string dayFormat = "{0:D1}day";
    public string daysFormat = "{0:D1}days";

    Action onComplete;

    [SerializeField]
    bool showDayIfZero;

    [SerializeField]
    UILabel secLabel;

    [SerializeField]
    UILabel minLabel;

    [SerializeField]
    UILabel hourLabel;

    [SerializeField]
    UILabel dayLabel;

    int taskId;

    /// <summary>
    /// Does nothing if this object is inactive in the hierarchy. With globalHandler the coroutine
    /// runs on ScreenController, so it keeps running when this object is disabled.
    /// </summary>
    public void StartTimer(Func<float> getSecondsAction, Action onCompleteAction = null, bool globalHandler = false)
    {
        StopAllCoroutines();

        if (gameObject.activeInHierarchy)
        {
            onComplete = onCompleteAction;

            var parent = globalHandler ? (MonoBehaviour)ScreenController.instance : (MonoBehaviour)this;

            parent.StartCoroutine(tick(getSecondsAction));
        }
    }

    public void StartTimer(float seconds, Action onCompleteAction = null, bool globalHandler = false)
    {
        StopAllCoroutines();

        if (gameObject.activeInHierarchy)
        {
            onComplete = onCompleteAction;

            MonoBehaviour parent = globalHandler ? (MonoBehaviour)ScreenController.instance : (MonoBehaviour)this;
            parent.StartCoroutine(tick(seconds));
        }
    }

    IEnumerator tick(float getSecondsAction)
    {
        WaitForSeconds waitForSecond = new WaitForSeconds(1);
        // Stopping relies on a newer tick raising taskId; this loop then ends at its next check
        // without calling onComplete.
        int task = ++taskId;

        while (task == taskId)
        {
            var sec = getSecondsAction;

            // A start value of 0 or less calls onComplete straight away without updating the
            // labels.
            if (sec <= 0)
            {
                 if(onComplete != null)
                    onComplete();
                yield break;
            }

            SetTime(sec);

            yield return waitForSecond;

            // Counts down the local copy; starting from 3, the labels show 3, 2 and 1 a second
            // apart, and then onComplete runs.
            getSecondsAction--;
        }
    }

    IEnumerator tick(Func<float> getSecondsAction)
    {
        WaitForSeconds waitForSecond = new WaitForSeconds(1);

        int task = ++taskId;

        while (task == taskId)
        {
            // Called every second, so the display follows the source rather than a local count.
            var sec = getSecondsAction();

            if (sec <= 0)
            {
                 if(onComplete != null)
                    onComplete();
                yield break;
            }

            SetTime(sec);

            yield return waitForSecond;
        }
    }

    public void SetTime(float sec)
    {
        var timeSpan = TimeSpan.FromSeconds(sec);
        bool usePreciseSeconds = false;

        if (dayLabel)
        {
            if (timeSpan.Days > 0 || showDayIfZero)
            {
                // For 90000 seconds this shows 1 day, and the hour label then shows 01 because
                // TotalHours is 25.
                dayLabel.text = string.Format("{0} {1}", timeSpan.Days, GetDayRussian(timeSpan.Days));
            }
            else
            {
                dayLabel.text = string.Empty;
            }
        }

        if (usePreciseSeconds)
        {
            if(dayLabel)
                dayLabel.text = string.Format("{0:D2}", timeSpan.Days);
            if(hourLabel)
                hourLabel.text = string.Format("{0:D2}", timeSpan.Hours);
            if (minLabel)
                minLabel.text = string.Format("{0:D2}", timeSpan.Minutes);
        }
        else
        {
            if (hourLabel)
                hourLabel.text = string.Format("{0:D2}", (int)timeSpan.TotalHours);
            if (minLabel)
                minLabel.text = string.Format("{0:D2}", timeSpan.Minutes);
            if (secLabel)
                secLabel.text = string.Format("{0:D2}", timeSpan.Seconds);
        }
    }

    /// <summary>
    /// Chooses a day-noun form by count: one form for 1, another for 2 to 4, and a third for 5 or
    /// more. Zero and negative counts return an empty string.
    /// </summary>
    public static string GetDayRussian(int days)
    {
        string retValue = string.Empty;

        if(days == 1)
        {
            retValue = "день";
        }
        else if(days >= 2 && days <= 4)
        {
            retValue = "дня";
        }
        else if(days >= 5)
        {
            retValue = "дней";
        }

        return retValue;
    }

}
