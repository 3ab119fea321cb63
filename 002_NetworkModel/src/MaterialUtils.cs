/*
 * Sets one texture or vector shader property, identified by its property id, on every material in
 * the given array.
 */
using UnityEngine;

public class MaterialUtils {
	public MaterialUtils() {
	}

	public static void setTexture(int propertyId, Texture texture, Material[] materials) {
		foreach (Material mat in materials) {
			mat.SetTexture(propertyId, texture);
		}
	}

	public static void setVector(int propertyId, Vector4 vector, Material[] materials) {
		foreach (Material mat in materials) {
			mat.SetVector(propertyId, vector);
		}
	}
}
