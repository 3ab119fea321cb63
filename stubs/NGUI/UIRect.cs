// Stand-in for the NGUI toolkit: UIRect, the base of widgets and panels — cached game object/transform, alpha, root,
// edge anchors to other transforms, and freezing of the layout.
using UnityEngine;

public abstract class UIRect : MonoBehaviour
{
	/// <summary>One edge's anchor: a point on the target (a fraction across a rect target, or its position) plus an offset.</summary>
	[System.Serializable]
	public class AnchorPoint
	{
		public Transform target;
		public float relative;
		public int absolute;

		public AnchorPoint(float relative) { this.relative = relative; }

		public void Set(Transform target, float relative, float absolute)
		{
			this.target = target;
			this.relative = relative;
			this.absolute = Mathf.FloorToInt(absolute + 0.5f);
		}

		/// <summary>Keeps the target and fraction, and takes the offset that puts this edge at localPos (x) in parent's space.</summary>
		public void SetHorizontal(Transform parent, float localPos) { absolute = Mathf.FloorToInt(localPos - Point(parent).x + 0.5f); }

		/// <summary>As SetHorizontal, along y.</summary>
		public void SetVertical(Transform parent, float localPos) { absolute = Mathf.FloorToInt(localPos - Point(parent).y + 0.5f); }

		/// <summary>The anchored point of the target (without the offset), in the given space (world when null).</summary>
		internal Vector3 Point(Transform space)
		{
			if (target == null) return Vector3.zero;
			UIRect rect = target.GetComponent<UIRect>();
			if (rect != null)
			{
				Vector3[] c = rect.worldCorners;
				Vector3 a = space != null ? space.InverseTransformPoint(c[0]) : c[0];
				Vector3 b = space != null ? space.InverseTransformPoint(c[2]) : c[2];
				return new Vector3(Mathf.Lerp(a.x, b.x, relative), Mathf.Lerp(a.y, b.y, relative), a.z);
			}
			return space != null ? space.InverseTransformPoint(target.position) : target.position;
		}
	}

	public AnchorPoint leftAnchor = new AnchorPoint(0f);
	public AnchorPoint rightAnchor = new AnchorPoint(1f);
	public AnchorPoint bottomAnchor = new AnchorPoint(0f);
	public AnchorPoint topAnchor = new AnchorPoint(1f);

	bool mFrozen;

	public GameObject cachedGameObject { get { return gameObject; } }
	public Transform cachedTransform { get { return transform; } }

	public abstract float alpha { get; set; }

	/// <summary>Corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
	public abstract Vector3[] worldCorners { get; }

	public UIRoot root { get { return GetComponentInParent<UIRoot>(); } }

	bool isAnchored
	{
		get { return leftAnchor.target != null || rightAnchor.target != null || bottomAnchor.target != null || topAnchor.target != null; }
	}

	/// <summary>Stretches this rect over the target: every edge on the matching edge of the target, no offsets.</summary>
	public void SetAnchor(Transform t)
	{
		leftAnchor.Set(t, 0f, 0f);
		rightAnchor.Set(t, 1f, 0f);
		bottomAnchor.Set(t, 0f, 0f);
		topAnchor.Set(t, 1f, 0f);
		UpdateAnchors();
	}

	/// <summary>A frozen rect keeps its current layout: anchors are not followed until UnFreeze.</summary>
	public void Freeze() { mFrozen = true; }

	public void UnFreeze()
	{
		if (!mFrozen) return;
		mFrozen = false;
		UpdateAnchors();
	}

	protected void UpdateAnchors()
	{
		if (!mFrozen && isAnchored) OnAnchor();
	}

	/// <summary>Moves/resizes this rect to follow its anchors.</summary>
	protected virtual void OnAnchor() { }

	protected virtual void Update() { UpdateAnchors(); }
}
