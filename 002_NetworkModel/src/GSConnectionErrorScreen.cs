/*
 * Shows an error screen whose buttons only relay to the static OnRetryClick and OnSwitchUserClick
 * actions that other code assigns. A click does nothing while its action is null. The
 * switch-account button is optional and is wired only when assigned.
 */
using System;
using UnityEngine;

public class GSConnectionErrorScreen : IScreen
{
   
    [SerializeField] private UIButton buttonRetry;
    [SerializeField] private UIButton buttonSwitchAccount;
    public static Action OnRetryClick;
    public static Action OnSwitchUserClick;
    
    private void Start()
    {
        buttonRetry.AddOnClick(new EventDelegate(ButtonRetryClick));

        if (buttonSwitchAccount != null)
        {
            buttonSwitchAccount.AddOnClick(new EventDelegate(ButtonSwitchAccountClick));
        }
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
