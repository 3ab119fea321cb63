/*
 * Label that shows the player's common money, premium money or extra gas, and plays an effect when
 * the shown value grows. Update polls the source values each frame and calls UpdateText only when
 * they differ from the cached copies. Money values include fakeDelta, a static offset that
 * AddDelta adds to and that every instance reads.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerDataLabel : MonoBehaviour
{
	public enum Type
	{
		Money,
		Premium,
		OverFuel
	}

	public Type type;

	public Animator fxAnimator;

	public List<UILabel> labels = new List<UILabel>();

	public List<GameObject> bkgs = new List<GameObject>();

	public static Money fakeDelta = new Money();

	private Money myFake;

	private Money playerMoney = new Money();

	private int gasAmount;

	private int gasExtra;

	/// <summary>
	/// Starts at -1 so the first UpdateText only records the value and does not play the effect.
	/// </summary>
	private double lastValue = -1.0;

	public static void AddDelta(Money delta)
	{
		fakeDelta += delta;
	}

	private void Start()
	{
		Update();
		UpdateText();
	}

	private void Update()
	{
		if (type == Type.OverFuel)
		{
			int amountInt = InfoCarData.instance.gasData.GetAmountInt();
			if (gasAmount != amountInt || gasExtra != Settings.Instance.profile.Inventory.AdditionalGasSlots)
			{
				gasAmount = amountInt;
				gasExtra = Settings.Instance.profile.Inventory.AdditionalGasSlots;
				UpdateText();
			}
		}
		else if (myFake != fakeDelta || playerMoney != Settings.Instance.fund)
		{
			playerMoney = Settings.Instance.fund;
			myFake = fakeDelta;
			UpdateText();
		}
	}

	private void UpdateText()
	{
		string shownText = string.Empty;
		double value = 0.0;
		if (type == Type.OverFuel)
		{
			// Counts gas above the base capacity, which is maxGasAmount minus the extra slots,
			// clamped to 0..99. For example, with max 10, 2 extra slots and amount 9, the result
			// is 9 - 8 = 1, shown as +1/2.
			int extraGas = Mathf.Clamp(gasAmount - (InfoCarData.instance.gasData.maxGasAmount - gasExtra), 0, 99);
			if (gasExtra > 0)
			{
				shownText = $"+{extraGas}/{gasExtra}";
			}
			else if (extraGas > 0)
			{
				shownText = $"+{extraGas}";
			}
			value = (float)gasAmount;
		}
		else
		{
			Money money = playerMoney + myFake;
			if (type == Type.Money)
			{
				shownText = money.ToStringCommon(false);
				value = money.common;
			}
			else if (type == Type.Premium)
			{
				shownText = money.ToStringPremium(false);
				value = money.premium;
			}
		}
		foreach (UILabel label in labels)
		{
			label.text = shownText;
		}
		foreach (GameObject bkg in bkgs)
		{
			// Backgrounds are hidden when the text is empty, as for OverFuel with no extra slots
			// and no extra gas.
			bkg.SetActive(shownText != string.Empty);
		}
		if (value > lastValue && lastValue >= 0.0)
		{
			PlayFx();
		}
		lastValue = value;
	}

	private void PlayFx()
	{
		if (fxAnimator)
		{
			fxAnimator.SetTrigger("addMoney");
		}
	}
}
