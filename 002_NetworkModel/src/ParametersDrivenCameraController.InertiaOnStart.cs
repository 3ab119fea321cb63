/*
 * Makes the camera lag when the car pulls away. After Start, the look-at point trails the car's x
 * movement while the camera position is left unchanged. Once the car has moved dist, the camera
 * blends smoothly to its desired position over T1 seconds. Before any Start the state is Wait, and
 * the camera just follows the desired position.
 */
using UnityEngine;

public partial class ParametersDrivenCameraController
{
	private class InertiaOnStart
	{
		private float _time;

		private InertiaEffectState _state;

		private Vector3 _baseCameraPosition;

		private float _basePoiDeltaX;

		private Transform _nearPoint;

		private float _nearPointX;

		public void Start(Transform nearPoint)
		{
			_time = 0f;
			_state = InertiaEffectState.Phase1;
			_nearPoint = nearPoint;
			_nearPointX = _nearPoint.position.x;
		}

		public void Update(Vector3 nearPointPosition, ref float poiDeltaX, ref Vector3 cameraPosition, Vector3 desiredCameraPosition, float T1, float dist, float pow, float factor)
		{
			if (_state != InertiaEffectState.Wait)
			{
				_time += Time.deltaTime;
				if (_state == InertiaEffectState.Phase1)
				{
					float moved = _nearPointX - _nearPoint.position.x;
					if (moved > 0f)
					{
						moved = 0f;
					}
					// Only movement toward +x counts, because moved is clamped to zero or below.
					// For example, dist 3, pow 2, factor 0.5 and moved −1.5 give −1.5 × (1 − 0.5 ×
					// 0.25) = −1.3125.
					float lagOffset = moved * (1f - factor * Mathf.Pow(-moved / dist, pow));
					poiDeltaX += lagOffset;
					if (moved < -dist)
					{
						_state = InertiaEffectState.Phase2;
						_baseCameraPosition = cameraPosition;
						_basePoiDeltaX = lagOffset;
						_time = 0f;
					}
				}
				else
				{
					if (_time > T1)
					{
						_time = T1;
						_state = InertiaEffectState.Wait;
					}
					float t = Mathf.SmoothStep(0f, 1f, _time / T1);
					cameraPosition = _baseCameraPosition + t * (desiredCameraPosition - _baseCameraPosition);
					poiDeltaX += _basePoiDeltaX * (1f - t);
				}
			}
			else
			{
				cameraPosition = desiredCameraPosition;
			}
		}
	}
}
