/*
 * Shows the championship server time in a label. It sets the label once in Awake and again on
 * every status update event while the component is enabled.
 */
using UnityEngine;
using System;

public class ChampionshipActualInfo : MonoBehaviour
{
    [SerializeField]
    UILabel timeTxt;

    void Awake()
    {
        onStatusUpdate();
    }

    void OnEnable()
    {
        Championship.Instance.onStatusUpdate += onStatusUpdate;
    }

    void OnDisable()
    {
        if (Championship.Instance)
        {
            Championship.Instance.onStatusUpdate -= onStatusUpdate;
        }
    }
    
    void onStatusUpdate()
    {
        DateTime date = DateTime.MinValue;
        // If converting the value as a Unix timestamp throws ArgumentOutOfRangeException, the same
        // value is converted as a Java timestamp instead.
        try
        {
            date = Championship.Instance.CurrentServerTime.UnixTimeStampToDateTime();
        }
        catch (ArgumentOutOfRangeException)
        {
            date = Championship.Instance.CurrentServerTime.JavaTimeStampToDateTime();
        }
        // The time is shifted three hours and then formatted as day.month.year hour:minutes.
        date = date.AddHours(3);
        timeTxt.text = date.ToString("dd.MM.yyyy H:mm");
    }
}
