/*
 * Collects wall-clock timings for named samples and draws them on screen. Begin pushes a sample
 * and stores its start time, and End pops the most recent sample and adds the elapsed time to its
 * total, so calls must be nested in pairs. Update sets every total back to zero each frame, and
 * OnGUI shows each one in milliseconds next to a held copy that is refreshed only on every tenth
 * frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class Performance : MonoBehaviour {
	public enum Sample {
		GPU, Count
	}

	/// <summary>
	/// Each array has one slot per sample and is indexed by the Sample value, so only GPU (0) has a
	/// slot.
	/// </summary>
	static float[] _beginTime = new float[1];
	static float[] _time = new float[1];
	static float[] _smothTime = new float[1];
	static Stack<Sample> _stack = new Stack<Sample>(20);

	public static void Begin(Sample sample) {
		_stack.Push(sample);
		_beginTime[(int)sample] = Time.realtimeSinceStartup;
	}

	public static void End() {
		var sample = _stack.Pop();
		_time[(int)sample] += Time.realtimeSinceStartup - _beginTime[(int)sample];
	}

	void Update() {
		for(int i = 0; i < _time.Length; i++) {
			_time[i] = 0.0f;
		}
	}

	void OnGUI() {
		GUI.color = Color.red;
		GUILayout.Space(70);
		for(int i = 0; i < _time.Length; i++) {
			// The held value only changes when the frame count is a multiple of 10, so the first
			// number stays readable while the second changes every frame.
			if(Time.frameCount % 10 == 0)
				_smothTime[i] = _time[i];
			GUILayout.Label(((Sample)i).ToString() + " " + (_smothTime[i] * 1000.0f).ToString("f3") + " " + (_time[i] * 1000.0f).ToString("f3"));
		}
	}
}
