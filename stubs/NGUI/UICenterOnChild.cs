// Stand-in for the NGUI toolkit: UICenterOnChild (moves the scroll view so a child sits at the centre of the
// panel, keeping which one is centred) and UICenterOnClick (centres on the clicked item).
using UnityEngine;

public class UICenterOnChild : MonoBehaviour
{
	/// <summary>While set, centring jumps to its place instead of moving there smoothly.</summary>
	public static bool immediate;

	public float springStrength = 8f;
	/// <summary>Called when a centring starts.</summary>
	public SpringPanel.OnFinished onStart;
	/// <summary>Called when a centring has arrived.</summary>
	public SpringPanel.OnFinished onFinished;

	GameObject mCenteredObject;

	public GameObject centeredObject { get { return mCenteredObject; } }

	void OnEnable() { Recenter(); }

	/// <summary>Centres on the active child nearest to the panel's centre.</summary>
	void Recenter()
	{
		UIPanel panel = GetComponentInParent<UIPanel>();
		if (panel == null) return;
		Vector3 center = panel.worldCenter;
		Transform best = null;
		float min = float.MaxValue;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeInHierarchy) continue;
			float d = (child.position - center).sqrMagnitude;
			if (d < min) { min = d; best = child; }
		}
		if (best != null) CenterOn(best);
	}

	public void CenterOn(Transform target) { Center(target); }

	internal SpringPanel Center(Transform target)
	{
		UIPanel panel = GetComponentInParent<UIPanel>();
		if (panel == null || target == null) return null;
		mCenteredObject = target.gameObject;
		if (onStart != null) onStart();
		SpringPanel sp = Spring(panel, target, springStrength);
		sp.onFinished = Finished;
		return sp;
	}

	void Finished() { if (onFinished != null) onFinished(); }

	/// <summary>Starts moving the panel so the target comes to its centre (only along the scroll view's axis).</summary>
	internal static SpringPanel Spring(UIPanel panel, Transform target, float strength)
	{
		Transform pt = panel.cachedTransform;
		Vector3 offset = pt.InverseTransformPoint(target.position) - pt.InverseTransformPoint(panel.worldCenter);
		UIScrollView sv = panel.GetComponent<UIScrollView>();
		if (sv != null)
		{
			if (sv.movement == UIScrollView.Movement.Horizontal) offset.y = 0f;
			else offset.x = 0f;
		}
		offset.z = 0f;
		SpringPanel sp = SpringPanel.Begin(panel.gameObject, pt.localPosition - offset, strength);
		if (immediate) sp.Snap();
		return sp;
	}
}

public class UICenterOnClick : MonoBehaviour
{
	/// <summary>Called when the centring started by a click has arrived.</summary>
	public SpringPanel.OnFinished onFinished;

	public void OnClick()
	{
		UICenterOnChild center = GetComponentInParent<UICenterOnChild>();
		SpringPanel sp = null;
		if (center != null)
		{
			if (center.enabled) sp = center.Center(transform);
		}
		else
		{
			UIPanel panel = GetComponentInParent<UIPanel>();
			if (panel != null) sp = UICenterOnChild.Spring(panel, transform, 10f);
		}
		if (sp != null) sp.onFinished += Finished;
	}

	void Finished() { if (onFinished != null) onFinished(); }
}
