/*
 * Shows the player's race time from RaceStats as two-digit minutes, seconds and centiseconds, with
 * one label per digit. The labels refresh only when the time has moved by at least 0.01 s.
 */
using System;
using UnityEngine;

public class RaceTimeLabel : MonoBehaviour
{
  public UILabel minutesLblL, minutesLblH, secondsLblL, secondsLblH, centisecondsLblL, centisecondsLblH;

  private float lastTime = 0;

  private RaceStats stats;

  protected virtual void OnEnable()
  {
    stats = RaceStats.Instance;
  }

  protected virtual float GetTime()
  {
    if (stats != null)
    {
      return stats.GetRaceTime("player");
    }

    return 0;
  }

  protected virtual void Update()
  {
    float time = GetTime();

    if (Math.Abs(time - lastTime) >= 0.01f)
    {
      // For example, 75.5 s gives minutes 1, seconds 15 and centiseconds 50, shown as 0 1, 1 5 and
      // 5 0. Minutes above 99 put more than one digit in the high label.
      int minutes = Mathf.FloorToInt(time / 60f);
      int seconds = Mathf.FloorToInt(time % 60f);
      int centiseconds = Mathf.FloorToInt((time % 1f) * 100);

      minutesLblH.text = Mathf.FloorToInt(minutes / 10).ToString();
      minutesLblL.text = Mathf.FloorToInt(minutes % 10).ToString();

      secondsLblH.text = Mathf.FloorToInt(seconds / 10).ToString();
      secondsLblL.text = Mathf.FloorToInt(seconds % 10).ToString();

      centisecondsLblH.text = Mathf.FloorToInt(centiseconds / 10).ToString();
      centisecondsLblL.text = Mathf.FloorToInt(centiseconds % 10).ToString();

      lastTime = time;
    }


  }
}
