/*
 * Binds the camera on this object to the post-processor's context 0 while the component is
 * enabled, and binds an optional secondary camera to context 1. Disabling clears both bindings.
 * The target camera's culling mask is set to zero from OnPreCull to OnPostRender, so it draws no
 * scene geometry itself. In OnRenderObject the target camera triggers FinalCompose, and any other
 * rendering camera's id is passed to TryDiscardContents.
 */
using UnityEngine;

[ExecuteInEditMode]
public class PostProcessorAttacher : MonoBehaviour
{
	[SerializeField]
	private PostProcessor _postProcessor;

	private Camera _targetCamera;

	private Camera _secondaryCamera;

	private int _prevCullingMask;

	private void OnEnable()
	{
		// Falls back to the shared instance when none is assigned. If there is neither, no camera
		// is bound and _targetCamera stays unset, so the culling-mask swap does nothing.
		if (_postProcessor == null)
		{
			_postProcessor = PostProcessor.instance;
		}
		if (_postProcessor != null)
		{
			_targetCamera = GetComponent<Camera>();
			// The context is selected first because activeCamera is set on whichever context was
			// just selected.
			_postProcessor.SelectActiveContext(0);
			_postProcessor.activeCamera = _targetCamera;
			if (_secondaryCamera != null)
			{
				_postProcessor.SelectActiveContext(1);
				_postProcessor.activeCamera = _secondaryCamera;
			}
		}
		if (_targetCamera != null)
		{
			_targetCamera.clearFlags = CameraClearFlags.SolidColor;
		}
		if (_secondaryCamera != null)
		{
			_secondaryCamera.clearFlags = CameraClearFlags.SolidColor;
		}
	}

	private void OnDisable()
	{
		if (_postProcessor != null)
		{
			_postProcessor.SelectActiveContext(0);
			_postProcessor.activeCamera = null;
			if (_secondaryCamera != null)
			{
				_postProcessor.SelectActiveContext(1);
				_postProcessor.activeCamera = null;
			}
		}
		if (_targetCamera != null)
		{
			_targetCamera.clearFlags = CameraClearFlags.SolidColor;
		}
		if (_secondaryCamera != null)
		{
			_secondaryCamera.clearFlags = CameraClearFlags.SolidColor;
		}
	}

	private void OnRenderObject()
	{
		if (_postProcessor != null)
		{
			int instanceID = Camera.current.GetInstanceID();
			if (instanceID == _targetCamera.GetInstanceID())
			{
				_postProcessor.FinalCompose();
			}
			else
			{
				_postProcessor.TryDiscardContents(instanceID);
			}
		}
	}

	private void OnPreCull()
	{
		if (_targetCamera)
		{
			// Saved before zeroing so OnPostRender can put back the exact mask.
			_prevCullingMask = _targetCamera.cullingMask;
			_targetCamera.cullingMask = 0;
		}
	}

	private void OnPostRender()
	{
		if (_targetCamera)
		{
			_targetCamera.cullingMask = _prevCullingMask;
		}
	}

	public Camera CreateSecondaryCamera()
	{
		if (_secondaryCamera != null)
		{
			return _secondaryCamera;
		}
		// A repeat call returns the existing camera. The new camera is a sibling of the target,
		// copies its settings and stays disabled. It gets a trigger sphere with the target's
		// radius and a kinematic rigidbody with no gravity.
		GameObject gameObject = new GameObject(base.name + "_secondary", typeof(Camera), typeof(SphereCollider), typeof(Rigidbody));
		gameObject.transform.parent = _targetCamera.transform.parent;
		_secondaryCamera = gameObject.GetComponent<Camera>();
		_secondaryCamera.CopyFrom(_targetCamera);
		_secondaryCamera.enabled = false;
		SphereCollider sphereCollider = _secondaryCamera.GetComponent<Collider>() as SphereCollider;
		sphereCollider.radius = (_targetCamera.GetComponent<Collider>() as SphereCollider).radius;
		sphereCollider.isTrigger = true;
		Rigidbody component = gameObject.GetComponent<Rigidbody>();
		component.useGravity = false;
		component.isKinematic = true;
		component.interpolation = RigidbodyInterpolation.None;
		component.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
		// Binds to context 1 only while this component is live; otherwise OnEnable binds it later.
		if (_postProcessor != null && base.gameObject.activeInHierarchy && base.enabled)
		{
			_postProcessor.SelectActiveContext(1);
			_postProcessor.activeCamera = _secondaryCamera;
		}
		return _secondaryCamera;
	}
}
