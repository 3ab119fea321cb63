/*
 * Locks or unlocks a gear button's collider, key bindings and animator flag according to whether
 * the player car can shift up further; GearButtonDown overrides both lock tests for downshifting.
 * OnEnable subscribes to the car's gear-change event, and OnDisable unsubscribes. Each change is
 * applied at once from the predicted gear, then checked again a second later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GearButton : MonoBehaviour {
	protected CarDragRace playerCar;
	public AnimatorState animatorState;
	public string playerName = "player";

	public virtual bool IsLocked() {
		if (playerCar) {
            return playerCar.carX.gear >= playerCar.carX.numGears;
		}
        return true;
    }

    /// <summary>
    /// Predicts the lock after a change of i: with 5 gears, gear 4 and i = 1 give 5 &gt;= 5, which
    /// locks.
    /// </summary>
    public virtual bool WillBeLocked(int i) {
        if (playerCar) {
            return playerCar.carX.gear + i >= playerCar.carX.numGears;
        }
        return true;
    }

	void OnEnable() {
        playerCar = CarDragRace.holder.Resolve(playerName);
        if (playerCar) {
            playerCar.carX.onGearChange += OnGearChange;
			this.GetComponent<Collider>().enabled = !this.IsLocked();
			this.animatorState.locked = this.IsLocked();

			var keyBinders = this.GetComponents<UIKeyBinding>();
			foreach (var keyBinder in keyBinders) {
				keyBinder.enabled = !this.IsLocked();
			}
        } else {
			// Without a player car the button stays clickable, even though IsLocked reports true.
			this.GetComponent<Collider>().enabled = true;
        }
	}

    void OnDisable() {
        if (!playerCar) {
            return;
        }
        playerCar.carX.onGearChange -= OnGearChange;
    }

	void OnGearChange (int i) {
        var locked = WillBeLocked(i);
		var keyBinders = this.GetComponents<UIKeyBinding>();
		foreach (var keyBinder in keyBinders) {
			keyBinder.enabled = !locked;
		}
		this.animatorState.locked = locked;
		if (this.GetComponent<Collider>()) {
			this.GetComponent<Collider>().enabled = !locked;
		}
        StartCoroutine(CheckState());
    }

    /// <summary>
    /// After one second, re-applies the lock from the actual gear, correcting the prediction made
    /// in OnGearChange.
    /// </summary>
    private IEnumerator CheckState() {
        yield return new WaitForSeconds(1f);
        bool locked = IsLocked();
        var keyBinders = GetComponents<UIKeyBinding>();
        foreach (var keyBinder in keyBinders) {
            keyBinder.enabled = !locked;
        }
        animatorState.locked = locked;
        if (GetComponent<Collider>()) {
            GetComponent<Collider>().enabled = !locked;
        }
    }

    void Update() {
        if (!playerCar) {
            return;
        }

        // Keeps the gear within 1..numGears by shifting one step per frame and rechecking the lock
        // after each correction.
        if (playerCar.carX.gear <= 0) {
            playerCar.carX.GearUp();
            StartCoroutine(CheckState());
        }

        if (playerCar.carX.gear > playerCar.carX.numGears) {
            playerCar.carX.GearDown();
            StartCoroutine(CheckState());
        }
    }
}
