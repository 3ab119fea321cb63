/*
 * Popup that shows which kind of bonus reward was granted and closes when OK is pressed.
 */
using UnityEngine;

public class GetBonusADScreen : IScreen
{
	public GameObject money;
	public GameObject premium;
	public GameObject upgradePart;
	public GameObject fuel;

	public UIButton okButton;

	void Awake()
	{
		this.okButton.onClick.Add(new EventDelegate(() => {
			this.PopMe();
		}));
	}

	/// <summary>
	/// Shows exactly one object for money, premium, a random upgrade card or one gas; any other
	/// reward type hides all four.
	/// </summary>
	void UpdateRewardMessage(Reward reward) {
		this.money.SetActive(reward.type == Reward.Type.Money);
		this.premium.SetActive(reward.type == Reward.Type.Premium);
		this.upgradePart.SetActive(reward.type == Reward.Type.UpgradeCardRandomCategory);
		this.fuel.SetActive(reward.type == Reward.Type.OneGas);
	}

	/// <summary>
	/// Fills in the reward before pushing the screen, then returns the pushed screen.
	/// </summary>
	public static IScreen ShowBonusScreen(Reward reward) {
		var res = ScreenController.instance.GetScreenByName<GetBonusADScreen>("GetBonusAD", true);
		res.UpdateRewardMessage(reward);
		return ScreenController.instance.PushScreen(res, false, true);
	}
}
