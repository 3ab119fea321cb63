using System.Collections;
using UnityEngine;

/// <summary>
/// Links a screen with its TV input controller: once the screen is laid out it puts the focus on the
/// screen's first control (FirstControl, or the controller's own first active target), and again each
/// time the screen is shown anew. Screens with special needs have their own subclass.
/// </summary>
public class TvOSScreenMediator : MonoBehaviour
{
    protected IScreen screen;
    protected TvOSInputController inputController;

    public TvOSInputController GetInputController()
    {
        return inputController;
    }

    public virtual void Init(IScreen screen, TvOSInputController controller)
    {
        this.screen = screen;
        inputController = controller;
        Focus();
    }

    /// <summary>The control to focus first; null, or a control not shown, lets the controller pick its first active target.</summary>
    protected virtual GameObject FirstControl()
    {
        return null;
    }

    protected virtual void OnEnable()
    {
        if (inputController != null)
            Focus();
    }

    protected void Focus()
    {
        StopAllCoroutines();
        if (gameObject.activeInHierarchy)
            StartCoroutine(FocusAfterLayout());
    }

    private IEnumerator FocusAfterLayout()
    {
        // Two frames, as the controller's own first selection waits: widgets and lists are built by then.
        yield return null;
        yield return null;
        if (TvOSControl.Instance != null)
            TvOSControl.Instance.SetActive(true);
        var first = FirstControl();
        var target = first != null ? first.GetComponentInChildren<TvOSNavigation>(true) : null;
        if (target != null && target.isActiveNavigation)
            inputController.Select(target, false);
        else
            inputController.SetFirstActiveControl();
    }
}
