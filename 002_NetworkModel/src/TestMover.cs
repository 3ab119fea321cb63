/*
 * After timeOffset seconds, ramps the Rigidbody's velocity along forward linearly up to speed over
 * duration, with one step per physics step.
 */
using UnityEngine;
using System.Collections;

public class TestMover:MonoBehaviour
{
	public float timeOffset;
	public float duration;
	public float speed;
	public Vector3 forward;

	void Start()
	{
		StartCoroutine(Movement());
	}

	System.Collections.IEnumerator Movement()
	{
		yield return new WaitForSeconds(timeOffset);
		float time = 0;
		while(time<duration)
		{
			time += Time.fixedDeltaTime;
			GetComponent<Rigidbody>().velocity = forward * Mathf.Lerp(0, speed, (time/duration));
			yield return new WaitForFixedUpdate();
		}
	}
}
