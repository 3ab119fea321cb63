/*
 * Models race fuel that regenerates over time. The profile stores a gas value and a timestamp.
 * GetAmount adds elapsed seconds times the rate and caps the sum at the maximum. So writes read
 * the regenerated amount first, store the new value and reset the timestamp. Each change
 * reschedules the refill notification and saves the profile. SpendGasForRace charges at most once
 * until ResetGasSpendedState.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;


public class GasData : MonoBehaviour {
    [SerializeField]
    LevelData doNotSpendBefore;

	[SerializeField]
	ObscuredInt needGasForOneRace = 1;

	public ObscuredInt refillPremiumPrice = 10;
	public ObscuredInt baseGasAmount = 10;

	public float accumulateSpeedPerHour = 8.5f;

	public Money price {
		get {
			return new Money(0, (int)refillPremiumPrice);
		}
	}

	public int maxGasAmount {
		get {
			return (int)baseGasAmount + Settings.Instance.profile.Inventory.AdditionalGasSlots;
		}
	}

	public float accumulateSpeedPerSecond {
		get {
			return accumulateSpeedPerHour / 3600f;
		}
	}

	public bool isFull {
		get {
			return GetAmountInt() >= maxGasAmount;
		}
	}

	public bool isEmpty {
		get {
            return GetAmountInt() < (int)needGasForOneRace;
		}
	}

	public float GetAmount() {
		if (Settings.Instance == null) {
			return 0;
		}
		float init = (float)Settings.Instance.profile.Inventory.Gas;
		// Stock above the maximum, for example after AddTank, is returned as is and does not
		// regenerate.
		if (init > maxGasAmount) {
			return init;
		}
		double deltaTime = UnbiasedTime.Instance.Now().ToUniversalTime().Subtract(Settings.Instance.GetTimeStamp()).TotalSeconds;
		double deltaPortions = accumulateSpeedPerSecond * deltaTime;
		// Example: a rate of 8.5 per hour, 3 stored and one hour elapsed give 11.5, clamped to a
		// maximum such as 10.
		return Mathf.Clamp((float)(init + deltaPortions), 0, maxGasAmount);
	}

	public int GetAmountInt() {
		return Mathf.FloorToInt(GetAmount());
	}

	public float RefillIn {
		get {
			// Based on the stored gas, not the regenerated amount.
			return (float)(maxGasAmount - Settings.Instance.profile.Inventory.Gas) / accumulateSpeedPerSecond;  
		}
	}

	void OnChange() {
		double refillIn = (maxGasAmount - Settings.Instance.profile.Inventory.Gas) / accumulateSpeedPerSecond;
		Notifications.RefillIn((int)refillIn);
		Settings.Instance.SaveProfile();
	}
    static bool gasWasSpended = false;

    public bool SpendGas(int amount = 1) {
		float amountGas = GetAmount();
		if (Mathf.FloorToInt(amountGas) < amount) {
			return false;
		}
		Settings.Instance.profile.Inventory.Gas = amountGas - amount;
		// Resetting the timestamp folds regeneration into the stored value; without it the elapsed
		// time would be counted again.
		Settings.Instance.SetTimeStamp();
		OnChange();
		return true;
	}

    public void AddOne() {
        Settings.Instance.profile.Inventory.Gas = GetAmount() + (int)needGasForOneRace;
        Settings.Instance.SetTimeStamp();
        OnChange();
    }
    public void RefillGas() {
		if (GetAmount() < maxGasAmount) {
			Settings.Instance.profile.Inventory.Gas = maxGasAmount;
			OnChange();
		}
	}

	public void AddTank() {
		Settings.Instance.profile.Inventory.Gas = GetAmount() + maxGasAmount;
		OnChange();
	}

	public void EmptyGas() {
		Settings.Instance.profile.Inventory.Gas = 0;
		Settings.Instance.SetTimeStamp();
		OnChange();
	}

	public float NextUnitDelay() {
		float gas = GetAmount();
        if (Mathf.Floor(gas) >= maxGasAmount)
        {
            return 0;
        }
        // Seconds until the next whole unit: 3.25 gas at 8.5 per hour needs 0.75*3600/8.5, about
        // 318 s.
        return (1 - gas % 1) / accumulateSpeedPerSecond;
	}

    bool SpendAllowed()
    {
        if (doNotSpendBefore == null)
        {
            return true;
        }
        return LevelsSequence.LevelIsComplete(doNotSpendBefore.name);
    }

    public static bool SpendGasForRace()
    {
        if (gasWasSpended)
        {
            return true;
        }
        GasData data = InfoCarData.instance.gasData;
        // Before doNotSpendBefore is complete, the race costs nothing yet still sets the latch; a
        // failed spend leaves it clear and returns false.
        bool spend = data.SpendAllowed() ? data.SpendGas(data.needGasForOneRace) : true;
        gasWasSpended = spend;
        return spend;
    }
    public static void ResetGasSpendedState()
    {
        gasWasSpended = false;
    }
}
