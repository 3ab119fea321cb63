// Stand-in for the NGUI toolkit: UIGrid (places its children in cells, row by row or column by column) and
// UIWrapContent (keeps scroll view items evenly spaced along the scroll axis).
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
	public enum Arrangement { Horizontal, Vertical }
	public enum Sorting { None, Alphabetic, Horizontal, Vertical }

	public Arrangement arrangement = Arrangement.Horizontal;
	public Sorting sorting = Sorting.None;
	/// <summary>Cells per row (or column); 0 means a single line.</summary>
	public int maxPerLine;
	public float cellWidth = 200f;
	public float cellHeight = 200f;
	public bool hideInactive;
	/// <summary>Set to have the grid repositioned on its next update.</summary>
	public bool repositionNow;

	void Start() { Reposition(); }

	void Update() { if (repositionNow) Reposition(); }

	public void Reposition()
	{
		repositionNow = false;
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform)
			if (!hideInactive || t.gameObject.activeSelf) list.Add(t);

		if (sorting == Sorting.Alphabetic) list.Sort((a, b) => string.CompareOrdinal(a.name, b.name));
		else if (sorting == Sorting.Horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else if (sorting == Sorting.Vertical) list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));

		for (int i = 0; i < list.Count; ++i)
		{
			int along = maxPerLine > 0 ? i % maxPerLine : i;
			int across = maxPerLine > 0 ? i / maxPerLine : 0;
			float z = list[i].localPosition.z;
			list[i].localPosition = arrangement == Arrangement.Horizontal
				? new Vector3(cellWidth * along, -cellHeight * across, z)
				: new Vector3(cellWidth * across, -cellHeight * along, z);
		}
	}
}

public class UIWrapContent : MonoBehaviour
{
	/// <summary>Distance between neighbouring items.</summary>
	public int itemSize = 100;

	/// <summary>Orders the items by their place along the scroll axis and spaces them itemSize apart from the first.</summary>
	public void SortBasedOnScrollMovement()
	{
		UIScrollView sv = GetComponentInParent<UIScrollView>();
		bool horizontal = sv == null || sv.movement == UIScrollView.Movement.Horizontal;
		List<Transform> list = new List<Transform>();
		foreach (Transform t in transform) list.Add(t);
		if (horizontal) list.Sort((a, b) => a.localPosition.x.CompareTo(b.localPosition.x));
		else list.Sort((a, b) => b.localPosition.y.CompareTo(a.localPosition.y));
		for (int i = 0; i < list.Count; ++i)
		{
			Vector3 p = list[i].localPosition;
			list[i].localPosition = horizontal ? new Vector3(i * itemSize, 0f, p.z) : new Vector3(0f, -i * itemSize, p.z);
		}
	}
}
