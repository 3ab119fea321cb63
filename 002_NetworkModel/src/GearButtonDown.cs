/*
 * Downshift variant: locked at first gear or below, or when a change of i would reach it.
 */
using UnityEngine;

public class GearButtonDown : GearButton {
	public override bool IsLocked() {
		if (playerCar) {
			return playerCar.carX.gear <= 1;
		}
		return true;
	}

	public override bool WillBeLocked(int i) {
		if (playerCar) {
			return playerCar.carX.gear + i <= 1;
		}
		return true;
	}
}
