/*
 * Shows the distance between two objects as a whole number of metres or feet, and places the label
 * over the target in NGUI space. CarReceiver and PursuitTrafficTarget assign source and target.
 * Until both are set, Update does nothing and Distance stays at float.MaxValue.
 */
using UnityEngine;

public class BossDistance : MonoBehaviour
{
	private float distance = float.MaxValue;
	public float Distance
	{
		get 
		{
			return distance;
		}
	}

	public UILabel text;
	public Camera nguiCamera;

	[HideInInspector]
	public GameObject source;

	[HideInInspector]
	public GameObject target;

	string textLabel;
	bool isMetric;
	float meterToFoot = 3.28084f;
	public AnimationCurve scaleByDistance = new AnimationCurve();

	void UpdateText(bool force)
	{
		// Rebuilds the format only when forced, when it has never been built, or when the metric
		// setting has changed since the last build.
		if (!force && textLabel != null && Settings.Instance.metric == isMetric)
		{
			return;
		}

		isMetric = Settings.Instance.metric;
		if (isMetric)
		{
			textLabel = LocaleContainer.Process("{0}m");
		}
		else
		{
			textLabel = LocaleContainer.Process("{0}ft");
		}
	}

	void Start()
	{
		UpdateText(true);
	}

	void OnDestroy()
	{

	}

	void Update()
	{
		if (source != null && target != null)
		{
			distance = Vector3.Distance(source.transform.position, target.transform.position);

			UpdateText(false);

			if (Settings.Instance != null && Settings.Instance.metric)
			{
				text.text = string.Format(textLabel, Mathf.FloorToInt(distance));
			}
			else
			{
				// Feet are derived from metres: 100.7 m gives 330.38, which is floored to 330.
				text.text = string.Format(textLabel, Mathf.FloorToInt(distance * meterToFoot));
			}

			// The point one unit above the target is projected to screen space by the main camera
			// and then back into NGUI world space, at the NGUI camera's depth.
			Vector3 screenPos = Camera.main.WorldToScreenPoint(target.transform.position + Vector3.up);
			Vector3 nguiWorldPos = nguiCamera.ScreenToWorldPoint(screenPos);
			nguiWorldPos.z = nguiCamera.transform.position.z;
			transform.position = nguiWorldPos;

			float scale = scaleByDistance.Evaluate(distance);
			transform.localScale = new Vector3(scale, scale, 1);
		}
	}
}
