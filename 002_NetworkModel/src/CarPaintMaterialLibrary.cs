/*
 * Maps a paint finish to one of six template materials assigned in the inspector, clones it and
 * tints the clone with the given colour. The first switch picks the template, and a null finish,
 * an unmatched value or an unassigned template returns null before anything is created. The second
 * switch sets the colour properties each finish uses, so every successful call returns a new
 * Material.
 */
using UnityEngine;
using dr3d.model;

public class CarPaintMaterialLibrary : MonoBehaviour {

	[SerializeField]
	private Material CarbonGloss;
	[SerializeField]
	private Material Gloss;
	[SerializeField]
	private Material Matte;
	[SerializeField]
	private Material Metallic;
	[SerializeField]
	private Material Pearl;
	[SerializeField]
	private Material Normal;

	public Material createMaterial(PaintFinishType? materialType, Color color)
	{
		Material srcMaterial = null;

		if (materialType != null) {
			switch (materialType) {
			case PaintFinishType.CARBON_GLOSS:
				srcMaterial = CarbonGloss;
				break;
			case PaintFinishType.GLOSS:
				srcMaterial = Gloss;
				break;
			case PaintFinishType.MATTE:
				srcMaterial = Matte;
				break;
			case PaintFinishType.METALLIC:
				srcMaterial = Metallic;
				break;
			case PaintFinishType.PEARL:
				srcMaterial = Pearl;
				break;
			case PaintFinishType.NORMAL:
				srcMaterial = Normal;
				break;
			}
		}

		if(srcMaterial == null)
		{
			return null;
		}

		// Copy the template so that tinting never alters the shared asset or other cars using it.
		Material newMaterial = new Material(srcMaterial);

		if (materialType != null) {
			switch (materialType) {
			case PaintFinishType.CARBON_GLOSS:
				{
					newMaterial.SetColor("_Color", color);
				}
				break;
			case PaintFinishType.GLOSS:
				{
					newMaterial.SetColor("_Color", color);
					newMaterial.SetColor("_SpecularColor2", color);
				}
				break;
			case PaintFinishType.MATTE:
				{
					newMaterial.SetColor("_Color", color);
				}
				break;
			case PaintFinishType.METALLIC:
				{
					newMaterial.SetColor("_Color", color);
					HSBColor hsb = new HSBColor(color);
					// The specular hue is shifted by a sixth of the hue circle and wrapped.
					// Example: h 0.9 becomes 1.0667, then 0.0667.
					hsb.h = hsb.h+(1.0f/6.0f);
					if(hsb.h >= 1.0f)
					{
						hsb.h = hsb.h-1.0f;
					}
					Color specular = hsb.ToColor();
					newMaterial.SetColor("_SpecularColor2", specular);
				}
				break;
			case PaintFinishType.PEARL:
				{
					// The body colour is scaled to a tenth, alpha included, while the full colour
					// goes to the specular. Example: (1, 0.5, 0, 1) becomes (0.1, 0.05, 0, 0.1).
					newMaterial.SetColor("_Color", color*0.1f);
					newMaterial.SetColor("_SpecularColor2", color);
				}
				break;
			case PaintFinishType.NORMAL:
				{
					newMaterial.SetColor("_Color", color);
				}
				break;
			}
		}

		return newMaterial;
	}

}
