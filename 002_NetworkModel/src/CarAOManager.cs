/*
 * Merges the shadow meshes of many cars into one mesh drawn with a single material whose texture
 * is an atlas of the cars' textures. Init creates the single instance; AddAO hides each car's own
 * renderer and registers it, and RemoveAO only drops it from the set drawn each frame. Start
 * builds the atlas and rendering components. Each LateUpdate appends any newly seen car's geometry
 * once, then rewrites world positions and alpha-coded UVs for all active cars. Init must run
 * before AddAO, or registrations are silently ignored.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Object = UnityEngine.Object;

public class CarAOManager : MonoBehaviour
{
	#region Static

	private static CarAOManager _instance;

	#endregion



	#region MonoBehaviour implementation

	[SerializeField]
	private Texture2D _atlas;

	private DynamicMesh _mesh;
	private MeshFilter _meshFilter;

	private List<ProjectOnRoad> _carsAO = new List<ProjectOnRoad>();
	/// <summary>
	/// Cars drawn each frame. RemoveAO takes a car out of this set only, so its offset and buffer
	/// slots stay reserved and re-adding it reuses them.
	/// </summary>
	private HashSet<ProjectOnRoad> _activeCarsAO = new HashSet<ProjectOnRoad>();
	
	/// <summary>
	/// Local-space vertices and atlas UVs are copied here once per car; the matching non-init
	/// buffers are rewritten from them every frame with world positions and alpha.
	/// </summary>
	private CarShadowBuffer<Vector3> _initVertexBuffer = new CarShadowBuffer<Vector3>(99, 0);
	private CarShadowBuffer<Vector3> _vertexBuffer = new CarShadowBuffer<Vector3>(99, 0);
	private CarShadowBuffer<Vector2> _uvBuffer = new CarShadowBuffer<Vector2>(99, 0);
	private CarShadowBuffer<Vector2> _initUvBuffer = new CarShadowBuffer<Vector2>(99, 0);
	private CarShadowBuffer<int> _trianglesBuffer = new CarShadowBuffer<int>(99, 0);

    private Dictionary<Texture2D, Rect> _textures = new Dictionary<Texture2D, Rect>();
    /// <summary>
    /// Index of each car's first vertex in the shared buffers; an entry here also marks that the
    /// car's geometry has already been appended.
    /// </summary>
    private Dictionary<ProjectOnRoad, int> _offsets = new Dictionary<ProjectOnRoad, int>();

	public static void Init()
	{
		if (Application.isPlaying)
		{
			var go = new GameObject("CarAOManager");
			_instance = go.AddComponent<CarAOManager>();
		}
	}

	private void OnDestroy()
	{
		// Only clear the static reference if it still points here, so destroying a stray copy
		// leaves the live instance registered.
		if (_instance == this)
		{
			_instance = null;
		}

		if (_mesh != null)
		{
			_mesh.DestroyImmediate();
		}
	}

	public static void AddAO(ProjectOnRoad ao)
	{
		if (_instance != null)
		{
			ao.GetComponent<Renderer>().enabled = false;
            _instance._carsAO.Add(ao);
			_instance._activeCarsAO.Add(ao);
		}
	}

	public static void RemoveAO(ProjectOnRoad ao)
	{
		if (_instance != null)
		{
			_instance._activeCarsAO.Remove(ao);
		}
	}

	private void LateUpdate()
	{
		UpdateMesh();
	}

	/// <summary>
	/// Builds the atlas only from cars added before Start, plus two fixed textures; a car added
	/// later with a new texture has no rect, and UpdateMesh leaves it out of the shared mesh.
	/// </summary>
	private void Start()
	{
        List<Texture2D> textures = new List<Texture2D>();

        foreach (ProjectOnRoad car in _carsAO)
        {
            Texture2D tx = (Texture2D)car.GetComponent<Renderer>().sharedMaterial.mainTexture;

            if (!textures.Contains(tx))
                textures.Add(tx);
        }

        Texture2D[] custom_textures = new Texture2D[]
			{
				ResourcesLoader.Load("suburban_occ") as Texture2D,
				ResourcesLoader.Load("truck_occ_01") as Texture2D
			};


        foreach (Texture2D tex in custom_textures)
        {
            if (!textures.Contains(tex))
                textures.Add(tex);
        }

        List<Rect> rects;
        // rects comes back index-aligned with textures, so rects[i] is the atlas area of
        // textures[i].
        _atlas = TextureUtils.GenerateTextureAtlas(textures, out rects, Color.clear);

        for (int i = 0; i < textures.Count; i++)
        {
            Texture2D tex = textures[i];
            if (!_textures.ContainsKey(tex))
                _textures.Add(tex, rects[i]);
        }

		this._mesh = new DynamicMesh("CarAOMesh");
		this._meshFilter = this.gameObject.AddComponent<MeshFilter>();
        
		Shader shader = Shader.Find("Optimized/CarAmbientShadow");
		Material material = new Material(shader);
        material.mainTexture = _atlas;

		MeshRenderer meshRenderer = this.gameObject.AddComponent<MeshRenderer>();
		meshRenderer.sharedMaterial = material;
	}

	#endregion



	#region Private functions

	private void UpdateMesh()
	{
        bool rebuild_mesh = false;

        _mesh.Swap();

		this._vertexBuffer.SetAllZero();

        foreach (ProjectOnRoad ao in _activeCarsAO)
		{
			Matrix4x4 transform = ao.Transform.localToWorldMatrix;

            int offset = -1;

            if (!_offsets.TryGetValue(ao, out offset))
			{
                Rect rect;
                // No atlas rect for this texture: skip the car without reserving an offset, so it
                // is tried again next frame.
                if (!_textures.TryGetValue(ao.GetComponent<Renderer>().sharedMaterial.mainTexture as Texture2D, out rect))
                    continue;

                Vector3[] vertices = ao.Mesh.vertices;
                Vector2[] uv = ao.Mesh.uv;

                // The base index is the buffer size before appending; e.g. with two 40-vertex cars
                // stored, the third starts at 80 and its triangle indices are shifted by 80.
                offset = _vertexBuffer.Size;

                _offsets.Add(ao, offset);
				_initVertexBuffer.AddRange(vertices);
                _vertexBuffer.AddRange(vertices);


                for (int i = 0; i < uv.Length; i++)
                {
                    Vector2 v = uv[i];
                    //Копируем для вычисления uv
                    v.x *= rect.width;
                    v.y *= rect.height;
                    v.x += rect.x;
                    v.y += rect.y;

                    //Если мы збирали UV atlas із даних меша машин, то некоторые uv из-за oveflow могут получиться > atlas.width
                    //что creates a big tile white square
                    v.x = Mathf.Clamp(v.x, 0f, 0.999f);

                    _initUvBuffer.Add(ref v);
                    _uvBuffer.Add(ref v);

                }

                int[] triangles = ao.Mesh.triangles;
				for (int i = 0; i < triangles.Length; ++i)
				{
					_trianglesBuffer.Add(triangles[i] + offset);
				}

                rebuild_mesh = true;
			}

			for (int i = 0; i < ao.Mesh.vertexCount; ++i)
			{
				int index = offset + i;
				MathUtils.MatrixMultiplyPointFast(ref _vertexBuffer.Data[index], ref transform, ref _initVertexBuffer.Data[index]);

                Vector2 uv = _initUvBuffer.Data[index];
				// The whole part of u carries floor(100 * Alpha), e.g. Alpha 0.37 adds 37, while
				// the fractional part stays the atlas coordinate; the earlier clamp below 1 keeps
				// the two apart.
				uv.x += Mathf.Floor(100 * ao.Alpha);
				_uvBuffer.Data[index] = uv;
			}
		}

		// A new car changed the vertex, UV and triangle layout, so all three are set as persistent
		// data; otherwise only positions and UVs changed and are pushed as dynamic data.
		if (rebuild_mesh)
		{
			this._mesh.SetPersistentVertices(this._vertexBuffer.Data);
			this._mesh.SetPersistentUv0(this._uvBuffer.Data);
			this._mesh.SetPersistentTriangles(this._trianglesBuffer.Data);
		}
		else
		{
			this._mesh.SetDynamicUv0(this._uvBuffer.Data);
			this._mesh.SetDynamicVertices(this._vertexBuffer.Data);
		}

		this._meshFilter.sharedMesh = this._mesh.current;
    }

	#endregion
}
