/*
 * Binds one target material to a MaterialSetuperAsset and pushes the asset's reflection map,
 * Fresnel constants, specular cubemap, colour and texture onto that material. SetTargetMaterial
 * turns on each setup flag whose shader properties the material has, and seeds the asset's colour
 * and texture from it. Each Apply method writes only when its flag is set and a material exists.
 * ApplyAll, which runs on enable, does nothing without an asset. Shader property ids are looked up
 * once and cached in statics.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("Graphics/MaterialSetuper")]
[ExecuteInEditMode]
public class MaterialSetuper : MonoBehaviour, ICopyConstructible<MaterialSetuper>
{
	#region Members

	[SerializeField]
	private Material _targetMaterial;

	[SerializeField]
	private Material[] _targetMaterials;

	[SerializeField]
	bool setupReflection = false;

	[SerializeField]
	bool setupSpecularCubemap = false;

	[SerializeField]
	bool setupColor = false;

	[SerializeField]
	bool setupTexture = false;

	[SerializeField]
	MaterialSetuperAsset asset;

	[SerializeField]
	bool _showInspector = true;

	#endregion

	#region Properties

	public MaterialSetuperAsset Asset { get { return asset; } set { asset = value; } }

	public Material TargetMaterial { get { return _targetMaterial; } }

	public SpecularSettings specularSettings
	{
		get { return asset.specularSettings; }
		set { asset.specularSettings = value; }
	}

	public ReflectionSettings reflectionSettings
	{
		get { return asset.reflectionSettings; }
		set { asset.reflectionSettings = value; }
	}

	public Color color
	{
		get { return asset.color; }
		set { asset.color = value; }
	}

	public Texture texture
	{
		get { return asset.texture; }
		set { asset.texture = value; }
	}

	/// <summary>
	/// -1 means the id has not been looked up yet; the _Emap and _SpecularCubemap ids below use the
	/// same lazy pattern.
	/// </summary>
	static int _fresnelConstantsID = -1;
	static int fresnelConstantsID
	{
		get
		{
			if (_fresnelConstantsID < 0)
			{
				_fresnelConstantsID = Shader.PropertyToID("_FresnelConstants");
			}
			return _fresnelConstantsID;
		}
	}

	static int _emapID = -1;
	static int emapID
	{
		get
		{
			if (_emapID < 0)
			{
				_emapID = Shader.PropertyToID("_Emap");
			}
			return _emapID;
		}
	}

	static int _specularCubemapID = -1;
	static int specularCubemapID
	{
		get
		{
			if (_specularCubemapID < 0)
			{
				_specularCubemapID = Shader.PropertyToID("_SpecularCubemap");
			}
			return _specularCubemapID;
		}
	}

	#endregion

	#region Methods

	void OnEnable()
	{
		ApplyAll();
	}

	void OnDestroy()
	{
		// When this setuper manages the specular slot, the material's current cubemap is dropped
		// from the generator's cache.
		if (_targetMaterial != null && setupSpecularCubemap)
		{
			Cubemap cubemap = _targetMaterial.GetTexture(specularCubemapID) as Cubemap;
			SpecularCubemapGenerator.RemoveFromCache(cubemap);
		}
	}

	public void SetTargetMaterial(Material material)
	{
		_targetMaterial = material;

		if (_targetMaterial == null)
		{
			return;
		}

		// Flags are only ever switched on here, so a material lacking a property leaves an earlier
		// true flag in place.
		if (_targetMaterial.HasProperty(emapID) && _targetMaterial.HasProperty(fresnelConstantsID))
			setupReflection = true;

		if (_targetMaterial.HasProperty(specularCubemapID))
			setupSpecularCubemap = true;

		if (_targetMaterial.HasProperty("_Color"))
		{
			// The colour is copied from the material only while the asset still holds its default
			// white, and the texture only while the asset has none. A main texture that isn't a
			// Texture2D is read as null.
			if (asset != null && color == Color.white)
				color = _targetMaterial.color;
			setupColor = true;
		}

		if (_targetMaterial.HasProperty("_MainTex"))
		{
			if (asset != null && texture == null)
				texture = _targetMaterial.mainTexture as Texture2D;
			setupTexture = true;
		}
	}

	public void ApplyAll()
	{
		if (asset != null)
		{
			ApplyReflectionMap();
			ApplySpecularCubemap();
			ApplyColor();
			ApplyTexture();
		}
	}

	public void ApplyReflectionMap()
	{
		if (!setupReflection || _targetMaterial == null)
		{
			return;
		}

		_targetMaterial.SetTexture(emapID, reflectionSettings.emap);
		_targetMaterial.SetVector(fresnelConstantsID, reflectionSettings.fresnelConstants);
	}

	public void ApplySpecularCubemap()
	{
		if (!setupSpecularCubemap || _targetMaterial == null)
		{
			return;
		}

		specularSettings.SetSpecularCubemap(_targetMaterial, specularCubemapID);
	}

	public void ApplyCubemapsForAllMaterials()
	{
		Renderer renderer = GetComponent<Renderer>();

		if (renderer == null)
			return;

		// Renderer.materials returns per-renderer instances, so these writes don't touch the
		// shared materials; the setup flags aren't checked here.
		if (renderer.materials != null)
		{
			foreach (Material m in renderer.materials)
			{
				specularSettings.SetSpecularCubemap(m, specularCubemapID);
				m.SetTexture(emapID, reflectionSettings.emap);
			}
		}
	}

	public void ApplyColor()
	{
		if (!setupColor || _targetMaterial == null)
		{
			return;
		}

		_targetMaterial.color = color;
	}

	public void ApplyTexture()
	{
		if (!setupTexture || _targetMaterial == null)
		{
			return;
		}

		_targetMaterial.mainTexture = texture;
	}

	public void HideInspector() 
	{
		_showInspector = false;
	}

	public void PatchMaterialRef(Dictionary<Material, Material> remap)
	{
		// A non-null target that is missing from the map makes the dictionary indexer throw
		// KeyNotFoundException.
		_targetMaterial = (_targetMaterial == null) ? null : remap[_targetMaterial];
	}

	public void CopyFrom(MaterialSetuper source)
	{
		_targetMaterial = source._targetMaterial;
		// An asset already assigned here is kept; the source's asset is taken only when this
		// setuper has none.
		if (asset == null)
		{
			asset = source.asset;
		}
		setupReflection = source.setupReflection;
		setupSpecularCubemap = source.setupSpecularCubemap;
		setupColor = source.setupColor;
		setupTexture = source.setupTexture;
		_showInspector = source._showInspector;

		// Only null settings are filled, and they are written into the asset itself, so every
		// setuper sharing that asset sees them.
		if (asset != null && reflectionSettings == null)
		{
			reflectionSettings = source.reflectionSettings;
		}
		if (asset != null && specularSettings == null)
		{
			specularSettings = source.specularSettings;
		}
	}

	#endregion
}
