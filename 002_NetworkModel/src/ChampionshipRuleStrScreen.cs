/*
 * Screen type with no members of its own; all behaviour comes from IScreen.
 */
using UnityEngine;

public class ChampionshipRuleStrScreen : IScreen
{
}
