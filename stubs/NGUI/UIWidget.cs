// Stand-in for the NGUI toolkit: UIWidget (size, pivot, depth, colour/alpha, corners, anchoring) and UIDrawCall,
// the material holder a visible widget is drawn with. Nothing is drawn.
using UnityEngine;

public class UIWidget : UIRect
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	[SerializeField] protected Color mColor = Color.white;
	[SerializeField] protected Pivot mPivot = Pivot.Center;
	[SerializeField] protected int mWidth = 100;
	[SerializeField] protected int mHeight = 100;
	[SerializeField] protected int mDepth;

	UIDrawCall mDrawCall;
	bool mVisibleByPanel = true;

	public Color color
	{
		get { return mColor; }
		set { if (mColor != value) { mColor = value; MarkAsChanged(); } }
	}

	public override float alpha
	{
		get { return mColor.a; }
		set { if (mColor.a != value) { mColor.a = value; MarkAsChanged(); } }
	}

	public int depth
	{
		get { return mDepth; }
		set { if (mDepth != value) { mDepth = value; MarkAsChanged(); } }
	}

	public int width
	{
		get { return mWidth; }
		set { int v = Mathf.Max(value, 2); if (mWidth != v) { mWidth = v; MarkAsChanged(); } }
	}

	public int height
	{
		get { return mHeight; }
		set { int v = Mathf.Max(value, 2); if (mHeight != v) { mHeight = v; MarkAsChanged(); } }
	}

	/// <summary>Where the pivot sits inside the rect: (0,0) bottom-left, (1,1) top-right.</summary>
	Vector2 pivotOffset
	{
		get
		{
			int i = (int)mPivot;
			return new Vector2((i % 3) * 0.5f, 1f - (i / 3) * 0.5f);
		}
	}

	/// <summary>Corners relative to the widget's own transform: bottom-left, top-left, top-right, bottom-right.</summary>
	Vector3[] localCorners
	{
		get
		{
			Vector2 po = pivotOffset;
			float x0 = -po.x * mWidth, y0 = -po.y * mHeight, x1 = x0 + mWidth, y1 = y0 + mHeight;
			return new[] { new Vector3(x0, y0), new Vector3(x0, y1), new Vector3(x1, y1), new Vector3(x1, y0) };
		}
	}

	public override Vector3[] worldCorners
	{
		get
		{
			Vector3[] c = localCorners;
			Transform t = transform;
			for (int i = 0; i < 4; ++i) c[i] = t.TransformPoint(c[i]);
			return c;
		}
	}

	public virtual Texture mainTexture
	{
		get { Material m = material; return m != null ? m.mainTexture : null; }
		set { }
	}

	public virtual Material material
	{
		get { return null; }
		set { }
	}

	/// <summary>Pushes the widget's current texture to its draw call.</summary>
	public virtual void MarkAsChanged()
	{
		if (mDrawCall != null && mDrawCall.dynamicMaterial != null)
		{
			Texture tex = mainTexture;
			if (tex != null) mDrawCall.dynamicMaterial.mainTexture = tex;
		}
	}

	/// <summary>Whether the panel shows the widget (and so whether it counts as visible); true if the state changed.</summary>
	public bool UpdateVisibility(bool visibleByPanel)
	{
		if (mVisibleByPanel == visibleByPanel) return false;
		mVisibleByPanel = visibleByPanel;
		return true;
	}

	/// <summary>Shown by its panel and not fully transparent.</summary>
	internal bool isVisible { get { return mVisibleByPanel && mColor.a >= 0.001f; } }

	/// <summary>The draw call the widget is drawn with while it is enabled in an active object; made on first use.</summary>
	public UIDrawCall drawCall
	{
		get
		{
			if (mDrawCall == null && isActiveAndEnabled) mDrawCall = UIDrawCall.Create(this);
			return mDrawCall;
		}
	}

	protected virtual void OnDisable()
	{
		if (mDrawCall != null) { Destroy(mDrawCall.gameObject); mDrawCall = null; }
	}

	protected override void OnAnchor()
	{
		Transform t = transform;
		Transform parent = t.parent;
		Vector3 pos = t.localPosition;
		Vector3[] lc = localCorners;
		float left = pos.x + lc[0].x, bottom = pos.y + lc[0].y, right = pos.x + lc[2].x, top = pos.y + lc[2].y;
		if (leftAnchor.target != null) left = leftAnchor.Point(parent).x + leftAnchor.absolute;
		if (rightAnchor.target != null) right = rightAnchor.Point(parent).x + rightAnchor.absolute;
		if (bottomAnchor.target != null) bottom = bottomAnchor.Point(parent).y + bottomAnchor.absolute;
		if (topAnchor.target != null) top = topAnchor.Point(parent).y + topAnchor.absolute;
		width = Mathf.RoundToInt(right - left);
		height = Mathf.RoundToInt(top - bottom);
		Vector2 po = pivotOffset;
		Vector3 np = new Vector3(left + po.x * mWidth, bottom + po.y * mHeight, pos.z);
		if (np != pos) t.localPosition = np;
	}
}

public class UIDrawCall : MonoBehaviour
{
	public Material baseMaterial;
	public Material dynamicMaterial;

	internal static UIDrawCall Create(UIWidget w)
	{
		GameObject go = new GameObject("_UIDrawCall [" + w.name + "]");
		go.hideFlags = HideFlags.HideAndDontSave;
		UIDrawCall dc = go.AddComponent<UIDrawCall>();
		dc.baseMaterial = w.material;
		dc.dynamicMaterial = dc.baseMaterial != null ? new Material(dc.baseMaterial) : new Material(Shader.Find("Unlit/Transparent Colored"));
		Texture tex = w.mainTexture;
		if (tex != null) dc.dynamicMaterial.mainTexture = tex;
		return dc;
	}
}
