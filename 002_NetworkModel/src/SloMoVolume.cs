/*
 * Slows game time when the car whose driverName equals carName enters this trigger on either car
 * layer. Without a referencePoint, the sloMo curve is sampled by elapsed time for duration
 * seconds. With one, it is sampled by the distance to that point along direction until the
 * distance drops to bound. Each step sets the scale through SloMoManager, floored at minTimescale,
 * and resets it at the end. The coroutines run on Race.Instance, so they follow its lifetime
 * rather than this volume's.
 */
using UnityEngine;
using System.Collections;


public class SloMoVolume : MonoBehaviour {
	public AnimationCurve	sloMo;
	public float			duration;
	public string			carName;
	private int[]			carLayers;
	
	public Transform		referencePoint;
	public Vector3			direction;
	public float			bound;
	public float			minTimescale			= 0.1f;
	
	void Start() {
		carLayers = new int[2];
		carLayers[0] = LayerMask.NameToLayer("Cars");
		carLayers[1] = LayerMask.NameToLayer("CarNoTrafficCollision");
		// A zero duration defaults to the time of the curve's last key; a last key at 2.5 gives
		// 2.5 s.
		if(duration < Mathf.Epsilon && sloMo.keys.Length > 0)
			duration = sloMo.keys[sloMo.keys.Length - 1].time;
	}
	
	void OnTriggerEnter(Collider trigger) {
		if(trigger.gameObject.layer != carLayers[0]
			&& trigger.gameObject.layer != carLayers[1])
			return;
		
		CarDragRace car = trigger.gameObject.GetComponent<CarDragRace>();
		if(car && car.driverName == carName) {
			if(referencePoint)
				Race.Instance.StartCoroutine(SloMoByDist(car, sloMo,
					referencePoint.position, direction, bound));
			else
				Race.Instance.StartCoroutine(SloMo(duration, sloMo));
		}
	}
	
	IEnumerator SloMo(float duration, AnimationCurve value) {
		float time = 0;
		while(time < duration) {
			SloMoManager.Set(this, Mathf.Max(minTimescale, value.Evaluate(time)));
			yield return new WaitForFixedUpdate();
			// Time.deltaTime is scaled, so slow motion stretches the effect in real time.
			time += Time.deltaTime;
		}
		SloMoManager.Reset(this);
	}
	
	IEnumerator SloMoByDist(CarDragRace car, AnimationCurve value,
		Vector3 refPoint, Vector3 dir, float bound) {
		// Positive while the car is short of refPoint along dir, and scaled by dir's length. With
		// a unit dir and bound 5, slow motion lasts until the car is within 5 units of the point
		// along dir.
		float dist = Vector3.Dot(refPoint - car.transform.position, dir);
		while(dist > bound) {
			SloMoManager.Set(this, Mathf.Max(minTimescale, value.Evaluate(dist)));
			yield return new WaitForFixedUpdate();
			dist = Vector3.Dot(refPoint - car.transform.position, dir);
		}
		SloMoManager.Reset(this);
	}
}
