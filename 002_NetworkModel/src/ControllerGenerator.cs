/*
 * For each driver named in names, clones every prefab in toGenerate, stamps each copy with that
 * driver's name and marks it as generated. Names that resolve to no car are skipped, and copies go
 * under parent when one is given.
 */
using UnityEngine;
using System.Collections.Generic;
public class ControllerGenerator : MonoBehaviour, IControllersHolder {
	public List<CarController> toGenerate;
	public List<string> names;

	public List<CarController> Generate(Transform parent) {
		List<CarController> receiver = new List<CarController>();
		Generate(ref receiver, parent);
		return receiver;
	}

	public void GenerateFor(CarDragRace car, ref List<CarController> receiver, Transform parent) {
		if(!car) {
			return;
		}
		foreach(CarController c in toGenerate) {
			CarController instance = Instantiate(c.gameObject).GetComponent<CarController>();
			instance.carName = car.driverName;
			instance.IsGenerated = true;
			receiver.Add(instance);
			if(parent) {
				instance.transform.parent = parent;
			}
		}
	}

	/// <summary>
	/// Appends to receiver, so any existing entries stay in place.
	/// </summary>
	public void Generate(ref List<CarController> receiver, Transform parent) {
		foreach(string s in names) {
			CarDragRace car = CarDragRace.holder.Resolve(s);			
			GenerateFor(car, ref receiver, parent);
		}
	}

	public List<CarController> Controllers() {
		return toGenerate;
	}
}
