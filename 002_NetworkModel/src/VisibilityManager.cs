/*
 * Decides which spline ranges are visible in the zone the player is in. Awake turns the serialized
 * zones into a lookup keyed by zone object. Update watches the two impostor groups of
 * activateByImpostor and, when the pair changes, sets current to the matching zone or to the merge
 * of both zones, then notifies the listeners. The queries read current, and a null current means
 * everything is visible.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class VisibilityManager : MonoBehaviour
{
    /// <summary>
    /// The bounds are inclusive on both ends, as the check in IsVisibleInCurrentZone shows.
    /// </summary>
    [System.Serializable]
    public class FromTo
    {
        public float from;
        public float to;

        public static FromTo Create(float from, float to)
        {
            return new FromTo { from = from, to = to };
        }
    }

    [System.Serializable]
    public class VisibilityPart
    {
        public CachedSpline spline;
        public List<FromTo> visibilityRanges = new List<FromTo>();
    }

    [System.Serializable]
    public class VizibilityZone
    {
        public GameObject zone;
        public List<VisibilityPart> parts = new List<VisibilityPart>();
    }

    [SerializeField]
    public List<VizibilityZone> zones = new List<VizibilityZone>();

    public bool debugDisable = false;
    public bool drawGizmoRegions = false;
    public GameObject gizmoDrawGroup;
    public ImpostorManager activateByImpostor;
    public CachedSpline splineFilter;

    public static VisibilityManager Instance
    {
        get;
        private set;
    }

    /// <summary>
    /// Last pair of impostor groups seen; current is only rebuilt when this pair changes.
    /// </summary>
    private GameObject[] prevActivators = new GameObject[2];
    private Dictionary<GameObject, Dictionary<CachedSpline, List<FromTo>>> runtimeZones = new Dictionary<GameObject, Dictionary<CachedSpline, List<FromTo>>>();
    private Dictionary<CachedSpline, List<FromTo>> current;
    private List<Action> onZoneChangeListeners = new List<Action>();

    public void AddChangeListener(Action onZoneChange)
    {
        onZoneChangeListeners.Add(onZoneChange);
    }

    public void RemChangeListener(Action onZoneChange)
    {
        onZoneChangeListeners.Remove(onZoneChange);
    }

    void Awake ()
    {
        var hasErrors = false;
        foreach(var z in zones)
        {
            Dictionary<CachedSpline, List<FromTo>> newz = new Dictionary<CachedSpline, List<FromTo>>();
            foreach (var p in z.parts)
            {
                // A spline listed twice in one zone keeps its later ranges, and the list is stored
                // by reference, not copied.
                newz[p.spline] = p.visibilityRanges;
            }
            if (z.zone != null)
            {
                // A zone object listed twice keeps only its later entry.
                runtimeZones[z.zone] = newz;
            } else
            {
                hasErrors = true;
            }
        }

        Instance = this;

        if (hasErrors)
        {
            UnityEngine.Debug.LogWarning("<null> zone detected, please check your VisibilityManager");
        }
    }

    void OnDestroy()
    {
        // Only clears the instance if no newer manager has replaced it.
        if (Instance == this)
        {
            Instance = null;
        }
    }

    /// <summary>
    /// Shared full-range list returned when no zone is active; changing it would change every later
    /// such result.
    /// </summary>
    List<FromTo> visibleAll = new List<FromTo> { FromTo.Create(0, 1) };

    // Update is called once per frame
    void Update ()
    {
        if (activateByImpostor)
        {
            var acts = activateByImpostor.CurrentImpostorGroups;
            
            // When both groups are null, nothing changes and the last zone stays in effect.
            if (acts[0] || acts[1])
            {
                if (acts[0] != prevActivators[0] || acts[1] != prevActivators[1])
                {
                    prevActivators[0] = acts[0];
                    prevActivators[1] = acts[1];
                    
                    Dictionary<CachedSpline, List<FromTo>> curr1 = null;
                    if (prevActivators[0] != null && !runtimeZones.TryGetValue(prevActivators[0], out curr1))
                    {
                        curr1 = null;
                    }

                    Dictionary<CachedSpline, List<FromTo>> curr2 = null;
                    if (prevActivators[1] != null && !runtimeZones.TryGetValue(prevActivators[1], out curr2))
                    {
                        curr2 = null;
                    }

                    // Equal means both groups map to the same zone or neither has a zone; in the
                    // second case current becomes null and everything counts as visible.
                    if (curr1 == curr2)
                    {
                        current = curr1;
                    }
                    else if (curr1 == null)
                    {
                        current = curr2;
                    }
                    else if (curr2 == null)
                    {
                        current = curr1;
                    }
                    else
                    {
                        // Both zones are merged into new dictionaries and lists, so the stored
                        // zone lists are never changed. A spline in both zones gets the ranges of
                        // the first zone followed by those of the second.
                        current = new Dictionary<CachedSpline, List<FromTo>>(curr1);
                        foreach(var kvp in curr2)
                        {
                            List<FromTo> lst = null;
                            if (current.TryGetValue(kvp.Key, out lst))
                            {
                                List<FromTo> newlst = new List<FromTo>(lst);
                                newlst.AddRange(kvp.Value);
                                current[kvp.Key] = newlst;
                            } else
                            {
                                current.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }

                    // Listeners run only after current has been updated, so they read the new
                    // state.
                    foreach (var listener in onZoneChangeListeners)
                    {
                        listener.Invoke();
                    }
                }
            }
        }
    }

    public bool IsVisibleInCurrentZone(CachedSpline spline, float position)
    {
        if (current == null)
        {
            return true;
        }

        List<FromTo> ranges;
        if (!current.TryGetValue(spline, out ranges))
        {
            // With a zone active, a spline the zone does not list is hidden everywhere.
            return false;
        }

        // With ranges [0, 0.3] and [0.6, 1], position 0.45 is hidden and 0.3 is visible.
        foreach(var range in ranges)
        {
            if (range.from <= position && position <= range.to)
            {
                return true;
            }
        }

        return false;
    }

    public List<FromTo> GetVisibility(CachedSpline spline)
    {
        if (current == null)
        {
            return visibleAll;
        }

        List<FromTo> ranges;
        if (!current.TryGetValue(spline, out ranges))
        {
            // Returns null for a spline the active zone does not list, so callers must handle null
            // as well as a list.
            return null;
        }

        return ranges;
    }
}
