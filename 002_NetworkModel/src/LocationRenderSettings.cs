/*
 * Publishes a scene's fog, directional lights, ambient colour and a generated road specular
 * cubemap to shaders as global properties, and loads environment reflection cubemaps at three
 * detail levels. Init runs the steps in a fixed order: cubemap generators first, since they
 * receive this component, then lighting, fog and sun path, and it records the component as the
 * static instance last. Awake runs Init. OnEnable loads the reflection cubemaps and then runs Init
 * again in the editor, or when another component is the instance. In the editor, Update reruns
 * Init every frame so inspector edits show at once. The generated cubemaps belong to this
 * component and are destroyed before each regeneration and on destroy.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LocationRenderSettings : MonoBehaviour 
{
	#region Members

	/// <summary>
	/// Set by the last Init call, and cleared in OnDestroy only if it still points at this
	/// component.
	/// </summary>
	private static LocationRenderSettings mInstance;

	#region Fog Settings

	public bool fogEnabled;
	public Color fogColor;
	public float fogDensity;

	public float linearFogStart;
	public float linearFogEnd;

	#endregion

	#region Light Sources

	public Light LightSource1;
	public Light LightSource2;
	public Light LightSource3;

	#endregion

	#region Ambient light

	public Color Ambient = new Color(0,0,0,0);
	public Cubemap DiffuseCubeMap;

	#endregion

	#region Environment reflection

	/// <summary>
	/// Indexed by (int)ReflectionType; filled by InitReflectionCubemap and released with
	/// Resources.UnloadAsset in OnDisable.
	/// </summary>
	private Cubemap[] _reflectionCubeMap = new Cubemap[ReflectionTypeHelper.Count];
	public Texture2D[] ReflectionMapTunnel = new Texture2D[ReflectionTypeHelper.Count];
	public float AxisScale = 1f;
	public float AxisReflectionScale = 1f;
	public float AngleReflectionScale = 0.25f;

	#endregion

	#region Sun path

	public Light SunPathLightSource;
	public float RoadShininess = 47;
	public float RoadSpecularIntensityMin = -0.3f;
	public float RoadSpecularIntensityMax = 2f;
	public Cubemap RoadSpecularCubemap;
	public float RoadSpecularCubemapCompressionFactor = 2;

	#endregion

	public bool useShopCubemap = false;
	public bool useGarageCubemap = false;
	public bool useWWCubemap = false;
	public bool useWWSimpleCubemap = false;
	public bool useMapScreenCubemap = false;

	/// <summary>
	/// When set, OnEnable adds a StaticSceneHelper to each camera in Camera.allCameras that has
	/// none yet.
	/// </summary>
	[HideInInspector]
	public bool _optimized;

	#endregion

	#region Properties

	public static LocationRenderSettings instance
	{
		get { return mInstance; }
	}

	public Cubemap[] ReflectionMapCube
	{
		get { return _reflectionCubeMap; }
	}

	#endregion

	#region Methods


	void Awake()
	{
		Init();
	}

	void OnDestroy()
	{
		if (RoadSpecularCubemap != null)
		{
			DestroyImmediate(RoadSpecularCubemap);
		}

		if (DiffuseCubeMap != null)
		{
			DestroyImmediate(DiffuseCubeMap);
		}
		if (mInstance == this)
		{
			mInstance = null;
		}
	}

	void OnEnable()
	{
		InitReflectionCubemap();

		// In play mode Awake has already run Init, so it repeats here only when another component
		// has become the instance; in the editor it always runs.
		if (!Application.isPlaying || mInstance != this)
		{
			Init();
		}

		if (_optimized)
		{
			Camera[] allCameras = Camera.allCameras;
			foreach (Camera cam in allCameras)
			{
				if (cam.gameObject.GetComponent<StaticSceneHelper>() == null) 
				{
					cam.gameObject.AddComponent<StaticSceneHelper>();
				}
			}
		}
	}

	void SafeUnloadCubemap(ReflectionType rType)
	{
		if (_reflectionCubeMap[(int)rType] != null)
		{
			Resources.UnloadAsset(_reflectionCubeMap[(int)rType]);
		}
	}

	void OnDisable()
	{
		SafeUnloadCubemap(ReflectionType.HighDetail);
		SafeUnloadCubemap(ReflectionType.MediumDetail);
		SafeUnloadCubemap(ReflectionType.LowDetail);
	}

	void Update()
	{
		// In edit mode every setting is reapplied each frame so inspector changes take effect; in
		// play mode they are applied at Awake and enable only, while fog globals refresh every
		// frame.
		if (!Application.isPlaying)
		{
			Init();
		}
		UpdateFog();
	}

	public void Init()
	{
		// Runs first because the generators are handed this component; forceUpdate is true only
		// outside play mode.
		InitCubemapGenerators(!Application.isPlaying);
		InitReflection();
		InitLighting();
		InitFog();
		InitSunPath();
		mInstance = this;
	}

	#region Init methods

	Cubemap LoadCubemap(string path)
	{
		return ResourcesLoader.Load(path) as Cubemap;
	}
	void InitReflectionCubemap()
	{
		// The flags are checked in order and the first one set wins; with none set the default
		// path stays. The medium and low maps use the same path with _medium and _low added.
		string cubemapPath = "EnvironmentMaps/SunnyTownEmap";
		if (useShopCubemap)
		{
			cubemapPath = "EnvironmentMaps/ShopEmap";
		}
		else
		if (useGarageCubemap)
		{
			cubemapPath = "EnvironmentMaps/GarageEmap";
		}
		else
		if (useWWCubemap)
		{
			cubemapPath = "EnvironmentMaps/wwEmap";
		}
		else
		if (useWWSimpleCubemap)
		{
			cubemapPath = "EnvironmentMaps/ww_simple_Emap";
		}
		else
		if (useMapScreenCubemap)
		{
			cubemapPath = "EnvironmentMaps/MapScreenEmap";
		}


		_reflectionCubeMap[(int)ReflectionType.HighDetail] = LoadCubemap(cubemapPath);
		_reflectionCubeMap[(int)ReflectionType.MediumDetail] = LoadCubemap(cubemapPath + "_medium");
		_reflectionCubeMap[(int)ReflectionType.LowDetail] = LoadCubemap(cubemapPath + "_low");
	}

	#region Shader common globals

	public static Color GetLightColor(Light lightSource)
	{
		// A null or non-directional light yields black, so an empty slot is uploaded as black; the
		// colour is premultiplied by intensity.
		if (lightSource != null && lightSource.type == LightType.Directional)
		{
			return lightSource.color * lightSource.intensity;
		}

		return Color.black;
	}

	public static Vector3 GetLightDirection(Light lightSource)
	{
		if (lightSource != null && lightSource.type == LightType.Directional)
		{
			// The negated forward vector points from the scene toward the light; a null or
			// non-directional light gives the zero vector.
			return -(lightSource.transform.forward);
		}

		return Vector4.zero;
	}

	public static void UpdateViewProjection(Camera camera, bool revertY)
	{
		Matrix4x4 vp = camera.projectionMatrix * camera.worldToCameraMatrix;
		Shader.SetGlobalVector("global_VP_row0", vp.GetRow(0));

		// Row 1 is negated only when revertY is requested and the code runs in the Windows editor
		// or on Metal.
		bool flipProjection = Application.platform == RuntimePlatform.WindowsEditor 
			|| GpuInfo.isMetalApi;
		Shader.SetGlobalVector("global_VP_row1", flipProjection && revertY ? -vp.GetRow(1) : vp.GetRow(1));

		// Averaging rows 2 and 3 maps clip z from [-w, w] to [0, w], so after division depth runs
		// from 0 to 1: z/w = -1 becomes 0 and z/w = 1 stays 1.
		Shader.SetGlobalVector("global_VP_row2", (vp.GetRow(2) + vp.GetRow(3)) * 0.5f);
		Shader.SetGlobalVector("global_VP_row3", vp.GetRow(3));
	}

	static Matrix4x4 GetWorldToCubemap(Vector3 lightDirection, float compressionFactor)
	{
		// p2 mirrors the light direction in x and z, p0 is perpendicular to both, and p1 completes
		// the frame. A direction with no horizontal part, including the zero vector for a missing
		// light, is parallel to p2, so p0, p1 and rows 0 and 2 come out zero.
		Vector3 p2 = new Vector3(-lightDirection.x, lightDirection.y, -lightDirection.z);
		Vector3 p0 = Vector3.Cross(p2, lightDirection).normalized;
		Vector3 p1 = Vector3.Cross(p0, p2);

		// x and z are the 45-degree diagonals of p0 and p1, scaled by compressionFactor; row 1
		// keeps p2 unscaled.
		Vector3 x = (p0 + p1).normalized * compressionFactor;
		Vector3 z = (p0 - p1).normalized * compressionFactor;

		Matrix4x4 m = Matrix4x4.identity;
		m.SetRow(0, x);
		m.SetRow(1, p2);
		m.SetRow(2, z);

		return m;
	}

	#endregion

	void InitFog()
	{
		RenderSettings.fog = fogEnabled;
		RenderSettings.fogColor = fogColor;
		RenderSettings.fogDensity = fogDensity;
		RenderSettings.fogStartDistance = linearFogStart;
		RenderSettings.fogEndDistance = linearFogEnd;

		if (fogEnabled)
		{
			// Linear fog factor is end/(end-start) - dist/(end-start): with start 10 and end 110,
			// z = -0.01 and w = 1.1, giving 1 at distance 10 and 0 at distance 110.
			Shader.SetGlobalVector(
				"global_unity_FogParams", 
				new Vector4(
					0f,
					0f,
					-1f / (linearFogEnd - linearFogStart),
					linearFogEnd / (linearFogEnd - linearFogStart)
				));
			Shader.SetGlobalColor("global_unity_FogColor", RenderSettings.fogColor);
		}
		else
		{
			Shader.SetGlobalVector("global_unity_FogParams", Vector4.zero);
			Shader.SetGlobalColor("global_unity_FogColor", Color.black);
		}
	}

	void InitReflection()
	{
	}

	void InitLighting()
	{
		SetupLightSource(LightSource1, 1);
		SetupLightSource(LightSource2, 2);
		SetupLightSource(LightSource3, 3);
		Shader.SetGlobalColor("global_Ambient", Ambient);

		// When the size is zero, no diffuse cubemap is generated or uploaded. Otherwise the
		// previous cubemap is destroyed before it is replaced, so repeated Init calls don't pile
		// up textures.
		if (QualityManager.diffuseCubemapSize > 0)
		{
			if (DiffuseCubeMap != null)
			{
				DestroyImmediate(DiffuseCubeMap);
			}
			DiffuseCubeMap = DiffuseCubemapGenerator.generate(.5f * Color.white);
			Shader.SetGlobalTexture("global_DiffuseCubemap", DiffuseCubeMap);
		}
	}

	void InitCubemapGenerators(bool forceUpdate = false)
	{
		DiffuseCubemapGenerator.setCubemapSize(QualityManager.diffuseCubemapSize);
		DiffuseCubemapGenerator.setRenderSettings(this);
		SpecularCubemapGenerator.SetCubemapSize(QualityManager.specularCubemapSize);
		SpecularCubemapGenerator.SetRenderSettings(this, forceUpdate);
	}

	void InitSunPath()
	{
		Vector3 mainLightDirection = GetLightDirection(SunPathLightSource);
		Color mainLightColor = GetLightColor(SunPathLightSource);
		Matrix4x4 world2SunPath = GetWorldToCubemap(mainLightDirection, RoadSpecularCubemapCompressionFactor);
		// The three weights sum to 1, so a grey input g scales to g*k. With min -0.3 and max 2, k
		// = 2.3 and the constant is (0.69, 1.334, 0.276, -0.15).
		float k = RoadSpecularIntensityMax - RoadSpecularIntensityMin;
		// we have to mostly shift matrix up by RoadSpecularIntensityMin (/2 cause of (1,-1) -> (0,1) texturespace)
		Vector4 roadSpecularIntensityConst = new Vector4(0.3f * k, 0.58f * k, 0.12f * k, 0.5f * RoadSpecularIntensityMin);

		// The cubemap is regenerated on every Init, so the old texture is destroyed first.
		if (RoadSpecularCubemap != null)
		{
			DestroyImmediate(RoadSpecularCubemap);
		}
		RoadSpecularCubemap = SunPathGenerator.Generate(mainLightDirection, mainLightColor, 
		                                                RoadShininess, RoadSpecularCubemapCompressionFactor);

		Shader.SetGlobalMatrix("global_World2SunPathMap", world2SunPath);
		Shader.SetGlobalVector("global_RoadSpecularIntensityConst", roadSpecularIntensityConst);
		Shader.SetGlobalTexture("global_RoadSpecularCubemap", RoadSpecularCubemap);
	}

	void SetupLightSource(Light lightSource, int index)
	{
		// Indexes 1 to 3 build names such as global_LightDirection2 and global_LightColor2.
		Shader.SetGlobalVector(string.Format("global_LightDirection{0}", index), GetLightDirection(lightSource));
		Shader.SetGlobalColor(string.Format("global_LightColor{0}", index), GetLightColor(lightSource));	
	}

	void UpdateFog()
	{
		Vector4 fogParams = Vector4.zero;
		if (RenderSettings.fog)
		{
			// y is invFogEnd times fogEndDistance, which is 1 for any nonzero end. With end 100
			// and fog alpha 0.5: x = -0.01, y = 1, z = 50. With fog off, x = 0 and y = 1.
			float invFogEnd = 1f / RenderSettings.fogEndDistance;
			fogParams.x = -invFogEnd;
			fogParams.y = invFogEnd * RenderSettings.fogEndDistance;
			fogParams.z = RenderSettings.fogEndDistance * fogColor.a;
		}
		else
		{
			fogParams.x = 0f;
			fogParams.y = 1f;
		}
		Shader.SetGlobalColor(Snid.inst.global_FogColor, fogColor);
		Shader.SetGlobalVector(Snid.inst.global_FogParams, fogParams);
	}

	/// <summary>
	/// Fills a cubemap with Blinn-Phong highlights of the sun seen against an upward normal,
	/// evaluated in the space of GetWorldToCubemap.
	/// </summary>
	class SunPathGenerator : CubemapFiller.IFiller<Color>
	{
		private const int CubeMapSize = 32;
		readonly Color Black = new Color(0, 0, 0, 1);

		private Vector3 V, L, N;
		private Color lightColor;
		private float shininess;
		private Matrix4x4 worldToCubemap;
		private float decompressionFactor;
		
		private float threshold;

		SunPathGenerator(Vector3 lightDirection, Color lightColor, float shininess, float compressionFactor)
		{
			this.lightColor = lightColor;
			this.shininess = shininess;
			// The matrix is built uncompressed; getColor divides x and z by the compression
			// instead.
			this.worldToCubemap = GetWorldToCubemap(lightDirection, 1);
			
			this.decompressionFactor = 1f / compressionFactor;
			this.L = worldToCubemap.MultiplyVector(lightDirection).normalized;
			this.N = worldToCubemap.MultiplyVector(Vector3.up);
			
			// At or below this value of N·H, raising it to shininess gives at most 1/255, one
			// 8-bit step. For shininess 47 the threshold is about 0.889.
			threshold = Mathf.Pow(1 / 255f, 1 / shininess);
		}
		
		public static Cubemap Generate(Vector3 lightDirection, Color lightColor, float shininess, float compressionFactor)
		{
			Cubemap cubemap = new Cubemap(CubeMapSize, TextureFormat.ARGB32, true);
			cubemap.name = "RoadSpecular." + cubemap.width;
			cubemap.filterMode = FilterMode.Bilinear;
			
			CubemapStorage<Color> storage = new CubemapStorage<Color>(cubemap.width);
			
			CubemapFiller.fillCubemap(storage, new SunPathGenerator(lightDirection, lightColor,
		                                                        shininess, compressionFactor));
			
			for (int face = 0; face < 6; face++)
				cubemap.SetPixels(storage.getFace(face), (CubemapFace)face);
			
			// Rebuilds the mipmaps and drops the CPU copy, so the pixels can't be read or written
			// from script afterwards.
			cubemap.Apply(true, true);
			
			return cubemap;
		}

		Color CubemapFiller.IFiller<Color>.getColor(Vector3 direction)
		{
			// Scaling x and z by 1/compression undoes the compression built into rows 0 and 2 of
			// global_World2SunPathMap. Lookups made through that matrix therefore land on the
			// matching highlight.
			V.x = direction.x * decompressionFactor;
			V.y = direction.y;
			V.z = direction.z * decompressionFactor;

			// H is the half vector between view and light, and its dot product with N is the
			// specular term.
			Vector3 H = (V.normalized + L).normalized;
			
			float specularStrength = N.x * H.x + N.y * H.y + N.z * H.z;

			// Any value that would round to zero in 8 bits is written as opaque black.
			if (specularStrength <= threshold)
			{
				return Black;
			}

			return lightColor * Mathf.Pow(specularStrength, shininess);
		}
	}

	#endregion
	#endregion
}
