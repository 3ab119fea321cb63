/*
 * On the first Touch, creates one GameObject that survives scene loads, whose Update calls
 * CompressedTexture.RestoreAfterGfxDeviceLost every frame.
 */
using UnityEngine;

public class CompressedTextureListener : MonoBehaviour
{
	private static CompressedTextureListener _instance;

	public static void Touch()
	{
		// The _instance check means repeated Touch calls create only one object.
		if (_instance == null)
		{
			GameObject gameObject = new GameObject("CompressedTextureListener");
			DontDestroyOnLoad(gameObject);
			_instance = gameObject.AddComponent<CompressedTextureListener>();
		}
	}

	private void Update()
	{
		CompressedTexture.RestoreAfterGfxDeviceLost();
	}
}
