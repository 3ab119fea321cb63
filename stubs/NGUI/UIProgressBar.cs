// Stand-in for the NGUI toolkit: UIProgressBar and its kinds UISlider and UIScrollBar — a 0..1 value that runs
// onChange when it changes and places the thumb along the background.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	public Transform thumb;
	[SerializeField] protected UIWidget mBG;
	[SerializeField] float mValue = 1f;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	public UIWidget backgroundWidget { get { return mBG; } set { mBG = value; } }

	public float value
	{
		get { return mValue; }
		set
		{
			float v = Mathf.Clamp01(value);
			if (mValue == v) return;
			mValue = v;
			UpdateThumb();
			EventDelegate.Execute(onChange);
		}
	}

	/// <summary>Puts the thumb at value's place between the left and right middle of the background.</summary>
	void UpdateThumb()
	{
		if (thumb == null || mBG == null) return;
		Vector3[] c = mBG.worldCorners;
		Vector3 left = (c[0] + c[1]) * 0.5f, right = (c[2] + c[3]) * 0.5f;
		thumb.position = Vector3.Lerp(left, right, mValue);
	}
}

public class UISlider : UIProgressBar { }

public class UIScrollBar : UISlider { }
