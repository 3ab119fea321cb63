/*
 * A level-up screen. When pushed, it takes all pending rewards from Fame, shows the new level, the
 * summed premium reward and the gas tank, plays a random sound and logs a NewLevel event. The next
 * button pops it off the screen stack.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class NewFameLevel : IScreen
{

  [SerializeField]
  private UILabel newLevelLabel;

  [SerializeField]
  private UILabel premiumRewardLabel;

  [SerializeField]
  private UIButton nextButton;

  [SerializeField]
  private UILabel fullTankLabel;

  public List<AudioClip> sounds;

  void Awake() {
    nextButton.onClick.Add(new EventDelegate(() =>
    {
      ScreenController.instance.PopScreen(1u);
    }));
  }

  void PlaySounds()
  {
    if (sounds != null && sounds.Count > 0 && Settings.Instance.soundEnabled)
    {
      // Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
      // Count - 1. A new AudioSource is added on every call.
      var audioClip = sounds[UnityEngine.Random.Range(0, sounds.Count)];
      var source = gameObject.AddComponent<AudioSource>();
      source.clip = audioClip;
      source.volume = 1;
      source.pitch = 1;
      source.Play();
    }
  }

  void AddReward()
  {
    List<Reward> rewards = Fame.instance.TakeAllRewards();
    Reward reward = Reward.GetSumReward(rewards);
    newLevelLabel.text = Fame.instance.level.ToString();
    premiumRewardLabel.text = reward.premium.ToString();
    var gas = InfoCarData.instance.gasData;
    // The label shows the larger of the current amount and maxGasAmount, so 3 out of 10 is shown
    // as 10/10.
    var amount = Mathf.Max(gas.GetAmountInt(), gas.maxGasAmount);
    fullTankLabel.text = String.Format("{0}/{1}", amount, gas.maxGasAmount);
  }

  static EventDelegate.Callback bic;

  public override void OnPush()
  {
    AddReward();
    PlaySounds();
    GSGroupGameEvents.LogEvent("NewLevel",true);
  }
}
