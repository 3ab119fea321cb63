/*
 * When a collider carrying CarDragRace enters, it activates every object in one list, deactivates
 * every object in a second, and switches each object in a third off and then on; with
 * onlyPlayerCar set, non-player cars are ignored.
 */
using UnityEngine;

/// <summary>
/// Триггер, который производит различные действия при детекте автомобиля игрока.
/// </summary>
public class CarVolumeTrigger : MonoBehaviour
{
	public bool onlyPlayerCar = true;
	public System.Collections.Generic.List<GameObject> needActivate = new System.Collections.Generic.List<GameObject>();
	public System.Collections.Generic.List<GameObject> needDeactivate = new System.Collections.Generic.List<GameObject>();
	public System.Collections.Generic.List<GameObject> needReset = new System.Collections.Generic.List<GameObject>();

	void OnTriggerEnter(Collider trigger)
	{
		CarDragRace car = trigger.GetComponent<CarDragRace>();
		if(!car) return;
		if(onlyPlayerCar && !car.isPlayerCar) return;
		foreach(GameObject o in needActivate)
		{
			o.SetActive(true);
		}
		foreach(GameObject o in needDeactivate)
		{
			o.SetActive(false);
		}
		foreach(GameObject o in needReset)
		{
			// Disabling and re-enabling in the same call makes Unity run OnDisable and then
			// OnEnable on that object's scripts.
			o.SetActive(false);
			o.SetActive(true);
		}
	}
}
