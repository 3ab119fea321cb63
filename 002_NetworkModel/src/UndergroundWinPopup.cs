/*
 * On enable, shows the current tournament's money reward formatted with moneyFormat, with every
 * dollar sign removed.
 */
using UnityEngine;

public class UndergroundWinPopup : IScreen {
	[SerializeField] private UILabel money = null;

	[SerializeField] private string moneyFormat = "${0:#,#}";

	private void OnEnable() {
		if (Tournament.current) {
			int moneyReward = Tournament.current.GetMoneyReward();
			money.text = string.Format(moneyFormat, moneyReward).Replace("$", string.Empty);
		}
	}
}
