/*
 * Builds and runs a projected car-shadow system. In play mode it merges every RoadCollider mesh
 * into one receiver with an XZ triangle grid and fills a shared Alpha8 atlas with per-car shadow
 * slots for up to four cars. Each frame it clips the road triangles under every visible car
 * against that car's shadow planes and rebuilds one mesh from the pieces. Each frame every
 * CarShadow also writes its matrix, position and parameter entries into static arrays, which are
 * then uploaded as global shader arrays along with colour, smoothing values and the atlas. Start
 * must run its three steps before Update can do mesh work, because CarShadows stays null until
 * GenerateShadowMapAtlas fills it and the grid exists only after GenerateShadowReceiver.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CarShadowManager : MonoBehaviour 
{
	/// <summary>
	/// Frames per car slot; its square root (8) is the number of frames per atlas side and must be
	/// a power of two, which GenerateShadowMapAtlas checks.
	/// </summary>
	const int ShadowFramesCount = 64;
	const int ShadowFrameResolution = 64;
	/// <summary>
	/// Cars whose ambient value falls below this are skipped when the receiver mesh is rebuilt.
	/// </summary>
	const float ShadowEpsilon = 0.02f;
	/// <summary>
	/// Shader property IDs, resolved once in OnEnable and reused by every global Shader.Set call.
	/// </summary>
	private int _shadowAtlasPropertyId;
	private int _shadowColorPropertyId;
	private int _shadowSmoothParamsPropertyId;
    private int _matrixPropertyId;
	private int _shadowParamsPropertyId;
    private int _positionPropertyId;
	/// <summary>
	/// Static arrays shared by all CarShadow instances; each CarShadow.UpdateInternal writes into
	/// them before Update uploads them as global shader arrays.
	/// </summary>
	private static Matrix4x4[] 	ShadowMapMatrices = new Matrix4x4[8];
	private static Vector4[] 	ShadowParams = new Vector4[4];
    private static Vector4[] 	ShadowPositions = new Vector4[4];
	[SerializeField]
	[Range(0, 10)]
	private float _blurSize = 0.5f;
	[SerializeField]
	[Range(1, 4)]
	private int _blurIterations = 2;
	[SerializeField]
	private Color _shadowColor = Color.black;
    
	[SerializeField][Range(0, 1)]
	private float _lightMapBlendFactor = 0.5f;
	[SerializeField][Range(1, 10)]
	private float _horizontSmoothnes = 1;
	[SerializeField][Range(0, 1)]
	private float _smoothness = 0.2f;
    
    [SerializeField]
	private float _minShadowAmbientFactor = 0.5f;
    public float MinShadow { get{ return _minShadowAmbientFactor;} 
        set{     _minShadowAmbientFactor = value;} }
    [SerializeField]
	private float _maxShadowAmbientFactor = 1f;
    public float MaxShadow { get{ return _maxShadowAmbientFactor;}
        set{ _maxShadowAmbientFactor = value;}}
	/// <summary>
	/// Grid cell size, in world XZ units, used for the receiver's triangle map.
	/// </summary>
	[SerializeField][HideInInspector]
	private Vector2 _cellsSize = new Vector2(10, 10);

	private HashSet<int> _indexCacheSet = new HashSet<int>();
	/// <summary>
	/// Two scratch triangle lists used as ping-pong buffers while one triangle is clipped plane by
	/// plane.
	/// </summary>
	private CarShadowBuffer<Vector3>[] _vertexBuffers = new CarShadowBuffer<Vector3>[] { new CarShadowBuffer<Vector3>(0, 3 * 4 * 4) , new CarShadowBuffer<Vector3>(0, 3 * 4 * 4)};
	public static CarShadowManager Instance { get{ return _instance; }}
	public Light ShadowLight { get{ return _shadowLight; } }
	public float LightMapBlendFactor { get{ return _lightMapBlendFactor; } }
	public int Downsample { get{ return _downsample; } }
	public float BlurSize { get{ return _blurSize; } }
	public int BlurIterations { get{ return _blurIterations; } }

	public List<CarShadow> CarShadows 				{ get; set; }
	public CarShadowReceiver ShadowReceiver 		{ get { return _shadowReceiver; } }
	public bool Debug 								{ get { return _debug; }  }

	private static CarShadowManager _instance;
	[SerializeField]
	private Light _shadowLight;
	[SerializeField][Range(0, 2)]
	private int _downsample;
	[SerializeField]
	private Texture2D _shadowMapAtlas;
	[SerializeField]
	private bool _debug;

	private CarShadowReceiver _shadowReceiver;

    
	/// <summary>
	/// Makes this component the singleton, immediately destroying any other instance, and caches
	/// the property IDs; because of ExecuteInEditMode this also runs in the editor.
	/// </summary>
	private void OnEnable ()
	{
		if (_instance != null && _instance != this)
		{
			DestroyImmediate (_instance);
		}
		_instance = this;
        
		_shadowAtlasPropertyId 			= Shader.PropertyToID("_ShadowMapAtlas");
		_shadowColorPropertyId 			= Shader.PropertyToID("_ShadowMapColor");
		_shadowSmoothParamsPropertyId 	= Shader.PropertyToID("_ShadowSmoothParams");
		_matrixPropertyId 				= Shader.PropertyToID("_ShadowMapMatrices");
        _shadowParamsPropertyId         = Shader.PropertyToID("_ShadowParams");
        _positionPropertyId             = Shader.PropertyToID("_ShadowPositions");
	}

	/// <summary>
	/// Releases the atlas texture and the receiver's GameObject, mesh and material, and clears
	/// Instance only if it still points here.
	/// </summary>
	private void OnDestroy()
	{
		if (_instance == this)
		{
			_instance = null;
		}
		if(_shadowMapAtlas != null)
		{
			DestroyImmediate(_shadowMapAtlas);
		}
		if (_shadowReceiver != null)
		{
			_shadowReceiver.Destroy();
		}
	}

	// Use this for initialization
	void Start () 
	{
		// Play mode only: the receiver grid must exist before meshes are clipped, and the atlas
		// step also collects CarShadows, which Update needs before doing any per-car work.
		if (Application.isPlaying)
		{
			GenerateShadowReceiver();
			UpdateShaderParams();
			GenerateShadowMapAtlas();
		}
	}

	//Update is called once per frame
	void Update () 
	{
		// CarShadows is null until GenerateShadowMapAtlas runs, so in edit mode only the shader
		// parameters are pushed.
		if (CarShadows != null)
		{
			foreach(var carShadow in CarShadows)
			{
				// Each car fills its own entries of the shared static arrays; the arrays are
				// uploaded once, after all cars have written.
				carShadow.UpdateInternal(ShadowMapMatrices, ShadowPositions, ShadowParams);
			}
			Shader.SetGlobalMatrixArray(_matrixPropertyId, ShadowMapMatrices);
			Shader.SetGlobalVectorArray(_shadowParamsPropertyId, ShadowParams);
            Shader.SetGlobalVectorArray(_positionPropertyId, ShadowPositions);
		}
        
		if(_shadowReceiver != null && _shadowReceiver.ReceiverMesh != null && Application.isPlaying)
		{
			UpdateReceiverMesh();
		}
		UpdateShaderParams();
	}

	/// <summary>
	/// Scratch state for UpdateReceiverMesh: the per-car cell list, the accumulated output
	/// vertices, the sequential index list, and a stamp that marks triangles already emitted for
	/// the current car.
	/// </summary>
	private int _trianglesListsCount;
	private Triangles[] _trianglesList;
    private CarShadowBuffer<Vector3> _vertices = new CarShadowBuffer<Vector3>(99, 0);
	private CarShadowBuffer<int> _triangles = new CarShadowBuffer<int>(99, 0);
	private int _stamp;

    /// <summary>
    /// Rebuilds the receiver mesh from scratch. For every visible car it gathers the road triangles
    /// in the grid cells under the car's rectangle, clips each one against all of the car's shadow
    /// planes, and appends the surviving pieces as an unindexed triangle list.
    /// </summary>
    private void UpdateReceiverMesh()
	{
		if (CarShadows == null)
			return;

		_vertices.Clear(true);
		Vector3 p0 = Vector3.zero;
		Vector3 p1 = Vector3.zero;
		Vector3 p2 = Vector3.zero;

        float dist0;
        float dist1;
        float dist2;

        CarShadowBuffer<Vector3> vertexBufferA = null;
        CarShadowBuffer<Vector3> vertexBufferB = null;
        
        foreach(var shadow in CarShadows)
		{	
			if (!shadow.Visible || shadow.CarAmbient.Ambient < ShadowEpsilon)
				continue;

            _trianglesListsCount = 0;
			// Returns at most four cells in a shared array; only the first count entries belong to
			// this call.
			_trianglesList = _shadowReceiver.TriangleMap.GetTrianglesList(shadow.RectLb, shadow.RectRt, out _trianglesListsCount);

            _indexCacheSet.Clear();
			// A new stamp per car means a triangle stored in several overlapping cells is emitted
			// once for this car but is still processed again for the next car.
			_stamp++;

			for (int j = 0; j < _trianglesListsCount; ++j)
			{
				Triangles t = _trianglesList[j];

				for (int i = 0; i < t.UniqueTriangles.Size; ++i)
				{
					vertexBufferA = _vertexBuffers[0];
                    // Buffer 0 is reset and seeded with the original triangle, and plane 0 reads
                    // from it.
                    vertexBufferA.Discard();
					var uniqueTriangle = t.UniqueTriangles.Data[i];
					if (uniqueTriangle.stamp != _stamp)
					{
						uniqueTriangle.stamp = _stamp;
						{
                            vertexBufferA.AddUnsafe(ref uniqueTriangle.v0);
						    vertexBufferA.AddUnsafe(ref uniqueTriangle.v1);
						    vertexBufferA.AddUnsafe(ref uniqueTriangle.v2);
						}

                        for (int k = 0; k < shadow.ShadowPlanes.Length; ++k)
						{
							var sp = shadow.ShadowPlanes[k];

                            // Even planes read buffer 0 and write buffer 1, and odd planes do the
                            // reverse, so after the last plane vertexBufferB holds the clipped
                            // result; with three planes the flow is 0→1, 1→0, 0→1.
                            int v = k & 1;
                            int u = 1 - v;
                            vertexBufferA = _vertexBuffers[v];
                            vertexBufferB = _vertexBuffers[u];
                            vertexBufferB.Discard();
                            
                            for(int m = 0; m < vertexBufferA.Size; m += 3)
                            {
                                var t0 = vertexBufferA.Data[m];
                                var t1 = vertexBufferA.Data[m + 1];
                                var t2 = vertexBufferA.Data[m + 2];
                                
                                // Evaluates each vertex against the plane as (x,y,z)·p + w.
                                // Vertices with a negative value lie on the clipped side; they are
                                // counted in distIndex and their value is turned into an absolute
                                // distance.
                                float w0 = sp.x * t0.x + sp.y * t0.y + sp.z * t0.z + sp.w;
                                float w1 = sp.x * t1.x + sp.y * t1.y + sp.z * t1.z + sp.w;
                                float w2 = sp.x * t2.x + sp.y * t2.y + sp.z * t2.z + sp.w;

                                bool d0 = w0 < 0;
                                bool d1 = w1 < 0;
                                bool d2 = w2 < 0;
                                int distIndex = 0;

                                if (d0)
                                {
                                    w0 = -w0;
                                    distIndex++;
                                }
                                if (d1)
                                {
                                    w1 = -w1;
                                    distIndex++;
                                }
                                if (d2)
                                {
                                    w2 = -w2;
                                    distIndex++;
                                }

                                // If all three vertices are outside, the triangle is dropped; if
                                // none are outside, it is copied unchanged.
                                if (distIndex == 3)
                                {
                                    continue;
                                }
                                else if (distIndex == 0)
                                {
                                    vertexBufferB.AddUnsafe(ref t0);
                                    vertexBufferB.AddUnsafe(ref t1);
                                    vertexBufferB.AddUnsafe(ref t2);
                                    continue;
                                }
                                else if (distIndex == 1)
                                {
                                    // One vertex outside: the corners are rotated cyclically so
                                    // that p0 is that vertex, which keeps the winding order.
                                    if (d0)
                                    {
                                        p0 = t0;
                                        p1 = t1;
                                        p2 = t2;

                                        dist0 = w0;
                                        dist1 = w1;
                                        dist2 = w2;
                                    }
                                    else if (d1)
                                    {
                                        p0 = t1;
                                        p1 = t2;
                                        p2 = t0;

                                        dist0 = w1;
                                        dist1 = w2;
                                        dist2 = w0;

                                    }
                                    else
                                    {
                                        p0 = t2;
                                        p1 = t0;
                                        p2 = t1;

                                        dist0 = w2;
                                        dist1 = w0;
                                        dist2 = w1;
                                    }
                                }
                                else
                                {
                                    // Two vertices outside: the corners are rotated so that p0 is
                                    // the single inside vertex.
                                    if (!d0)
                                    {
                                        p0 = t0;
                                        p1 = t1;
                                        p2 = t2;

                                        dist0 = w0;
                                        dist1 = w1;
                                        dist2 = w2;
                                    }
                                    else if (!d1)
                                    {
                                        p0 = t1;
                                        p1 = t2;
                                        p2 = t0;

                                        dist0 = w1;
                                        dist1 = w2;
                                        dist2 = w0;
                                    }
                                    else
                                    {
                                        p0 = t2;
                                        p1 = t0;
                                        p2 = t1;

                                        dist0 = w2;
                                        dist1 = w0;
                                        dist2 = w1;
                                    }
                                }


                                // Finds the edge crossing points by similar triangles on the
                                // absolute distances; with dist0 = 1 and dist1 = 3, f0 = 0.25, so
                                // newVertex0 lies a quarter of the way from p0 to p1.
                                float dl0 = dist1 + dist0;
                                float f0 = dist0 / dl0;
                                var newVertex0 = p0 + (p1 - p0) * f0;

                                float dl1 = dist2 + dist0;
                                float f1 = dist0 / dl1;
                                var newVertex1 = p0 + (p2 - p0) * f1;

                                // Cutting off one corner leaves the quad p1, p2, newVertex1,
                                // newVertex0, emitted as two triangles; cutting off two corners
                                // leaves the triangle p0, newVertex0, newVertex1.
                                if (distIndex == 1)
                                {
                                    vertexBufferB.AddUnsafe(ref newVertex0);
                                    vertexBufferB.AddUnsafe(ref p1);
                                    vertexBufferB.AddUnsafe(ref newVertex1);
                                    vertexBufferB.AddUnsafe(ref p1);
                                    vertexBufferB.AddUnsafe(ref p2);
                                    vertexBufferB.AddUnsafe(ref newVertex1);
                                }
                                else
                                {
                                    vertexBufferB.AddUnsafe(ref p0);
                                    vertexBufferB.AddUnsafe(ref newVertex0);
                                    vertexBufferB.AddUnsafe(ref newVertex1);
                                }
                            }
						}

                        // Packs the car's atlas slot into y: slot 2 with y = 0.64 gives 0.005 +
                        // 2.5 = 2.505, and the integer part stays equal to the slot while y lies
                        // in [-64, 64).
                        float z = shadow.ShadowMapIndex + 0.5f;
                        for (int k = 0; k < vertexBufferB.Size; ++k)
                        {
                            var v = vertexBufferB.Data[k];
                            v.y = v.y / 128 + z;
                            _vertices.Add(ref v);
                        }
					}
				}
			}
		}
        
        // The index list is simply 0..n-1 over the vertex list. It is regrown, and uploaded
        // together with the vertices, only when the vertex count outgrows it; otherwise only the
        // vertices are sent.
        if (_triangles.Size < _vertices.Size)
		{
            _triangles.Discard();
            for (int i = 0; i < _vertices.Size; ++i)
            {
                _triangles.Add(i);
            }
            _shadowReceiver.ReceiverMesh.SetPersistentVertices(_vertices.Data);
			_shadowReceiver.ReceiverMesh.SetPersistentTriangles(_triangles.Data);
		}
		else
		{
			_shadowReceiver.ReceiverMesh.SetDynamicVertices(_vertices.Data);
		}
		// Hands the filled mesh to the MeshFilter and swaps the DynamicMesh buffers.
		_shadowReceiver.Apply();
	}
    
	/// <summary>
	/// Pushes colour, smoothing and atlas every frame, so Inspector edits take effect immediately,
	/// in edit mode too.
	/// </summary>
	private void UpdateShaderParams()
	{
		Shader.SetGlobalColor(_shadowColorPropertyId, _shadowColor);
		// The range around 0.5 is sent pre-scaled: smoothness 0.2 gives min 0.3, max 0.7, clamp
		// 2.5 and the vector (0.75, 0.7, horizon, 2.5).
		var min = 0.5f - _smoothness;
		var max = 0.5f + _smoothness;
		var clamp = 1 / (max - min);
		Shader.SetGlobalVector(_shadowSmoothParamsPropertyId, new Vector4(min * clamp, max, _horizontSmoothnes, clamp));
		Shader.SetGlobalTexture(_shadowAtlasPropertyId, _shadowMapAtlas);
	}

	/// <summary>
	/// Collects every CarShadow in the scene into CarShadows and creates a new atlas. The first
	/// four cars get slots 0 to 3, and any unused slot is cleared. Without a light it returns
	/// before CarShadows is set.
	/// </summary>
	public void GenerateShadowMapAtlas()
	{
		if (_shadowLight == null)
		{
			if (Application.isPlaying)
			{
				UnityEngine.Debug.LogError("Light are not assigned to CarShadowManager. Unable to generate shadow map.");
			}
			return;
		}

		CarShadows = new System.Collections.Generic.List<CarShadow>();
		CarShadows.AddRange(FindObjectsOfType(typeof(CarShadow)) as CarShadow[]);

		int framesSize = (int)Mathf.Sqrt(ShadowFramesCount);
		if (!Mathf.IsPowerOfTwo(framesSize))
		{
			UnityEngine.Debug.LogError("framesSize must be pow of two");
			return;
		}
		int atlasResolutionX = ShadowFrameResolution * framesSize;
		int atlasResolutionY = ShadowFrameResolution * framesSize;

		// With 8 frames of 64 pixels per side, each side is 512, so the texture is 1024 by 1024.
		_shadowMapAtlas = new Texture2D(atlasResolutionX * 2, atlasResolutionY * 2, TextureFormat.Alpha8, false);
		_shadowMapAtlas.name = "ShadowMapAtlas";
		// Not saved with the scene or build; OnDestroy destroys it.
		_shadowMapAtlas.hideFlags = HideFlags.DontSave | HideFlags.DontSaveInBuild | HideFlags.DontSaveInEditor;

        // Cars beyond the fourth get no slot but remain in CarShadows.
        var carShadowsCount = Mathf.Clamp(CarShadows.Count, 0, 4);
        for (int i = 0; i < carShadowsCount; ++i)
		{
			CarShadows[i].InitCarShadowMap(ShadowFrameResolution, framesSize, ShadowFrameResolution, i, _shadowMapAtlas);
		}
		for (int i = carShadowsCount; i < 4; ++i)
		{
			CarShadow.ClearShadowMapSlot(framesSize, ShadowFrameResolution, i, _shadowMapAtlas);
		}
		// Uploads to the GPU without mipmaps and drops the CPU-side copy, so the texture is no
		// longer readable afterwards.
		_shadowMapAtlas.Apply(false, true);
	}

    /// <summary>
    /// Merges the meshes of every RoadCollider into the receiver's vertex and index lists, then
    /// builds the triangle grid over their combined XZ bounds. If no collider exists, it logs an
    /// error and leaves TriangleMap unset.
    /// </summary>
    public void GenerateShadowReceiver() 
	{
		_shadowReceiver = new CarShadowReceiver();
		_shadowReceiver.Init();

		var roadColliders = FindObjectsOfType<RoadCollider> ();
		if (roadColliders.Length == 0)
		{
			UnityEngine.Debug.LogError ("Can't find shadow receiver geometry");
			return;
		}

		var bounds = roadColliders [0].meshRenderer.bounds;
		
		for (int i = 0; i < roadColliders.Length; i++)
		{
			bounds.Encapsulate (roadColliders [i].meshRenderer.bounds);

			var indices = roadColliders [i].triangles;
			// Indices are rebased by the vertex count before this collider's vertices are
			// appended; after a first collider with 100 vertices, index 5 of the second becomes
			// 105.
			foreach (var j in indices)
			{
				_shadowReceiver.Indices.Add (j + _shadowReceiver.Vertices.Size);
			}
			// Lifts the receiver 0.01 units above the road surface.
			Vector3 offset = new Vector3 (0, 0.01f, 0);
			Vector3[] vertices = roadColliders [i].vertices;
			foreach (var v in vertices) 
			{
				_shadowReceiver.Vertices.Add (v + offset);
			}
		}
		
		_shadowReceiver.Bounds = bounds;
		_shadowReceiver.TriangleMap = new CarShadowTriangleMap (new Vector2 (_shadowReceiver.Bounds.min.x, _shadowReceiver.Bounds.min.z), new Vector2 (_shadowReceiver.Bounds.max.x, _shadowReceiver.Bounds.max.z), _cellsSize);
		_shadowReceiver.TriangleMap.Insert (_shadowReceiver.Indices, _shadowReceiver.Vertices);
	}
	
	/// <summary>
	/// Destroys leftover GameObjects named ShadowReceiver, except the current receiver's;
	/// _shadowReceiver must already exist, because it is dereferenced for every name match.
	/// </summary>
	public void Cleanup()
	{
		var gos = FindObjectsOfType<GameObject>();
		int counter = 0;
		foreach(var go in gos)
		{
			if (go.name == "ShadowReceiver" && go != _shadowReceiver.ReceiverGameObject)
			{
				counter++;
				DestroyImmediate(go);
			}
		}
		if (counter != 0)
		{
			UnityEngine.Debug.Log(counter + " objects cleaned up");
		}
	}
}
