/*
 * Busy-waits on the main thread in every Update for millisecondsToWait of real time, so each frame
 * takes longer.
 */
using UnityEngine;

public class CpuBoundEmulator : MonoBehaviour
{
	[SerializeField]
	private float millisecondsToWait = 10f;

	private void Update()
	{
		float realtimeSinceStartup = Time.realtimeSinceStartup;
		while (Time.realtimeSinceStartup - realtimeSinceStartup < millisecondsToWait * 0.001f)
		{
		}
	}
}
