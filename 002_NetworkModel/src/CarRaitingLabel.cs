/*
 * Splits a rating into its whole part and first decimal digit and shows them on two labels. The
 * labels refresh on each set and on enable.
 */
using UnityEngine;

public class CarRaitingLabel : MonoBehaviour {
    public UILabel left;
    public UILabel right;

    private float _rating;
    public float rating
    {
        get { return _rating; }
        set
        {
            _rating = value;
            Repaint();
        }
    }

    void OnEnable()
    {
        Repaint();
    }
	
    void Repaint()
    {
        if (left)
        {
            left.text = Mathf.FloorToInt(rating).ToString();
        }
        if (right)
        {
            // For 4.75, left shows "4" and right shows FloorToInt(0.75 * 10), which is "7".
            right.text = Mathf.FloorToInt((rating - Mathf.FloorToInt(rating)) * 10).ToString();
        }
    }
}
