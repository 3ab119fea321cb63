/*
 * A modal message screen with a text, an optional title and one button. The static ShowDialog
 * fetches the screen from ScreenController, fills it in and pushes it. Clicking the button pops
 * the screen and then runs the stored delegate.
 */
using UnityEngine;
using System;

public class CongratDialog : IScreen
{
	public UILabel  label;
    public UILabel  title;
    public UIButton button;
    
    [NonSerialized]
    public EventDelegate    eventDelegate;

    void OnEnable()
    {
		// Clearing first stops repeated enables from stacking click handlers.
		button.onClick.Clear();
        button.onClick.Add(new EventDelegate(OnClick));
    }
    
    void OnClick()
    {
        // The screen is popped before the callback runs, so the callback can push another screen
        // on top.
        ScreenController.instance.PopScreen();
        if(eventDelegate != null)
        {
            eventDelegate.Execute();
        }
    }
    
    public static void ShowDialog(string text, EventDelegate.Callback callback)
    {
        ShowDialog(text, new EventDelegate(callback), null);
    }

    public static void ShowDialog(string text, EventDelegate del = null, string title = null)
    {
        var obj = ScreenController.instance.GetScreen<CongratDialog>(checkLazy: true);

        obj.label.text      = text;
        obj.eventDelegate   = del;
        // A null title leaves whatever title the screen last showed.
        if(title != null)
        {
            obj.title.text  = title;
        }
        ScreenController.instance.PushScreen((obj.name));
    }
    
    /// <summary>
    /// Changes the text of the dialog screen without pushing it.
    /// </summary>
    public static void UpdateText(string text)
    {
        var obj = ScreenController.instance.GetScreen<CongratDialog>(checkLazy: true);
        obj.label.text      = text;
    }
}
