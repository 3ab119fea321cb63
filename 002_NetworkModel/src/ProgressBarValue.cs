/*
 * Each frame shows the bar value times koef in the label, using format; e.g. 0.42 × 100 with
 * format "0" shows 42.
 */
using UnityEngine;

public class ProgressBarValue : MonoBehaviour {

    public UIProgressBar bar;
    public UILabel label;
    public string format = string.Empty;
    public float koef = 1;

    void Update () 
    {
        if (bar != null && label != null)
        {
            label.text = (bar.value * koef).ToString(format);
        }
    }
}
