// Stand-in for the NGUI toolkit: UIPanel (the clipped area widgets are drawn in: depth, alpha, clip region that stays
// put while the panel's content is moved) and UIRoot (the UI's virtual screen height).
using UnityEngine;

public class UIPanel : UIRect
{
	[SerializeField] float mAlpha = 1f;
	[SerializeField] int mDepth;
	/// <summary>Clip area in the panel's space: centre x, y and size z, w.</summary>
	[SerializeField] Vector4 mClipRange;
	[SerializeField] Vector2 mClipOffset;

	public override float alpha
	{
		get { return mAlpha; }
		set { mAlpha = Mathf.Clamp01(value); }
	}

	public int depth
	{
		get { return mDepth; }
		set { mDepth = value; }
	}

	public override Vector3[] worldCorners
	{
		get
		{
			float cx = mClipRange.x + mClipOffset.x, cy = mClipRange.y + mClipOffset.y;
			float hw = mClipRange.z * 0.5f, hh = mClipRange.w * 0.5f;
			Transform t = transform;
			return new[] {
				t.TransformPoint(new Vector3(cx - hw, cy - hh)), t.TransformPoint(new Vector3(cx - hw, cy + hh)),
				t.TransformPoint(new Vector3(cx + hw, cy + hh)), t.TransformPoint(new Vector3(cx + hw, cy - hh)) };
		}
	}

	/// <summary>Centre of the clip area in world space.</summary>
	internal Vector3 worldCenter
	{
		get { return transform.TransformPoint(new Vector3(mClipRange.x + mClipOffset.x, mClipRange.y + mClipOffset.y)); }
	}

	/// <summary>Moves the panel (and its content) while the clip area stays where it is.</summary>
	internal void MoveTo(Vector3 localPos)
	{
		Transform t = transform;
		Vector3 delta = localPos - t.localPosition;
		t.localPosition = localPos;
		mClipOffset -= new Vector2(delta.x, delta.y);
	}
}

public class UIRoot : MonoBehaviour
{
	/// <summary>The UI's height in virtual pixels, whatever the screen size.</summary>
	public int manualHeight = 720;

	public int activeHeight { get { return manualHeight; } }
}
