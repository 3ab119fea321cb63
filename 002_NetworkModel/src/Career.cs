/*
 * Keeps one persistent career object and exposes static helpers that read chapter, mode progress
 * and tip state from the current profile's CareerData. Its child objects represent tutorial steps.
 * They are restarted when the profile changes and can be shut down all at once, with every tip
 * marked as shown and saved.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Career : MonoBehaviour
{
    public static Career instance;
    /// <summary>
    /// Uses the weak settings handle, so it returns 1 when no Settings exists. Otherwise it returns
    /// the current chapter, never less than 1.
    /// </summary>
    public static int currentChapter
    {
        get {
                Settings Instance = Settings.WeakInstance;

                if (Instance)
                    return Mathf.Max(1, Instance.profile.CareerData.CurrentChapter.Chapter);

                return 1;

        }
    }

    public static int maxChapter
    {
        get{ return Mathf.Max(1, Settings.Instance.profile.CareerData.CurrentChapter.MaxChapter); }
    }

    public static bool upgradeActive
    {
        get{ return TipWasShowed(MenuTips.TipType.ResultScreenUpgradeButton) ||
            CheatMenu.unlockAll; }
    }

    /// <summary>
    /// Indexes progress by the mode's enum value; a mode beyond the stored list gives "unk" here
    /// and 0 in CurrentProgressI.
    /// </summary>
    public static string CurrentProgress(LevelsSequence.RaceEventMode progress)
    {
        var cp = Settings.Instance.profile.CareerData.CurrentChapter.ModeProgress;
        return cp.Count <= (int) progress ? "unk" : cp[(int) progress].ToString();
    }

    public static int CurrentProgressI(LevelsSequence.RaceEventMode progress)
    {
        var cp = Settings.Instance.profile.CareerData.CurrentChapter.ModeProgress;
        return cp.Count <= (int)progress ? 0 : cp[(int)progress];
    }

    /// <summary>
    /// The first instance survives scene loads; any later copy destroys its whole GameObject.
    /// </summary>
    void Awake()
    {
        if (instance)
        {
            Destroy(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            instance = this;
        }
    }

    void Start()
    {
        Settings.Instance.OnProfileChanged += Restart;
    }

    /// <summary>
    /// Turning each active child off and on again runs its OnDisable/OnEnable, so it re-reads the
    /// newly loaded profile. Inactive children stay inactive.
    /// </summary>
    public void Restart ()
    {
        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject c = transform.GetChild(i).gameObject;
            
            if (c.activeSelf)
            {
                c.SetActive(false);
                c.SetActive(true);
            }
        }
    }

  public void StopAllTutorials()
  {
    for (int i = 0; i < transform.childCount; i++)
    {
      transform.GetChild(i).gameObject.SetActive(false);
    }

    // Adds every TipType name to the shown set, so TipWasShowed returns true for all tips from
    // then on.
    string[] tips = Enum.GetNames(typeof(MenuTips.TipType));
    foreach (string t in tips)
    {
      Settings.Instance.profile.CareerData.TipsShowed.Add(t);
    }
    
    if (ScreenController.instance)
    {
      var screen = ScreenController.instance.GetScreen<MenuTips>(true);
      
      // Pops the tips screen only if it is on top, removes it from the stack anyway, then
      // re-enables input on whichever screen is now current.
      if (ScreenController.instance.currentScreen == screen.name)
        ScreenController.instance.PopScreen();
      
      ScreenController.instance.RemoveScreenFromStack<MenuTips>();
      
      var curr = ScreenController.instance.current;
      if (curr)
        curr.GetComponent<ScreenController.ScreenInput>().inputAccept = true;
    }
    
    Settings.Instance.SaveProfile();
  }

  /// <summary>
  /// Caches each enum's string form so repeated tip checks reuse one string instead of calling
  /// ToString every time.
  /// </summary>
  private static Dictionary<MenuTips.TipType, string> _cachedTipsStrings = new Dictionary<MenuTips.TipType, string>();

  public static bool TipWasShowed(MenuTips.TipType tip)
  {
    string tipString = null;

    if (!_cachedTipsStrings.TryGetValue(tip, out tipString))
    {
      tipString = tip.ToString();
      _cachedTipsStrings.Add(tip, tipString);
    }

    return TipWasShowed(tipString);
  }


  public static bool TipWasShowed(string tipTypeStr)
    {
        if (instance)
            return TipWasShowedImpl(Settings.Instance.profile, tipTypeStr);

        return true; // skip tips during tests
    }

  public static bool TipWasShowedImpl(NetworkModel.Profile profile, string tipTypeStr)
  {
    return profile.CareerData.TipsShowed.Contains(tipTypeStr);
  }
}
