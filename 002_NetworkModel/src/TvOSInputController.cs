/*
 * Moves UI focus with a gamepad. It gathers the TvOSNavigation children, filtered by joystick, and
 * tracks the selected one. Stick or cross input moves focus to the nearest active navigation
 * inside a cone that widens step by step, a button release clicks the selection, and TvOSControl
 * is told where to place its highlight. A timer allows at most one move per FREEZ seconds.
 * SetFirstActiveControl waits two frames before choosing a first selection, and ResetController
 * clears the selection and the cached list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TvOSInputController : UIInputEnable
{
    /// <summary>
    /// Invoked once in Start, only when the controller is valid, then cleared, so handlers added
    /// afterwards never run.
    /// </summary>
    public event Action initHandler;

    /// <summary>
    /// Minimum unscaled seconds between two moves.
    /// </summary>
    public const float FREEZ = 0.25f;
    public Joystick.JoysicId joystickType = Joystick.JoysicId.All;

    private List<TvOSNavigation> _navigationList;

    protected List<TvOSNavigation> navigationList
    {
        get
        {
            // The list is rebuilt on first use or when any cached entry has been destroyed, and
            // inactive children are included. With a specific joystickType, only navigations with
            // exactly that type are kept, so navigations set to All are left out.
            if (_navigationList == null || _navigationList.Exists(n => n == null))
            {
                var list = new List<TvOSNavigation>(GetComponentsInChildren<TvOSNavigation>(true));

                if (joystickType != Joystick.JoysicId.All)
                {
                    if (list != null)
                    {
                        _navigationList = new List<TvOSNavigation>();

                        foreach (var tvosNavigato in list)
                        {
                            if (tvosNavigato.joystickType == joystickType)
                            {
                                _navigationList.Add(tvosNavigato);
                            }
                        }
                    }
                }
                else
                {
                    _navigationList = list;
                }
            }

            return _navigationList;
        }
    }

    public TvOSNavigation selected { get; private set; }

    private TvOSControl _tvOSControl;
    protected TvOSControl tvOSControl => _tvOSControl;

    private float _timer;

    /// <summary>
    /// Valid only when at least one navigation was found.
    /// </summary>
    protected bool isValid => navigationList != null && navigationList.Count > 0;

    public KeyCode keyClick
    {
        get
        {
            // All keeps the generic button 0; the two specific ids map to that joystick's button
            // 0.
            KeyCode keyCode = KeyCode.JoystickButton0;

            switch (joystickType)
            {
                case Joystick.JoysicId.Joysic1:
                    keyCode = KeyCode.Joystick1Button0;
                    break;
                case Joystick.JoysicId.Joysic2:
                    keyCode = KeyCode.Joystick2Button0;
                    break;
            }

            return keyCode;
        }
    }

    public float GetTimer()
    {
        return _timer;
    }

    public void ResetTimer()
    {
        _timer = 0;
    }

    private void Start()
    {
        if (isValid)
        {
            if (tvOSControl == null)
            {
                SetTvOSControl(TvOSControl.Instance);
            }

            if (initHandler != null)
            {
                initHandler();
                initHandler = null;
            }
        }
        else
        {
            // A controller with no navigations removes itself in Start.
            Debug.Log("Destroy TvOSInputController for " + name);
            Destroy(this);
        }
    }

    protected override void Update_Impl()
    {
        // A click fires on button release and goes to the current selection.
        if (Joystick.GetKeyUp(keyClick))
        {
            if(selected != null)
                selected.Click();
        }

        float horizontal = GetHorizontal();
        float vertical = GetVertical();

        // Uses unscaled time, so moves work while the game is paused. After a move the timer
        // restarts at 0, and the next move needs more than 0.25 s and more than 0.6 on either
        // axis.
        if (_timer > FREEZ)
        {
            if (Mathf.Abs(horizontal) > 0.6f || Mathf.Abs(vertical) > 0.6f)
            {
                Vector3 dir = new Vector3(horizontal, vertical);

                var next = GetNextNavigation(selected, dir);
                if (next != null)
                {
                    Select(next);

                    _timer = 0;
                }
            }
        }

        // Advances every frame, with or without input.
        _timer += Time.unscaledDeltaTime;
    }

    public float GetHorizontal()
    {
        // Stick and cross are added, so the sum can go past 1 when both are used.
        return Joystick.GetAxis(UIAxesList.AxesName.LeftStickHorizontal, joystickType, Joystick.JoysticType.All)
               + Joystick.GetAxis(UIAxesList.AxesName.CrossHorizontal, joystickType, Joystick.JoysticType.All);
    }
    
    public float GetVertical()
    {
        return Joystick.GetAxis(UIAxesList.AxesName.LeftStickVertical, joystickType, Joystick.JoysticType.All)
               + Joystick.GetAxis(UIAxesList.AxesName.CrossVertical, joystickType, Joystick.JoysticType.All);
    }

    public void SetTvOSControl(TvOSControl control)
    {
        if (control == null)
        {
            Debug.LogWarning(name + ". TvOSControl is null", this);
        }
        _tvOSControl = control;
    }

    private IEnumerator WaitAndSelectFirstActive()
    {
        yield return null;

        yield return null;

        // Clearing the cache makes the list rebuild from the children as they are two frames
        // later.
        _navigationList = null;

        if (isValid)
        {
            // Priority goes to an active navigation marked selectedOnStart, then an active one
            // already flagged selected, then any active one, then the first entry even if it is
            // inactive.
            var newSelected = navigationList.Find(n => n.selectedOnStart && n.isActiveNavigation);
            if (newSelected == null)
            {
                newSelected = navigationList.Find(n => n.selected && n.isActiveNavigation);

                if (newSelected == null)
                {
                    newSelected = navigationList.Find(n => n.isActiveNavigation);
                }

                if (newSelected == null)
                {
                    newSelected = navigationList[0];
                }
            }

            // Skips selecting when ResetController has marked the controller reset, and clears the
            // mark either way.
            if (!_reseted)
            {
                Select(newSelected, false);
            }

            _reseted = false;
        }
    }

    public void Select(TvOSNavigation next, bool withTween = true)
    {
        // A null target is ignored and leaves the selection as it was.
        if (next != null)
        {
            // Clears UICamera's selected object so the two selection systems do not both hold
            // focus.
            UICamera.selectedObject = null;

            if (selected != null)
            {
                // Deselecting the old navigation also clears its isFixed.
                selected.selected = false;
            }

            selected = next;
            selected.selected = true;

            if (tvOSControl)
            {
                tvOSControl.SetPosition(selected, withTween);
            }
            else
            {
                Debug.LogError(name + ". TvOSControl is null!");
            }
        }
    }

    public void Select(GameObject parentGO, bool withTween = true)
    {
        Select(parentGO.GetComponentInChildren<TvOSNavigation>(true), withTween);
    }

    public void Select(UIButton parentBtn, bool withTween = true)
    {
        Select(parentBtn.GetComponentInChildren<TvOSNavigation>(true), withTween);
    }

    public void SetFirstActiveControl()
    {
        _reseted = false;

        StopAllCoroutines();

        StartCoroutine(WaitAndSelectFirstActive());
    }

    private bool _reseted = false;
    public void ResetController()
    {
        // This call uses tvOSControl without checking it, so tvOSControl must be set first.
        _reseted = true;

        StopAllCoroutines();

        if (selected != null)
        {
            selected.selected = false;
        }

        selected = null;
        _navigationList = null;

        tvOSControl.ResetPosition();
    }

    protected TvOSNavigation GetNextNavigation(TvOSNavigation current, Vector3 direction)
    {
        // With nothing selected, starts the first-active selection and returns null, so no move
        // happens this frame.
        if (current == null)
        {
            Debug.LogError(name + "  current is null!");
            SetFirstActiveControl();
            return null;
        }

        // A fixed navigation blocks all directional moves until it is clicked again or deselected.
        if (current != null && current.isFixed)
        {
            return null;
        }

        var next = Get(selected, direction);
        return next;
    }

    protected TvOSNavigation Get(TvOSNavigation current, Vector3 myDir)
    {
        // Tries cone thresholds of about 0.98, 0.83 and 0.68 in turn and stops at the first one
        // that finds a target.
        float maxDot = 0.98f;

        TvOSNavigation result = null;
        while (maxDot > 0.6f && result == null)
        {
            result = Get_impl(current, myDir, maxDot);
            maxDot -= 0.15f;
        }

        return result;
    }

    protected TvOSNavigation Get_impl(TvOSNavigation current, Vector3 myDir, float maxDot)
    {
        var t = current.transform;
        // Turns the input from the current navigation's local space into world space. Scale is
        // ignored, so the input's length is kept. With input (0.7, 0), a target straight to the
        // right gives a dot of 0.7, which only passes at the 0.68 step; a full 1.0 passes at 0.98.
        myDir = t.TransformDirection(myDir);
        var currentCenter = GetCenter(current);

        float minDistance = float.MaxValue;
        TvOSNavigation result = null;

        for (int i = 0; i < navigationList.Count; i++)
        {
            var nav = navigationList[i];

            if (nav == current)
            {
                continue;
            }

            // Each navigation's parent must exist, be a visible widget and have input enabled.
            var panelGO = nav.transform.parent.gameObject;

            if (!NGUITools.IsVisibleWidget(panelGO))
            {
                continue;
            }

            if (!nav.isActiveNavigation)
            {
                continue;
            }

            Vector3 d = GetCenter(nav) - currentCenter;

            float dot = Vector3.Dot(myDir, d.normalized);
            if (dot < maxDot)
            {
                continue;
            }

            var sqrMag = d.sqrMagnitude;

            // Keeps the nearest navigation by squared distance. A tie replaces the earlier one, so
            // the later entry in the list wins.
            if (sqrMag > minDistance)
                continue;

            result = nav;
            minDistance = sqrMag;
        }

        return result;
    }

    protected static Vector3 GetCenter(TvOSNavigation navigation)
    {
        var widget = navigation.widget;
        if (widget != null)
        {
            Vector3[] corners = widget.worldCorners;
            // Corners 0 and 2 are opposite, so their midpoint is the widget centre; without a
            // widget the transform position is used.
            return (corners[0] + corners[2]) * 0.5f;
        }
        return navigation.transform.position;
    }
}
