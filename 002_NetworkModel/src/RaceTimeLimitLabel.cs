/*
 * The same digit display, fed by TimeLimit instead of RaceStats, plus an alarm animation. The
 * alarm starts whenever the time is below alarmTime and it is not already playing.
 */
using UnityEngine;

public class RaceTimeLimitLabel : RaceTimeLabel
{
  private Animation _animation;
  public AnimationClip alarmAnim;
  public float alarmTime = 15;

  void Awake()
  {
    _animation = GetComponent<Animation>();
  }

  /// <summary>
  /// Left empty so that the base class does not fetch RaceStats, which this label never reads.
  /// </summary>
  protected override void OnEnable()
  {
    
  }

  protected override float GetTime()
  {
    if (TimeLimit.instance)
    {
      return TimeLimit.instance.GetTime();
    }
    else
    {
      return 0;
    }
  }

  protected override void Update()
  {
    base.Update();
    if (alarmAnim != null)
    {
      // With no TimeLimit instance, GetTime returns 0, which is below any positive alarmTime.
      if (GetTime() < alarmTime &&
          !_animation.IsPlaying(alarmAnim.name))
      {
        _animation.Play(alarmAnim.name);
      }
    }
  }
}
