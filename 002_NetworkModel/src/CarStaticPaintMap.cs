/*
 * Renders a car's static paint map into a render texture. It clears the texture, then draws each
 * part's fill mesh once per submesh, using that submesh's diffuse color, the part's diffuse and
 * specular maps, and an optional static decal. Two materials are shared by all instances through
 * static fields and are created lazily from the serialized shaders. The decals variant is used
 * when an aerography layer is passed, and it also receives that layer and an ambient occlusion
 * map. Clear drops the shared material references, so the next render creates them again.
 */
using UnityEngine;


using Object = UnityEngine.Object;

[ExecuteInEditMode]
public class CarStaticPaintMap : MonoBehaviour, ICopyConstructible<CarStaticPaintMap>
{
	public class SetupData
	{
		public Material     material;
		public ClearCoatSetupData        data;
		public Mesh         fillMesh;
	}

	[SerializeField]
	private CarVisualSettings  _settings;

	[SerializeField]
	private Shader      _staticPaintMapShader;

	[SerializeField]
	private Shader      _staticPaintMapWithDecalsShader;

	private static Material     _staticPaintMapMaterial;
	private static Material     _staticPaintMapWithDecalsMaterial;

	/// <summary>
	/// One-pixel white texture used as a neutral fallback for any missing map.
	/// </summary>
	private static Texture2D    _whiteTexture;
	
	public CarVisualSettings Settings
	{
		set
		{
			_settings = value;
		}

		get
		{
			return _settings;
		}
	}

	public static void Clear()
	{
		_staticPaintMapMaterial = null;
		_staticPaintMapWithDecalsMaterial = null;
	}

	public void applyForAllParts(RenderTexture paintMap, SetupData[] setupDataArray, Texture aerographyLayer = null)
	{
		CarPaintDesc desc = _settings.Paint;

		ValidateGfxResources();

		Material usedMaterial = _staticPaintMapMaterial;

		if (aerographyLayer != null)
		{
			usedMaterial = _staticPaintMapWithDecalsMaterial;

			usedMaterial.SetTexture("_PrecomputedDecalTexture", aerographyLayer);

			if ( _settings.ambientOcclusion != null )
			{
				usedMaterial.SetTexture("_AoMap", _settings.ambientOcclusion);
			}
			else
			{
				usedMaterial.SetTexture("_AoMap", _whiteTexture);
			}
		}

		FullScreenRenderer.setRT(paintMap);
		// Clears only the color, to opaque black, before any part is drawn.
		GL.Clear(false, true, new Color(0.0f, 0.0f, 0.0f, 1.0f));

		if (desc.staticDecalMap != null)
		{
			usedMaterial.SetTexture("_StaticDecalMap", desc.staticDecalMap);
			usedMaterial.SetColor("_StaticDecalColor", desc.staticDecalColor);
		}
		else
		{
			// Without a static decal, a white map with a fully transparent color is bound.
			usedMaterial.SetTexture("_StaticDecalMap", _whiteTexture);
			usedMaterial.SetColor("_StaticDecalColor", new Color(0, 0, 0, 0));
		}

        usedMaterial.SetVector("_TexcoordScaleOffset", GpuInfo.instance.GetTexScaleOffset(QualityManager.paintMapSize, QualityManager.paintMapSize));

		foreach (SetupData data in setupDataArray)
		{
			usedMaterial.SetTexture("_DiffuseMap", data.data.diffuseMap != null ? data.data.diffuseMap : _whiteTexture);
			usedMaterial.SetTexture("_SpecularMap", data.data.specularMap != null ? data.data.specularMap : _whiteTexture);

			usedMaterial.SetFloat("_DiffSpecTileCount", (float)data.data.diffSpecTileCount);

			// Color entry i is drawn with submesh i of the fill mesh, so the number of colors
			// should match the number of submeshes.
			for (int i = 0; i < data.data.diffuseColor.Length; ++i)
			{
				usedMaterial.SetColor("_Color", data.data.diffuseColor[i]);
				usedMaterial.SetPass(0);
				Graphics.DrawMeshNow(data.fillMesh, Matrix4x4.identity, i);
			}
		}

		// Restores the default target so that later rendering does not go into the paint map.
		FullScreenRenderer.setRT(null);
	}

	private void ValidateGfxResources()
	{
		if (_staticPaintMapMaterial == null)
		{
			_staticPaintMapMaterial = new Material(_staticPaintMapShader);
		}
		if (_staticPaintMapWithDecalsMaterial == null)
		{
			_staticPaintMapWithDecalsMaterial = new Material(_staticPaintMapWithDecalsShader);
		}

		if (_whiteTexture == null)
		{
			_whiteTexture = new Texture2D(1, 1, TextureFormat.ARGB32, false);
			_whiteTexture.SetPixel(0, 0, new Color(1, 1, 1, 1));
			_whiteTexture.Apply();
		}

	}

	/// <summary>
	/// Copies the shaders from the source but keeps this component's own settings unless none are
	/// assigned.
	/// </summary>
	public void CopyFrom(CarStaticPaintMap source)
	{
		_staticPaintMapShader = source._staticPaintMapShader;
		_staticPaintMapWithDecalsShader = source._staticPaintMapWithDecalsShader;

		if (_settings == null)
		{
			_settings = source._settings;
		}
	}
}
