/*
 * Drives one scalar offset for nitro. Start eases it toward offsetMax for T1 seconds, then toward
 * offsetMiddle for as long as nitro stays on. Stop makes it decay to zero with time constant T3.
 * Until Start is first called, the state is Wait and the offset stays zero.
 */
using UnityEngine;

public partial class ParametersDrivenCameraController
{
	private class NitroInertia
	{
		private float _time;

		private InertiaEffectState _state;

		private float _offset;

		public float offset => _offset;

		public void Start()
		{
			_time = 0f;
			_state = InertiaEffectState.Phase1;
			_offset = 0f;
		}

		public void Stop()
		{
			_state = InertiaEffectState.Wait;
		}

		public void Update(float T1, float T2, float T3, float offsetMiddle, float offsetMax)
		{
			if (_state == InertiaEffectState.Phase1)
			{
				_time += Time.deltaTime;
				_offset += Time.deltaTime * (offsetMax - _offset) / T1;
				if (_time > T1)
				{
					_time -= T1;
					_state = InertiaEffectState.Phase2;
				}
			}
			else if (_state == InertiaEffectState.Phase2)
			{
				_offset += Time.deltaTime * (offsetMiddle - _offset) / T2;
			}
			else if (_state == InertiaEffectState.Wait)
			{
				_offset += Time.deltaTime * -_offset / T3;
			}
		}
	}
}
