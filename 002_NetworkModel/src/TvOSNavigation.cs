/*
 * Marks one spot the gamepad controller can focus. It holds the selected flag and a fix toggle,
 * allows input only while its parent is enabled in ScreenController.ScreenInput, and forwards
 * clicks to the parent as an OnClick message. Its own widget is made transparent in Awake and is
 * used only for size and centre.
 */
using UnityEngine;

public class TvOSNavigation : MonoBehaviour
{
    [SerializeField]
    public bool selectedOnStart;

    [SerializeField]
    public bool fixInputControllerOnClick;

    public Joystick.JoysicId joystickType = Joystick.JoysicId.All;

    private bool _selected;
    public bool selected
    {
        get
        {
            return _selected;
        }
        set
        {
            // Deselecting always clears isFixed, so a fixed navigation cannot stay locked after
            // focus leaves it.
            if (!value)
            {
                isFixed = false;
            }

            _selected = value;
        }
    }

    public int width
    {
        get
        {
            return widget.width;
        }
    }

    public int height
    {
        get
        {
            return widget.height;
        }
    }

    public bool isActiveNavigation
    {
        get
        {
            return ScreenController.ScreenInput.GetInput(transform.parent.gameObject);
        }
    }

    private UIWidget _widgetCached;
    public UIWidget widget
    {
        get
        {
            if (_widgetCached == null)
            {
                _widgetCached = GetComponent<UIWidget>();
            }
            return _widgetCached;
        }
    }

    public bool isFixed { get; set; }

    private void Awake()
    {
        widget.alpha = 0.0f;
    }

    public void Click()
    {
        if (!isActiveNavigation)
        {
            return;
        }

        transform.parent.SendMessage("OnClick");

        // With fixInputControllerOnClick set, a click on the selected navigation toggles isFixed,
        // which stops the controller's directional moves; a click while not selected clears it.
        if (fixInputControllerOnClick)
        {
            if (selected)
            {
                isFixed = !isFixed;
            }
            else
            {
                isFixed = false;
            }
        }

    }
}
