/*
 * Holds the settings a MaterialSetuper applies; OnEnable replaces null settings with new defaults
 * so the setuper's accessors always find objects.
 */
using UnityEngine;

public class MaterialSetuperAsset : ScriptableObject
{
	public ReflectionSettings reflectionSettings;
	public SpecularSettings specularSettings;
	public Texture texture;
	public Color color = Color.white;

	void OnEnable()
	{
		if (reflectionSettings == null)
			reflectionSettings = new ReflectionSettings();

		if (specularSettings == null)
			specularSettings = new SpecularSettings();
	}
}
