/*
 * Merges slow-motion requests from many callers into one global time scale. Each caller key holds
 * a requested scale. The smallest request, capped at 1, drives Time.timeScale and a proportionally
 * scaled fixedDeltaTime. A hidden manager object is created lazily by Set, Force or
 * ForceDeactivate, capturing the fixed step at that moment. Split-screen mode ignores most calls,
 * and ForceDeactivate pins time to normal until it is cleared.
 */
using System.Collections.Generic;
using UnityEngine;

public class SloMoManager : MonoBehaviour
{
    static SloMoManager instance;

    bool   forcedDeactivate;
    Dictionary<object, float> slomos = new Dictionary<object, float>();
    float  current = 1.0f;

    /// <summary>
    /// This fallback fixed step is replaced by Time.fixedDeltaTime whenever the manager is created.
    /// </summary>
    float defaultFixed = 0.016f;
    
    /// <summary>
    /// Returns false with a scale of 0 when there is no manager or no entry for this component.
    /// </summary>
    public static bool Get(Component c, out float timeScale)
    {
        if(instance != null && instance.slomos.ContainsKey(c)){
            timeScale = instance.slomos[c];
            return true;
        }else{
            timeScale = 0;
            return false;
        }
    }
    
    public static void Set(object c, float timeScale, bool forceForSplit = false)
    {
        //SloMo skips in split screen
        if (!forceForSplit && Settings.SplitScreen)
        {
            return;
        }
        
        if (instance == null)
        {
            instance = new GameObject("__SloMoManager").AddComponent<SloMoManager>();
            instance.defaultFixed = Time.fixedDeltaTime;
        }

        instance.slomos[c] = timeScale;
        instance.SetTimeScale();
    }

    public static void Force(float ts)
    {
        if (Settings.SplitScreen)
        {
            return;
        }

        if(instance == null){
            instance = new GameObject("__SloMoManager").AddComponent<SloMoManager>();
            instance.defaultFixed = Time.fixedDeltaTime;
        }
        // Force bypasses the request table: it neither stores nor clears entries, so a later Set
        // or successful Reset recomputes from the table and replaces this scale.
        if(instance.forcedDeactivate) return;
        
        Time.fixedDeltaTime = instance.defaultFixed * ts;
        Time.timeScale = ts;
        instance.current = ts;
            Race.UpdatePitch();
    }

    public static void ForceDeactivate(bool state = true)
    {
        if (Settings.SplitScreen)
        {
            return;
        }
        
        if(instance == null){
            instance = new GameObject("__SloMoManager").AddComponent<SloMoManager>();
            instance.defaultFixed = Time.fixedDeltaTime;
        }
        // Clearing the flag restores no slow motion; the table is applied again only on the next
        // Set or successful Reset.
        instance.forcedDeactivate = state;
        if(state){
            Time.timeScale = 1;
            Time.fixedDeltaTime = instance.defaultFixed;
            Race.UpdatePitch();
        }
    }

    /// <summary>
    /// Unlike the other calls, this one runs in split screen and regardless of the
    /// forced-deactivate flag.
    /// </summary>
    public static void ResetAll()
    {
        if (instance == null)
        {
            return;
        }

        instance.slomos.Clear();
        Time.timeScale = 1.0f;
        Time.fixedDeltaTime = instance.defaultFixed;
        Race.UpdatePitch();
    }

    public static void Reset(object c, bool forceForSplit = false)
    {
        //SloMo skips in split screen
        if (!forceForSplit && Settings.SplitScreen)
        {
            return;
        }
        
        if(instance == null) return;
        
        bool removed = instance.slomos.Remove(c);
        if(removed){
            instance.SetTimeScale();
        }
    }


    void SetTimeScale()
    {
        if(instance.forcedDeactivate) return;
        // Starting at 1 caps the result. For example, requests of 0.5 and 0.25 give 0.25, and a
        // 0.02 fixed step becomes 0.005; an empty table gives 1.
        float mTS = 1.0f;
        foreach(float ts in slomos.Values)
            mTS = Mathf.Min(mTS, ts);
        
        Time.fixedDeltaTime = defaultFixed * mTS;
        Time.timeScale = mTS;
        current = mTS;

        Race.UpdatePitch();
    }

    void OnDestroy()
    {
        if(current < 1.0f){
            Time.fixedDeltaTime = defaultFixed;
            Time.timeScale = 1.0f;
            Race.UpdatePitch();
            slomos.Clear();
        }
        instance = null;
    }
}
