/*
 * Shows the per-day rules of the current championship or, when leagues are enabled, of the group
 * tournament. Repaint picks the data source, and the chosen path works out how many days remain.
 * It clamps that count to the number of rule-day panels and activates only the panel at that
 * index. It then fills that panel's rule entries from the current day onward, marking each entry
 * Today, WillBe or Passed.
 */
using System;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.grouptournament;
using UnityEngine;
using Object = UnityEngine.Object;

[Serializable]
public class ChampionshipRulesScreen : IScreen
{
	[Space(10f)]
	[SerializeField] public Settings settings;
	#region phantom instance
	string _carIDLoaded;
	#endregion
	#region tricolor components
	[Header("Tricolor")]
	[SerializeField]
	private List<ChampionshipRuleDay> ruleDaysList = new List<ChampionshipRuleDay>();
	#endregion

	private Championship championship
	{
		get { return Championship.Instance; }
	}

	/// <summary>
	/// Logs an error and yields null when Championship.Instance is missing; Repaint then shows
	/// nothing.
	/// </summary>
	private ChampionshipStatus status
	{
		get
		{
			if (championship == null)
			{
				Debug.LogError("championship is null!");
				return null;
			}
			return championship.Status;
		}
	}

	public override void OnPush()
	{
		base.OnPush();
		Repaint();
	}

	public void Repaint()
	{
		if (LeaguesManager.featureEnabled)
		{
			ShowRulesLeagues();
			return;
		}
		if (status == null)
		{
			return;
		}
		// Find returns the first prize whose RankInPercent is 1, or null when none match.
		SetMainPrize(status.Prizes.Find(p => p.RankInPercent == 1));
		ShowRules();
	}

	private void ShowRules()
	{
		// Example: 7 days and Day 2 give daysLeft 4; with 3 panels the clamp picks index 2, and
		// days 2, 3 and 4 fill that panel's first three entries.
		var daysLeft = status.Days.Count - status.Day - 1;
		// A negative daysLeft, when Day is past the last day, clamps to panel 0.
		var balanceIndexRule = Mathf.Clamp(daysLeft, 0, ruleDaysList.Count - 1);

		var curRuleList = ruleDaysList[balanceIndexRule].ruleList;

		for (int x = 0; x < ruleDaysList.Count; x++)
		{
			ruleDaysList[x].gameObject.SetActive(x == balanceIndexRule);
		}

		// When daysLeft is not negative, the index never exceeds it, so i + Day stays within Days;
		// the chosen panel's ruleList must hold at least index + 1 entries.
		for (int i = 0; i <= balanceIndexRule; i++)
		{
			// Entry 0 is the current day and is marked Today; every later entry is marked WillBe.
			var dayType = GetDayType(status.Day, i + status.Day);
			curRuleList[i].ShowRule(status.Days[i + status.Day], settings, dayType);
		}
	}

	/// <summary>
	/// Same steps as ShowRules, but reads the league tournament's Days and CurrentDay.
	/// </summary>
	private void ShowRulesLeagues()
	{
		List<GroupTournamentDay> days = LeaguesManager.instance.tournament.Days;
		int day = LeaguesManager.instance.tournament.CurrentDay;
		int daysLeft = days.Count - day - 1;
		int balanceIndexRule = Mathf.Clamp( daysLeft, 0, ruleDaysList.Count - 1 );
		List<ChampionshipRule> curRuleList = ruleDaysList[ balanceIndexRule ].ruleList;
		for ( int x = 0; x < ruleDaysList.Count; x++ )
		{
			ruleDaysList[ x ].gameObject.SetActive( x == balanceIndexRule );
		}
		for ( int i = 0; i <= balanceIndexRule; i++ )
		{
			var dayType = GetDayType( day, i + day );
			curRuleList[ i ].ShowRule( days[ i + day ], settings, dayType );
		}
	}

	/// <summary>
	/// Equal indices give Today, a later compared day gives WillBe, and an earlier one gives
	/// Passed.
	/// </summary>
	private ChampionshipRule.DayType GetDayType(int currentDay, int comparedDay)
	{
		var dayType = ChampionshipRule.DayType.Today;
		if (currentDay < comparedDay)
		{
			dayType = ChampionshipRule.DayType.WillBe;
		}

		if (currentDay > comparedDay)
		{
			dayType = ChampionshipRule.DayType.Passed;
		}

		return dayType;
	}

	private void SetMainPrize(ChampionshipPrize mainPrize)
	{
	}

	/// <summary>
	/// Each ChampionshipRule receives these in ShowRule; both formats carry a {0} placeholder.
	/// </summary>
	[Serializable]
	public class Settings
	{
		public string ownedFormat = "{0} (OWNED)";
		public string selectedFormat = "{0} (SELECTED)";

		public Color ownedTodayColor = Color.green;
		public Color ownedNeedColor = Color.red;
	}
}
