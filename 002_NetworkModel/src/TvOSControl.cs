using UnityEngine;

/// <summary>
/// The focus frame of TV builds: an input controller puts it over the focused control (sliding there
/// over tweenTime seconds, or at once), sized like the control's widget. One shared instance.
/// </summary>
public class TvOSControl : MonoBehaviour
{
    public static TvOSControl Instance { get; private set; }

    public float tweenTime = 0.15f;
    /// <summary>The frame drawn around the focused control; defaults to this object's widget.</summary>
    public UIWidget frame;

    private Vector3 _from, _to;
    private float _elapsed;

    private void Awake()
    {
        if (Instance == null)
            Instance = this;
        if (frame == null)
            frame = GetComponent<UIWidget>();
    }

    private void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void SetPosition(TvOSNavigation target, bool withTween)
    {
        var widget = target.widget;
        if (widget != null)
        {
            Vector3[] corners = widget.worldCorners;
            _to = (corners[0] + corners[2]) * 0.5f;
            if (frame != null)
            {
                frame.width = widget.width;
                frame.height = widget.height;
            }
        }
        else
        {
            _to = target.transform.position;
        }

        if (frame != null)
            frame.alpha = 1f;
        _from = transform.position;
        _elapsed = withTween && tweenTime > 0f ? 0f : tweenTime;
        if (_elapsed >= tweenTime)
            transform.position = _to;
    }

    /// <summary>Nothing is focused: the frame is hidden until the next SetPosition.</summary>
    public void ResetPosition()
    {
        _elapsed = tweenTime;
        if (frame != null)
            frame.alpha = 0f;
    }

    public void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    private void Update()
    {
        if (_elapsed >= tweenTime)
            return;
        _elapsed += Time.unscaledDeltaTime;
        transform.position = Vector3.Lerp(_from, _to, Mathf.Clamp01(_elapsed / tweenTime));
    }
}
