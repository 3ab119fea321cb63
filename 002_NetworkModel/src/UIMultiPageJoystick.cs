/*
 * Lets two joystick buttons page a MultiPage left or right, and turns the page when a page's
 * ToggleSelector runs past its end. The pages' UIToggleSelectorJoystick input is switched off when
 * a page change starts and back on when it completes. Swipe buttons are ignored while the
 * MultiPage is animating.
 */
using UnityEngine;

[RequireComponent(typeof(MultiPage))]
public class UIMultiPageJoystick : UIInputEnable
{
    private MultiPage _multiPage;
    [SerializeField] private KeyCode _swipeLeftButton = KeyCode.JoystickButton4;
    [SerializeField] private KeyCode _swipeRightButton = KeyCode.JoystickButton5;

    private void Awake()
    {
        // Keeps a reference assigned beforehand, else takes the required sibling MultiPage.
        if (_multiPage == null)
        {
            _multiPage = GetComponent<MultiPage>();
        }
        _multiPage.OnMapStartChange += OnMapStartChange;
        _multiPage.OnMapChaged += OnMapChaged;
        // Only pages present in Awake that carry a ToggleSelector get the end-of-loop hook.
        foreach (var widget in _multiPage.pages)
        {
            var toggle = widget.GetComponent<ToggleSelector>();
            if (toggle != null)
            {
                toggle.OnEndOfToggleLoop += OnEndOfToggleLoop;
            }
        }
    }

    void OnMapChaged()
    {
        ActivateUIToggleSelectorJoystick(true);
    }

    void OnMapStartChange(int obj)
    {
        ActivateUIToggleSelectorJoystick(false);
    }

    void OnEndOfToggleLoop(ToggleSelector.Direction direction)
    {
        // Direction values other than Left and Right do nothing.
        switch (direction)
        {
            case ToggleSelector.Direction.Left:
                _multiPage.SwipeLeft();
                break;
            case ToggleSelector.Direction.Right:
                _multiPage.SwipeRight();
                break;
        }
    }

    void ActivateUIToggleSelectorJoystick(bool activate)
    {
        foreach (var widget in _multiPage.pages)
        {
            var toggle = widget.GetComponent<UIToggleSelectorJoystick>();
            if (toggle)
            {
                toggle.enableInput = activate;
            }
        }
    }

    protected override void Update_Impl()
    {
        if (_multiPage.isAnimated)
        {
            return;
        }

        // If both buttons go down in the same frame, only the left swipe happens.
        if (Joystick.GetKeyDown(_swipeLeftButton))
        {
            _multiPage.SwipeLeft();
        }
        else if (Joystick.GetKeyDown(_swipeRightButton))
        {
            _multiPage.SwipeRight();
        }
    }
}
