/*
 * After Start, produces a vertical offset that eases toward the given target for T1 seconds and
 * then decays back to zero with time constant T2. GetDelta advances it by one frame, so it should
 * be read exactly once per frame.
 */
using UnityEngine;

public partial class ParametersDrivenCameraController
{
	private class GearShiftInertia
	{
		private float _time;

		private float _targetDelta;

		private float _currentDelta;

		private InertiaEffectState _state = InertiaEffectState.Phase2;

		public void Start(float targetDelta)
		{
			_time = 0f;
			_targetDelta = targetDelta;
			_state = InertiaEffectState.Phase1;
		}

		public float GetDelta(float T1, float T2)
		{
			if (_state != InertiaEffectState.Wait)
			{
				_time += Time.deltaTime;
				if (_state == InertiaEffectState.Phase1)
				{
					_currentDelta += Time.deltaTime * (_targetDelta - _currentDelta) / T1;
					if (_time > T1)
					{
						_time -= T1;
						_state = InertiaEffectState.Phase2;
					}
				}
				else
				{
					_currentDelta += Time.deltaTime * -_currentDelta / T2;
				}
			}
			return _currentDelta;
		}
	}
}
