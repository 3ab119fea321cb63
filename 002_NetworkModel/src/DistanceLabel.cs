/*
 * Shows the track's race length in kilometres with one decimal, or in miles, where short distances
 * snap to 1/2, 1/4 or 1/8 mile.
 */
using UnityEngine;

public class DistanceLabel : MonoBehaviour {
	private TrackControl track;
	public UILabel label;
	public UILabel comment;

	private const float meterToKM = 0.001f;
	private const float meterToMile = 0.0006213712f;
	private const float treshold = 0.001f;

	private bool isMetric;

	void Start () {
		track = TrackControl.Instance;
		Repaint();
	}

	/// <summary>
	/// Redraws only when the metric setting changes; the length is read on each redraw.
	/// </summary>
	void Update () {
		if (isMetric != Settings.Instance.metric) {
			Repaint();
		}
	}

	void Repaint() {
		var distance = Mathf.Round(this.track.GetRaceLength());
		isMetric = Settings.Instance.metric;
		if (isMetric) {
			distance *= meterToKM;
			comment.text = "KM";
			label.text = distance.ToString("f1");
		} else {
			distance *= meterToMile;
			comment.text = "MILE";
			if (distance >= 1f) {
				label.text = distance.ToString("f1");
			} else if (distance >= 1f/2f - treshold) {
				label.text = "1/2";
			} else if (distance >= 1f/4f - treshold) {
				label.text = "1/4";
			} else if (distance >= 1f/8f - treshold) {
				label.text = "1/8";
			} else {
				label.text = "0";
			}
		}
	}
}
