/*
 * Shows a disconnect screen whose retry button calls the static OnRetryClick action assigned by
 * other code. The click does nothing while that action is null.
 */
using System;
using UnityEngine;

public class GSDisconnectScreen : IScreen
{
    [SerializeField] private UIButton buttonRetry;

    public static Action OnRetryClick;
    public static Action OnSwitchUserClick;

    private void Start()
    {
        buttonRetry.AddOnClick(new EventDelegate(ButtonRetryClick));
    }

    private void ButtonSwitchAccountClick()
    {
        if (OnSwitchUserClick != null)
        {
            OnSwitchUserClick();
        }
    }

    private void ButtonRetryClick()
    {
        if (OnRetryClick != null)
        {
            OnRetryClick();
        }
    }
}
