/*
 * Race quest variant counting tournament starts; its enable hooks replace the race-finish
 * subscription.
 */
using UnityEngine;


public class DailyQuestUndergroud : DailyQuestRace {
	protected override void OnEnable() {
		EventsServer.onStartTournament += OnStartTournament;
	}

	protected override void OnDisable() {
		EventsServer.onStartTournament -= OnStartTournament;
	}

	void OnStartTournament() {
		AddNumberEvents(1);
	}
}
