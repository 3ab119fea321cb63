/*
 * Keeps car controllers without duplicates and returns the first one that casts to a requested
 * type, or null if none does.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControllerList : MonoBehaviour {
	public List<CarController> controllers = new List<CarController>();

	public T GetController<T>() where T: class {
		CarController controller = controllers.Find(e => (e as T) != null);
		return controller as T;
	}

	public void Add(CarController ctrl) {
		if(!controllers.Contains(ctrl)) {
			controllers.Add(ctrl);
		}
	}

	public void Remove(CarController ctrl) {
		if (controllers.Contains(ctrl)) {
			controllers.Remove(ctrl);
		}
	}
}
