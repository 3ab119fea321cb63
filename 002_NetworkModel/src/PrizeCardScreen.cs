/*
 * Asks the player to pick needCards prize cards. Every frame it counts the selected cards and
 * updates the prompt. Once enough are chosen it shows the next button and disables the card
 * colliders. The next button applies each selected card's rewards and pops two screens.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PrizeCardScreen : IScreen
{
	public UILabel title;
	public List<PrizeCard> prizeCards = new List<PrizeCard>();
	public UIButton nextBtn;
	[NonSerialized]
	public int needCards = 2;


	private string allLabel;
	private string leftLabel1;
	private string leftLabelN;

	public List<PrizeCard> selectedCards
	{
		get
		{
			var list = new List<PrizeCard>();
			foreach (var c in prizeCards)
			{
				if (c.seleted)
				{
					list.Add(c);
				}
			}

			return list;
		}
	}
		
	/// <summary>
	/// The click handler is cleared before it is added, so repeated enables keep a single
	/// GetRewards handler.
	/// </summary>
	void OnEnable()
	{
		nextBtn.onClick.Clear();
		nextBtn.onClick.Add(new EventDelegate(this, "GetRewards"));
		allLabel = LocaleContainer.Process("Please, push OK button");
		leftLabel1 = "Please, select {0} card...";
		leftLabelN = "Please, select {0} cards...";
		Update();
	}

	void Update()
	{
		var sc = selectedCards.Count;
		// For example, needCards 2 with one selected gives left 1 and the singular prompt. Zero or
		// less shows the OK prompt.
		var left = needCards - sc;
		bool needShowNextBtn = left <= 0;

		title.text = needShowNextBtn ? allLabel : string.Format(left > 1 ? leftLabelN : leftLabel1, left);
        nextBtn.gameObject.SetActive(needShowNextBtn);

		foreach (var pc in prizeCards)
		{
			pc.cover.GetComponent<Collider>().enabled = !needShowNextBtn;
		}
	}

	private void GetRewards()
	{
		foreach (var pc in selectedCards)
		{
			LevelData.ApplyRewards(pc.rewards);
		}
		ScreenController.instance.PopScreen(2);
	}
}
