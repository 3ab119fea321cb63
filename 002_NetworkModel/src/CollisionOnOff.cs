/*
 * Sets the first collider of any entering object to solid when state is true, or to a trigger when
 * false.
 */
using UnityEngine;

public class CollisionOnOff : MonoBehaviour {
	public bool state;
	void OnTriggerEnter(Collider trigger) {
		GameObject who = trigger.gameObject;
		if(who) {
			who.GetComponent<Collider>().isTrigger = !state;
		}
	}
}
