using UnityEngine;

/// <summary>
/// A price/text label kept from the old UI: it holds its text and shows it on the NGUI label of the
/// same object when there is one (prices with currency symbols are set through it).
/// </summary>
public class UILabelLegacy : MonoBehaviour
{
    [SerializeField] private string _text = string.Empty;

    public string text
    {
        get { return _text; }
        set
        {
            _text = value ?? string.Empty;
            var label = GetComponent<UILabel>();
            if (label != null)
                label.text = _text;
        }
    }
}
