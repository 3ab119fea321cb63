using UnityEngine;

/// <summary>
/// A number label that counts up (or down) to the value it is given over duration seconds, e.g. the
/// total race reward. The label text is format with the shown number as {0}.
/// </summary>
public class TextTweener : MonoBehaviour
{
    public UILabel label;
    public float duration = 1f;
    public string format = "{0}";

    private int _value;
    private float _from;
    private float _elapsed;

    /// <summary>The target number; setting it starts counting from the number shown now.</summary>
    public int value
    {
        get { return _value; }
        set
        {
            _from = shown;
            _value = value;
            _elapsed = 0f;
            if (duration <= 0f)
                _elapsed = duration;
            Show();
        }
    }

    /// <summary>The number on the label at this moment.</summary>
    public int shown
    {
        get
        {
            float t = duration > 0f ? Mathf.Clamp01(_elapsed / duration) : 1f;
            return Mathf.RoundToInt(Mathf.Lerp(_from, _value, t));
        }
    }

    private void Awake()
    {
        if (label == null)
            label = GetComponent<UILabel>();
    }

    private void Update()
    {
        if (_elapsed >= duration)
            return;
        _elapsed += Time.unscaledDeltaTime;
        Show();
    }

    private void Show()
    {
        if (label != null)
            label.text = string.Format(format, shown);
    }
}
