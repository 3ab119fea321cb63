/*
 * Selects a clear-coat type from a toggle row. The materials list is indexed in the same order as
 * the toggles.
 */
using UnityEngine;
using System.Collections.Generic;

public class CarMaterialList : ToggleSelector
{
	public List<ClearCoatType> materials = new List<ClearCoatType>();
	
	public ClearCoatType currentMaterial
	{
		get { return materials[selected]; }
		set {
			// A value not in the list leaves the selection unchanged.
			var idx = materials.FindIndex((mat) => { return mat == value; });
			if (idx >= 0)
				Select(idx);
		}
	}
}
