/*
 * Popup screen that passes the screen area above its bottom widget to a push callback, and shows
 * its close button only after a requested delay.
 */
using System;
using System.Collections;
using UnityEngine;

public class GiftGamingPopup : IScreen
{
    public UIButton closeButton;
    public Action<Rect> screenOnPushAction;
    public Action screenOnCloseAction;
    public UIWidget botUiWidget;
    public UIRoot uiRoot;

    void Start()
    {
        closeButton.AddOnClick(ClosePopup());
        closeButton.SetActiveSafe(false);
    }

    public override void OnPush()
    {
        if (screenOnPushAction != null)
        {
            screenOnPushAction(GetWebViewRect());
        }
        base.OnPush();
    }

    public void ShowCloseButtonAfterDelay(float delay)
    {
        StartCoroutine(ShowCloseButtonAfterDelayAsync(delay));
    }

    /// <summary>
    /// Converts the bottom widget's UI-unit height to pixels. With activeHeight 720 on a 1440-pixel
    /// screen the scale is 0.5, so a 100-unit widget takes 200 pixels and the rect is full width
    /// and 1240 high from the origin.
    /// </summary>
    Rect GetWebViewRect()
    {
        float uiScale = (float)uiRoot.activeHeight / Screen.height;
        float botWidgetHeight = botUiWidget.height / uiScale;

        var result = new Rect(Vector2.zero, new Vector2(Screen.width, Screen.height - botWidgetHeight));

        return result;
    }

    IEnumerator ShowCloseButtonAfterDelayAsync(float delay)
    {
        yield return new WaitForSeconds(delay);
        ShowCloseButton();
    }

    void ShowCloseButton()
    {
        closeButton.SetActiveSafe(true);
    }

    /// <summary>
    /// Runs the close callback, if one is set, before popping one screen.
    /// </summary>
    EventDelegate ClosePopup()
    {
        return new EventDelegate(delegate
        {
            if (screenOnCloseAction != null)
            {
                screenOnCloseAction();
            }
            ScreenController.instance.PopScreen(1u);
        });
    }
}
