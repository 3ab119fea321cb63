/*
 * Shows the player-versus-opponent preview before an underground race: the difficulty icon, both
 * cars with their boosters, the drag distance and the stage number. OnEnable continues only when
 * state.ProcessEnable() allows it. It rebuilds the player's entry from the current car and then
 * repaints. The race button starts the next tournament round.
 */
using UnityEngine;
using System;
using System.Collections.Generic;


public class UndergroundVsScreen : IScreen {

	/// <summary>
	/// Indexed by dragDistance cast to int, so the enum order must match these three entries.
	/// </summary>
	private static string[] distanceStr = new[] { "1", "1/2", "1/4" };

	[SerializeField] private CarBooster boosterBottom;
	public UIButton boosterButton;
	public UIButton raceButton;
	public UILabel stageLabel;
	public UILabel raceTypeLabel;
	public UndergroundOpponentList.OpponentIcon playerCarIcon;
	public UndergroundOpponentList.OpponentIcon opponentCarIcon;
	private NetworkModel.TournamentOpponent playerData;

	public List<GameObject> difficultyIcons = new List<GameObject>();
	public string raceTypeFormat = "DRAG RACE {0} mile";

	public Tournament tournament { get { return Tournament.current; } }
	public LevelData currentLevelData { get { return Settings.Instance.levelData; } }

	private DelayedEnable state = new DelayedEnable();

	private void Awake() {
		raceButton.onClick.Add(new EventDelegate(StartRace));
	}

	private void Start() {
		state.ProcessStart(OnEnable);
	}

	private void InitPlayerData() {
		playerData = new NetworkModel.TournamentOpponent(
						Settings.Instance.currentCar.Model,
						InfoCarData.instance.driverNames.PlayerNameOrNick,
						false,
						false,
						0,
						Settings.Instance.currentCar.Rating,
						null,
						Settings.Instance.currentCar.PaintId,
						0,
						0,
						(int)InfoCarData.CurrentCarClass()
					);
	}

	private void OnEnable() {
		if (!state.ProcessEnable()) {
			return;
		}
		InitPlayerData();
		Repaint();
	}

	public void RepaintBoosters() {
		playerCarIcon.boosters.SetBoosters(tournament.boosters, false);
		boosterBottom.SetBoosters(tournament.boosters, false);
	}

	public void Repaint() {

		var levelData = currentLevelData;

		// Without level data, difficulty stays -1 and every icon is hidden; tutorial races always
		// show the first icon.
		int difficulty = -1;
		if (levelData != null) {
			if (levelData.raceType == LevelData.RaceType.Tutorial)
				difficulty = 0;
			else
				difficulty = (int)levelData.GetRaceDifficulty();
		}
		for (int i = 0; i < difficultyIcons.Count; ++i) {
			difficultyIcons[i].SetActive(i == difficulty);
		}
		boosterBottom.SetBoosters(tournament.boosters, false);

		playerCarIcon.boosters.SetBoosters(tournament.boosters, false);
		// opponentSelected must be a valid index into fakeInfo.
		opponentCarIcon.boosters.SetBoosters(tournament.fakeInfo[tournament.opponentSelected].boosters, false);

		var oppData = Tournament.current.opponentData;
		opponentCarIcon.Setup(oppData);
		playerCarIcon.Setup(playerData);

		if (raceTypeLabel && levelData != null) {
			raceTypeLabel.text = string.Format(
						LocaleContainer.Process(raceTypeFormat),
						distanceStr[(int)levelData.dragDistance]
					);
		}
		if (stageLabel) {
			// Replaces the last space-separated word of the existing label with the round number;
			// for example, "STAGE 2" with 2 rounds played becomes "STAGE 3". A label without a
			// space is left unchanged.
			int round = tournament.RoundPlayed() + 1;
			var label = stageLabel.text;
			int index = label.LastIndexOf(' ');
			if (index > -1) {
				stageLabel.text = label.Substring(0, index) + ' ' + round.ToString();
			}
		}
	}

	private void StartRace() {
		Tournament.current.NextRound();
		PlaySoundCarStarter.Play();
	}

}
