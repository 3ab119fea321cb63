/*
 * Holds the merged road geometry that car shadows are drawn onto, its triangle grid, and the
 * GameObject, material and DynamicMesh that display the clipped shadow mesh. Init must run before
 * Apply, and Destroy releases what Init created.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarShadowReceiver 
{
	#region Accessors

	public CarShadowBuffer<Vector3> Vertices 
	{ 
		get { return _vertices; } 
		set { _vertices = value; } 
	}

	public List<int> Indices 
	{ 
		get { return _indices; } 
		set { _indices = value; } 
	}

	public Bounds Bounds                            
	{ 
		get { return _bounds; }   
		set { _bounds = value; }                          
	}

	public CarShadowTriangleMap TriangleMap 
	{ 
		get { return _triangleMap; }
		set { _triangleMap = value; }
	}

	public GameObject ReceiverGameObject 
	{ 
		get { return _receiverGameObject; } 
		set { _receiverGameObject = value; }  
	}

	public DynamicMesh ReceiverMesh 
	{ 
		get { return _receiverMesh; }
		set { _receiverMesh = value; } 
	}

	#endregion // Accessors

	#region Public Methods
    
	/// <summary>
	/// Creates the ShadowReceiver GameObject with a MeshFilter and a MeshRenderer, using a new
	/// material built from the CarShadow/ShadowReceiver shader.
	/// </summary>
	public void Init()
	{
		_receiverGameObject = new GameObject("ShadowReceiver");
		_receiverMesh = new DynamicMesh("");
		_receiverMaterial = new Material(Shader.Find("CarShadow/ShadowReceiver"));
		_meshFilter = _receiverGameObject.AddComponent<MeshFilter>();
		var meshRenderer = _receiverGameObject.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = _receiverMaterial;
	}

	/// <summary>
	/// Shows the DynamicMesh's current mesh and then swaps, so it is called once after each vertex
	/// upload.
	/// </summary>
	public void Apply()
	{
		_meshFilter.sharedMesh = _receiverMesh.current;
		_receiverMesh.Swap();
	}

	/// <summary>
	/// The MeshFilter and MeshRenderer are destroyed with the GameObject; the mesh and material are
	/// destroyed separately.
	/// </summary>
	public void Destroy()
	{
		if (_receiverGameObject != null)
		{
			UnityEngine.Object.DestroyImmediate(_receiverGameObject);
		}
		if (_receiverMesh != null)
		{
			_receiverMesh.DestroyImmediate();
			_receiverMesh = null;
		}
		if (_receiverMaterial != null)
		{
			UnityEngine.Object.DestroyImmediate(_receiverMaterial);
		}
	}

	#endregion // Public Methods

	#region Private Fields

	private Bounds 								_bounds;
	private CarShadowTriangleMap 				_triangleMap;
	private CarShadowBuffer<Vector3> 			_vertices = new CarShadowBuffer<Vector3>(99, 0);
	private List<int> 							_indices = new List<int>();
	private GameObject 							_receiverGameObject;
	private Material 							_receiverMaterial;
	private DynamicMesh 						_receiverMesh;
	private MeshFilter 							_meshFilter;

	#endregion // Private Fields
}
