using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps exactly one of a list of NGUI toggles selected. The index follows both clicks on the toggles
/// and calls from code (selected, Select, SelectNext, ...); listeners run whenever it changes. Stepping
/// past either end keeps the selection and raises OnEndOfToggleLoop with that direction.
/// </summary>
public class ToggleSelector : UIInputEnable
{
    public enum Direction
    {
        Left,
        Right
    }

    public List<UIToggle> toggles = new List<UIToggle>();

    /// <summary>The selected toggle's collider is switched off, the others' on.</summary>
    public bool disableCollidersIfSelected;

    public event Action<Direction> OnEndOfToggleLoop;

    [SerializeField] private int _selected;
    private readonly List<EventDelegate.Callback> listeners = new List<EventDelegate.Callback>();
    private readonly Dictionary<UIToggle, EventDelegate> hooked = new Dictionary<UIToggle, EventDelegate>();
    private bool applying;

    public int selected
    {
        get { return _selected; }
        set { Select(value); }
    }

    /// <summary>The selected toggle, or null when the index points at none.</summary>
    public UIToggle current
    {
        get { return _selected >= 0 && _selected < toggles.Count ? toggles[_selected] : null; }
    }

    protected virtual void Awake()
    {
        HookToggles();
    }

    protected virtual void OnEnable()
    {
        RestoreSelection();
    }

    private void LateUpdate()
    {
        // Subclasses may replace the toggle list at any time; new toggles are hooked here.
        HookToggles();
    }

    /// <summary>Adds a callback run after each change of the selection; the same callback is kept once.</summary>
    public void AddListener(EventDelegate.Callback callback)
    {
        if (callback != null && !listeners.Contains(callback))
            listeners.Add(callback);
    }

    public void Select(int idx)
    {
        HookToggles();
        int prev = _selected;
        _selected = idx;
        ApplyToToggles();
        if (prev != _selected)
            Notify();
    }

    /// <summary>Moves to the next usable toggle; at the end the selection stays and OnEndOfToggleLoop(Right) is raised.</summary>
    public void SelectNext()
    {
        Step(1);
    }

    public void SelectPrev()
    {
        Step(-1);
    }

    public void SelectFirstActive()
    {
        int idx = toggles.FindIndex(IsUsable);
        if (idx >= 0)
            Select(idx);
    }

    public void SelectLastActive()
    {
        int idx = toggles.FindLastIndex(IsUsable);
        if (idx >= 0)
            Select(idx);
    }

    /// <summary>Back to the first usable toggle, e.g. when the list behind the toggles changed; the listeners run
    /// even when the index stays, as what it points at may have changed.</summary>
    public void ResetSelector()
    {
        int prev = _selected;
        SelectFirstActive();
        if (prev == _selected)
            Notify();
    }

    /// <summary>
    /// Collects the toggles anew from the active children (after a frame when active, so objects destroyed
    /// this frame are gone), keeps the toggle that is on, then calls onRebuilt.
    /// </summary>
    public void RebuildSelector(Action onRebuilt = null)
    {
        if (gameObject.activeInHierarchy)
            StartCoroutine(Rebuild(onRebuilt));
        else
            RebuildNow(onRebuilt);
    }

    private IEnumerator Rebuild(Action onRebuilt)
    {
        yield return null;
        RebuildNow(onRebuilt);
    }

    private void RebuildNow(Action onRebuilt)
    {
        toggles = new List<UIToggle>(GetComponentsInChildren<UIToggle>(false));
        HookToggles();
        _selected = toggles.FindIndex(t => t.value);
        ApplyToToggles();
        if (onRebuilt != null)
            onRebuilt();
    }

    /// <summary>Puts the toggles back into the state of the kept index (they may have changed while this was off).</summary>
    protected void RestoreSelection()
    {
        HookToggles();
        ApplyToToggles();
    }

    private void Step(int dir)
    {
        for (int i = _selected + dir; i >= 0 && i < toggles.Count; i += dir)
        {
            if (IsUsable(toggles[i]))
            {
                Select(i);
                return;
            }
        }
        if (OnEndOfToggleLoop != null)
            OnEndOfToggleLoop(dir > 0 ? Direction.Right : Direction.Left);
    }

    private static bool IsUsable(UIToggle toggle)
    {
        return toggle != null && toggle.gameObject.activeSelf && toggle.enabled;
    }

    private void HookToggles()
    {
        foreach (var toggle in toggles)
        {
            if (toggle == null || hooked.ContainsKey(toggle))
                continue;
            var t = toggle;
            var del = new EventDelegate(() => OnToggleChanged(t));
            hooked.Add(t, del);
            t.onChange.Add(del);
        }
    }

    private void OnToggleChanged(UIToggle toggle)
    {
        if (applying || !toggle.value)
            return;
        int idx = toggles.IndexOf(toggle);
        if (idx < 0 || idx == _selected)
            return;
        _selected = idx;
        ApplyToToggles();
        Notify();
    }

    private void ApplyToToggles()
    {
        applying = true;
        try
        {
            for (int i = 0; i < toggles.Count; i++)
            {
                var toggle = toggles[i];
                if (toggle == null)
                    continue;
                bool on = i == _selected;
                // A grouped toggle is switched off by switching another of its group on; one left on while it was
                // inactive (off its group's list, e.g. when the selection is set in this object's OnEnable before
                // its children's) is switched off alone.
                if (on || toggle.group == 0)
                    toggle.value = on;
                else if (toggle.value)
                {
                    int group = toggle.group;
                    toggle.group = 0;
                    toggle.value = false;
                    toggle.group = group;
                }
                if (disableCollidersIfSelected)
                {
                    var col = toggle.GetComponent<Collider>();
                    if (col != null)
                        col.enabled = !on;
                }
            }
        }
        finally
        {
            applying = false;
        }
    }

    private void Notify()
    {
        foreach (var listener in listeners.ToArray())
            listener();
    }
}
