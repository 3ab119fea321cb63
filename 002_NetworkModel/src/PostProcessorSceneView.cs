/*
 * Before this object's camera renders, even in edit mode, hands the camera to
 * PostProcessor.UpdateCameraConstants.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessorSceneView : MonoBehaviour
{
	private void OnPreRender()
	{
		PostProcessor.UpdateCameraConstants(GetComponent<Camera>());
	}
}
