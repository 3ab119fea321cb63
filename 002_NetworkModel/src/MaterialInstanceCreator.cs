/*
 * In play mode, gives this hierarchy's mesh and skinned-mesh renderers their own material copies.
 * It makes one clone per distinct shared material, repoints child MaterialSetupers to the clones,
 * and destroys the clones when the component is destroyed.
 */
using System.Collections.Generic;
using UnityEngine;

public class MaterialInstanceCreator : MonoBehaviour
{
	Material[] newMaterialsArray;
	void Awake()
	{
		if (!Application.isPlaying)
		{
			return;
		}

		Renderer[] renderers = GetComponentsInChildren<Renderer>();
		// Map for reusing cloned materials
		Dictionary<Material, Material> cloneMap = new Dictionary<Material, Material>();
		foreach (Renderer renderer in renderers)
		{
			// Forget about animations and any special effects related renderers
			if (!(renderer is MeshRenderer || renderer is SkinnedMeshRenderer))
			{
				continue;
			}

			Material[] materials = renderer.sharedMaterials;
			Material[] clonedMaterials = new Material[materials.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				Material material = materials[i];

				// Null slots stay null so that slot indexes stay aligned with the originals.
				if (material == null)
				{
					clonedMaterials[i] = null;
					continue;
				}

				Material cloneMat = null;
				// A material used by several renderers or slots is cloned once and reused, so
				// renderers that shared it still share its clone.
				if (!cloneMap.TryGetValue(material, out cloneMat))
				{
					// create or clone material
					cloneMat = Instantiate(material);
					cloneMap.Add(material, cloneMat);
				}
				clonedMaterials[i] = cloneMat;
			}

			renderer.sharedMaterials = clonedMaterials;
		}

		// Patch MaterialSetupers
		MaterialSetuper[] setupers = GetComponentsInChildren<MaterialSetuper>();
		foreach (MaterialSetuper setuper in setupers)
		{
			setuper.PatchMaterialRef(cloneMap);
		}

		newMaterialsArray = new Material[cloneMap.Values.Count];
		
		int k = 0;
		foreach (Material mat in cloneMap.Values)
		{
			newMaterialsArray[k++] = mat;
		}
	}

	void OnDestroy()
	{
		for (int i=0; i<newMaterialsArray.Length; i++)
		{
			DestroyImmediate(newMaterialsArray[i]);
		}
	}
}
