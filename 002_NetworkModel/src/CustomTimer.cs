/*
 * Shows the countdown of the shared timer of the chosen type from TimerEventsContainer. It
 * switches between a countdown root, a completed object, and an online-check object, which is used
 * when the time has run out but the timer is not marked completed. OnComplete is raised at most
 * once per start, and Init(long) restarts the timer and allows it to fire again.
 */
using System;
using UnityEngine;

public class CustomTimer : MonoBehaviour
{
    public TimerEvents type;

    [SerializeField]
    private GameObject timerRoot;
    [SerializeField]
    private GameObject timerCompleteGO;
    [SerializeField]
    private GameObject onlineCheckNeeded;
    [SerializeField]
    private UILabel secLabel;

    [SerializeField]
    private UILabel minLabel;

    [SerializeField]
    private UILabel hourLabel;

    [SerializeField]
    private UILabel dayLabel;

    private TimerEventsContainer.TimerAction _timerAction;

    /// <summary>
    /// Keeps OnComplete to one call per run. Init(long) clears it.
    /// </summary>
    private bool _send;

    public bool IsNull
    {
        get
        {
            return _timerAction == null;
        }
    }

    public bool IsActive
    {
        get
        {
            return !IsNull && !_timerAction.completed;
        }
    }

    public bool IsCompleted
    {
        get
        {
            return !IsNull && _timerAction.completed;
        }
    }

    public event Action OnComplete;

    private void Awake()
    {
        Init();
    }

    /// <summary>
    /// Fetches the timer only once, so later calls keep the existing one.
    /// </summary>
    public void Init()
    {
        if (_timerAction == null)
        {
            _timerAction = TimerEventsContainer.Get(type);
        }
    }

    private void Update()
    {
        if (IsNull)
        {
            ShowTimerRoot(false);
        }
        else if (_timerAction.completed)
        {
            ShowTimerRoot(false);
            if (!_send)
            {
                _send = true;
                if (OnComplete != null)
                {
                    OnComplete();
                }
            }
        }
        else if (_timerAction.value <= 0f)
        {
            ShowOnlineRoot();
        }
        else
        {
            // PreemptiveCheck runs every frame before value is read for display.
            _timerAction.PreemptiveCheck();
            TimeSpan timeSpan = TimeSpan.FromSeconds(_timerAction.value);
            ShowTimerRoot(true);
            // With a day label, hours wrap within the day. Without one, total hours are shown. For
            // example, 90000 s shows "01" and "01" with days, or "25" without, and then "00" and
            // "00".
            if (dayLabel)
            {
                dayLabel.text = string.Format("{0:D2}", timeSpan.Days);
                hourLabel.text = string.Format("{0:D2}", timeSpan.Hours);
            }
            else
            {
                hourLabel.text = string.Format("{0:D2}", (int)timeSpan.TotalHours);
            }
            minLabel.text = string.Format("{0:D2}", timeSpan.Minutes);
            secLabel.text = string.Format("{0:D2}", timeSpan.Seconds);
        }
    }

    /// <summary>
    /// Relies on Awake having already fetched the timer.
    /// </summary>
    private void OnEnable()
    {
        _timerAction.Check();
    }

    /// <summary>
    /// Fetches the timer if needed, starts it for the given duration, and allows OnComplete to fire
    /// again.
    /// </summary>
    public void Init(long duration)
    {
        if (_timerAction == null)
        {
            Awake();
        }
        if (_timerAction != null)
        {
            _timerAction.Start(duration);
        }
        _send = false;
    }

    /// <summary>
    /// The completed object is always set opposite to the countdown root, and the online-check
    /// object is hidden.
    /// </summary>
    private void ShowTimerRoot(bool state)
    {
        if (onlineCheckNeeded)
        {
            onlineCheckNeeded.SetActive(false);
        }
        timerRoot.SetActive(state);
        if (timerCompleteGO)
        {
            timerCompleteGO.SetActive(!state);
        }
    }

    private void ShowOnlineRoot()
    {
        if (onlineCheckNeeded)
        {
            onlineCheckNeeded.SetActive(true);
        }
        timerRoot.SetActive(false);
        if (timerCompleteGO)
        {
            timerCompleteGO.SetActive(false);
        }
    }

    /// <summary>
    /// Editor check that the required root and the second, minute and hour labels are assigned.
    /// </summary>
    private void OnValidate()
    {
        timerRoot.MustBeNotNull("timerRoot is null!");
        secLabel.MustBeNotNull("seconds label is nul!");
        minLabel.MustBeNotNull("minutes label is nul!");
        hourLabel.MustBeNotNull("hours label is nul!");
    }
}
