/*
 * Lays out a row of gear markers, highlighted for the current gear and plain for the car's other
 * gears, and redraws when the gear changes.
 */
using UnityEngine;
using System.Collections.Generic;

public class GearsHud : MonoBehaviour {
	private CarDragRace playerCar;
	private int lastGear;
	public List<GameObject> inactiveList = new List<GameObject>();
	public List<GameObject> activeList = new List<GameObject>();

	void OnEnable() {
		playerCar = CarDragRace.holder.Resolve("player");
		UpdateLabels();
	}

	void UpdateLabels() {
		// A gear of 0 or below highlights the first slot.
		int currentIndex = Mathf.Max(1, playerCar.carX.gear) - 1;
		int gearsCount = playerCar.carX.numGears;
		float offset = 0f;
		var pos = new Vector3();
		for (int i = 0; i < inactiveList.Count; ++i) {
			inactiveList[i].SetActive(i != currentIndex && i < gearsCount);
			activeList[i].SetActive(i == currentIndex);
			var item = i == currentIndex ? activeList[i] : inactiveList[i];
			var widget = item.GetComponent<UIWidget>();
			float margin = i == currentIndex ? 15f : 5f;
			// Hidden slots still advance offset; e.g. two slots 40 wide with the first one current
			// sit at x 35 and 95.
			pos.x = offset + widget.width / 2 + margin;
			widget.transform.localPosition = pos;
			offset += widget.width + margin * 2f;
		}
		lastGear = playerCar.carX.gear;
	}

	void Update() {
		if (playerCar != null && playerCar.carX.gear != lastGear) {
			UpdateLabels();
		}
	}
}
