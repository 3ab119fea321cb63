/*
 * Holds an Inspector-set list of ChampionshipRule views for other code to fill.
 */
using System.Collections.Generic;
using UnityEngine;

public class ChampionshipRuleDay : MonoBehaviour {

	[SerializeField]
	public List<ChampionshipRule> ruleList = new List<ChampionshipRule>();
}
