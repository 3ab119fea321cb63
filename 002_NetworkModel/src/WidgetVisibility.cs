/*
 * Wraps the widget in a new transparent parent widget in Awake. Showing or hiding scales that
 * parent to one or zero and sets both alphas. Update applies changes to the visible field, and
 * SetVisibility applies them at once.
 */
using UnityEngine;

public class WidgetVisibility : MonoBehaviour {

	public bool visible = true;
    /// <summary>
    /// Starts false, so Start hides the widget and the first Update shows it again when visible is
    /// true.
    /// </summary>
    private bool _visible;
	private UIWidget target;
    private UIWidget hidder;

    void Awake()
    {
        target = GetComponent<UIWidget>();

        // Reparenting keeps the world transform and can change localScale, so the scale is saved
        // and put back afterwards.
        Vector3 saveLocalScale = target.transform.localScale;
        hidder = new GameObject(target.name + "visibility").AddComponent<UIWidget>();
        hidder.alpha = 0.0f;
        hidder.transform.parent = target.transform.parent;
        hidder.transform.position = target.transform.position;
        target.transform.parent = hidder.transform;
        target.transform.localScale = saveLocalScale;
    }

    void Start()
    {
        UpdateVisibility();
    }

    void Update()
    {
        if (_visible != visible)
        {
            _visible = visible;
            UpdateVisibility();

        }
    }

    private void UpdateVisibility()
    {
        hidder.transform.localScale = _visible ? Vector3.one : Vector3.zero;

        target.alpha = _visible ? 1.0f : 0.0f;
        hidder.alpha = _visible ? 1.0f : 0.0f;
    }

    public void SetVisibility(bool val)
    {
        visible = val;
        _visible = val;
        UpdateVisibility();

    }

}
