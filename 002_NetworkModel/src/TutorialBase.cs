/*
 * Base for tutorial behaviours. Enabling the object starts the overridable Activate coroutine, and
 * disabling it stops all coroutines this behaviour started, so re-enabling runs Activate again
 * from its start. The static helpers are coroutines that wait one frame and then poll each frame
 * until a screen, stage or race condition holds; there are also queries on shown tips. IsScreen<T>
 * shares a static cache with ClearScreensCache, keyed by the current screen's instance ID and the
 * component type.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialBase : MonoBehaviour
{
    protected void OnEnable()
    {
        StartCoroutine(Activate());
    }

    protected virtual IEnumerator Activate()
    {
        yield break;
    }

    protected void OnDisable()
    {
        StopAllCoroutines();
    }

    protected static bool TipWasShowed(MenuTips.TipType tipType)
    {
        return Career.TipWasShowed(tipType);
    }

    protected static bool TipWasShowed(string tipTypeStr)
    {
        return Career.TipWasShowed(tipTypeStr);
    }

    protected static int TipShowedCount(MenuTips.TipType tipType)
    {
        return TipShowedCount(tipType.ToString());
    }

    /// <summary>
    /// Counts each matching entry, so a tip recorded twice counts as 2; TutorialBurnout uses this
    /// to count repeated successes.
    /// </summary>
    protected static int TipShowedCount(string tipTypeStr)
    {
        var count = 0;
        foreach (var tip in Settings.Instance.profile.CareerData.TipsShowed)
        {
            if (tip == tipTypeStr)
                count++;
        }

        return count;
    }

    public static IEnumerator WaitForScreen(string screenName)
    {
        // The first yield always spends one frame before the condition is checked, even when it
        // already holds.
        yield return null;
        while (!IsScreen(screenName))
        {
            yield return null;
        }
    }

    public static IEnumerator WaitForAnotherScreen(string screenName)
    {
        yield return null;
        while (IsScreen(screenName))
        {
            yield return null;
        }
    }

    public static IEnumerator WaitForScreen<T>() where T : IScreen
    {
        yield return null;
        while (!IsScreen<T>())
        {
            yield return null;
        }
    }

    public static IEnumerator WaitForScreenOrRace<T>() where T : IScreen
    {
        yield return null;
        // Ends as soon as either a race is running or the screen of type T is current.
        while (!Race.IsRace() && !IsScreen<T>())
        {
            yield return null;
        }
    }

    public static bool IsScreen(string screenName)
    {
        return ScreenController.instance != null && ScreenController.instance.currentScreen == screenName;
    }

    private static Dictionary<int, Dictionary<System.Type, bool>> cache = new Dictionary<int, Dictionary<System.Type, bool>>();

    public static void ClearScreensCache()
    {
        cache.Clear();
    }
    
    /// <summary>
    /// Caches, per screen instance, whether the current screen has a T component; a component added
    /// to that screen later is not seen until ClearScreensCache runs or ScreenController is gone.
    /// </summary>
    public static bool IsScreen<T>() where T : IScreen
    {
        // With no ScreenController, the cache is emptied and the answer is false.
        if (!ScreenController.instance)
        {
            if (cache.Count > 0)
                cache.Clear();
            return false;
        }

        var current = ScreenController.instance.current;
        if (!current)
        {
            return false;
        }
        
        var id = current.GetInstanceID();

        if (!cache.ContainsKey(id))
        {
            cache.Add(id, new Dictionary<System.Type, bool>());
        }

        var type = typeof(T);
        if (!cache[id].ContainsKey(type))
        {
            cache[id].Add(type, current.GetComponent<T>() != null);
        }

        return cache[id][type];
    }

    public static bool IsAnotherScreen<T>() where T : IScreen
    {
        return !IsScreen<T>();
    }

    public static IEnumerator WaitForAnotherScreen<T>() where T : IScreen
    {
        yield return null;
        while (!IsAnotherScreen<T>())
        {
            yield return null;
        }
    }

    protected static IEnumerator WaitForScreenActive<T>() where T : IScreen
    {
        yield return null;

        T screen = default(T);
        // Fetches the screen again every frame, since it may not exist yet, and ends once it
        // exists and its GameObject is active.
        while (screen == null || !screen.gameObject.activeSelf)
        {
            yield return null;
            if (ScreenController.instance)
            {
                screen = ScreenController.instance.GetScreen<T>();
            }
        }
    } 
    
    protected static IEnumerator WaitForStage<T>() where T : StageBase
    {
        yield return null;
        // Also keeps waiting during a test race, so stages seen there do not end the wait.
        while (!StagesManager.instance ||
               StagesManager.CurrentStages().Find(st => st is T) == null ||
               Race.IsTestRace())
        {
            yield return null;
        }
    }
    
    protected static IEnumerator WaitForNotStage<T>() where T : StageBase
    {
        yield return null;
        while (!StagesManager.instance ||
               StagesManager.CurrentStages().Find(st => st is T) != null ||
               Race.IsTestRace())
            yield return null;
    }

    protected static IEnumerator SelectControlOnScreenTVOS(IScreen screen, GameObject control)
    {
        yield return null;

        // Stops the screen mediator's coroutines before turning TV input on, resetting it, and
        // selecting the TvOSNavigation found in the control's children, inactive ones included.
        var mediator = screen.GetComponent<TvOSScreenMediator>();
        mediator.StopAllCoroutines();

        var tvInput = screen.GetComponent<TvOSInputController>();
        tvInput.enableInput = true;
        tvInput.ResetController();
        TvOSControl.Instance.SetActive(true);
        tvInput.Select(control.GetComponentInChildren<TvOSNavigation>(true), true);
    }

    protected static IEnumerator SelectControlOnScreenTVOS(IScreen screen, UIButton button)
    {
        yield return SelectControlOnScreenTVOS(screen, button.gameObject);
    }
}
