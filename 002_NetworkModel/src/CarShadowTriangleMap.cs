/*
 * A spatial grid over the road's XZ extent that buckets receiver triangles by cell, so the shadow
 * code can fetch only the triangles near a car. Insert keys each overlapping cell to a Triangles
 * list, and all cells a source triangle overlaps share one UniqueTriangle. Its stamp field lets a
 * caller emit a triangle once even when it sits in several returned cells.
 */
using UnityEngine;
using System.Collections.Generic;

public class UniqueTriangle
{
	public Vector3 v0;
	public Vector3 v1;
	public Vector3 v2;
	/// <summary>
	/// The last pass id that emitted this triangle; compared against the manager's per-car stamp.
	/// </summary>
	public int stamp;

	public UniqueTriangle(Vector3 v0, Vector3 v1, Vector3 v2)
	{
		this.v0 = v0;
		this.v1 = v1;
		this.v2 = v2;
	}
}


[System.Serializable]
public class CarShadowTriangleMap 
{
	#region Accessors

	public Vector2 Cell
	{ 
		get { return _cell; }   
		set { _cell = value; } 
	}

	public Dictionary<int, Triangles> Triangles
	{ 
		get { return _triangles; }   
		set { _triangles = value; } 
	}

	#endregion //Accessors

	#region Public Methods

	/// <summary>
	/// Shared result array for GetTrianglesList, overwritten on every call.
	/// </summary>
	private static Triangles[] _trianglesList = new Triangles[MaxCellsCount];
    private const int MaxCellsCount = 4;
    
	public CarShadowTriangleMap(Vector2 leftBottom, Vector2 rightTop, Vector2 cell) 
	{
		_leftBottom = leftBottom;
		_rightTop = rightTop;
		_cell = cell;

		// Column and row counts round up: a 95-unit width with 10-unit cells gives 10 columns.
		_subdivision.x = Mathf.CeilToInt((_rightTop.x - _leftBottom.x) / _cell.x);
		_subdivision.y = Mathf.CeilToInt((_rightTop.y - _leftBottom.y) / _cell.y);

		_triangles = new Dictionary<int, Triangles>();
	}
    private void GetCell(ref Vector3 position, out int cellX, out int cellY)
	{
		// Maps world XZ to a cell index, clamping outside points to the border cells; x = left +
		// 37 with 10-unit cells gives column 3.
		Vector2 cell = new Vector2((position.x - _leftBottom.x) / _cell.x, (position.z - _leftBottom.y) / _cell.y);
		cellX = Mathf.FloorToInt(cell.x);
		cellY = Mathf.FloorToInt(cell.y);
		cellX = (int)Mathf.Clamp(cellX, 0, _subdivision.x - 1);
		cellY = (int)Mathf.Clamp(cellY, 0, _subdivision.y - 1);
	}

	private int GetCellHash(int cellX, int cellY)
	{
		// Row-major key: with 10 columns, cell (3, 2) gets key 23.
		return cellX + cellY * (int)_subdivision.x;
	}

	private void GetCellBounds(ref Vector3 lb, ref Vector3 rt, out int cellLbX, out int cellLbY, out int cellRtX, out int cellRtY)
	{
		GetCell(ref lb, out cellLbX, out cellLbY);
		GetCell(ref rt, out cellRtX, out cellRtY);
	}

	/// <summary>
	/// Collects the non-empty cells covered by the lb–rt rectangle, scanning columns and then rows
	/// and stopping after four, so a rectangle spanning more cells returns only some of them.
	/// </summary>
	public Triangles[] GetTrianglesList(Vector3 lb, Vector3 rt, out int count)
	{
		int cellLbX, cellLbY;
		GetCell(ref lb, out cellLbX, out cellLbY);
		int cellRtX, cellRtY;
		GetCell(ref rt, out cellRtX, out cellRtY);
		int trianglesCounter = 0;
		for (int k = cellLbX; k <= cellRtX; ++k)
		{
			if (trianglesCounter >= 4)
			{
				break;
			}
			for (int m = cellLbY; m <= cellRtY; ++m)
			{
				if (trianglesCounter >= 4)
				{
					break;
				}

				int cellHash = GetCellHash(k, m);
				Triangles t;
				if (_triangles.TryGetValue(cellHash, out t))
				{
					_trianglesList[trianglesCounter++] = t;
				}
			}
		}
		count = trianglesCounter;
		return _trianglesList;
	}

	/// <summary>
	/// Reads indices in groups of three. For each triangle it tests only the cells touched by its
	/// XZ bounding box and adds the triangle to those it actually overlaps, creating a cell's list
	/// on first use.
	/// </summary>
	public void Insert(List<int> indices, CarShadowBuffer<Vector3> vertices)
	{
		for (int i = 0; i < indices.Count; i += 3)
		{
			int i0 = indices[i];
			int i1 = indices[i + 1];
			int i2 = indices[i + 2];
			Vector3 v0 = vertices.Data[i0];
			Vector3 v1 = vertices.Data[i1];
			Vector3 v2 = vertices.Data[i2];

			Vector3 Qlb;
			Vector3 Qrt;
			CarShadowUtils.GetTriangleBoundsZeroY(ref v0, ref v1, ref v2, out Qlb, out Qrt);

			int cellLbX, cellLbY;
			int cellRtX, cellRtY;
			GetCellBounds (ref Qlb, ref Qrt, out cellLbX, out cellLbY, out cellRtX, out cellRtY);
			UniqueTriangle uniqueTriangle = null;

			for (int k = cellLbX; k <= cellRtX; ++k)
			{
				for (int m = cellLbY; m <= cellRtY; ++m)
				{
					Vector3 qlb = new Vector3(_leftBottom.x + _cell.x * k, 0, _leftBottom.y + _cell.y * m);
					Vector3 qrt = qlb + new Vector3(_cell.x, 0, _cell.y);

					if (CarShadowUtils.IntersectTriangleAABBQuadZeroY(ref v0, ref v1, ref v2, ref qlb, ref qrt))
					{
						int cellHash = GetCellHash(k, m);
						Triangles t = null;
						if (!_triangles.TryGetValue(cellHash, out t))
						{
							t = new Triangles();
							_triangles.Add(cellHash, t);
						}
						// One shared instance is created per triangle and reused by every cell it
						// overlaps.
						if (uniqueTriangle == null)
						{
							uniqueTriangle = new UniqueTriangle(vertices.Data[i0], vertices.Data[i1], vertices.Data[i2]);
						}
						t.UniqueTriangles.Add(uniqueTriangle);
					}
				}
			}
		}
	}

	#endregion // Public Methods

	#region Private Fields

	private Vector2 							    _leftBottom;
	private Vector2 							    _rightTop;
	private Vector2 							    _subdivision;
	private Vector2 							    _cell;
	private Dictionary<int, Triangles>              _triangles;

	#endregion // Private Fields
}

public class Triangles
{
	#region Accessors

	public CarShadowBuffer<UniqueTriangle> UniqueTriangles
	{
		get { return _uniqueTriangles; }   
		set { _uniqueTriangles = value; }
	}

	#endregion //Accessors

	#region Private Fields

	CarShadowBuffer<UniqueTriangle> 				_uniqueTriangles = new CarShadowBuffer<UniqueTriangle>(8, 0);

	#endregion // Private Fields
}
