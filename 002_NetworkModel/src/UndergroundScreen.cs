/*
 * Runs the lobby screen of Tournament.current, showing the opponent list, stage, per-round reward
 * icons, banked and next rewards, boosters, and championship and next-league widgets. OnEnable
 * continues only once state.ProcessEnable() allows it; Start passes OnEnable to
 * state.ProcessStart. A fully won tournament opens the win popup, with the prize taken on pop. An
 * ongoing one restores versus mode, picks an unraced opponent and plays the loss sequence if a
 * round was lost. Exit and prize choices go through popups whose outcome is the onPop action,
 * which OnPop runs once and then resets. While the screen has focus, it disables the shared back
 * button's ActionButtons and hooks OnExit there.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using System.Collections;

public class UndergroundScreen : IScreen {
	public UndergroundOpponentList opponentList = null;
	public GameObject opponentListLoading = null;
	public UILabel loadingLabel = null;
	[Space(10)]
	public UIButton getButton = null;
	public UIButton raceButton = null;
	public UIButton boosterButton = null;
	public UIButton backButton = null;
	public UIButton afterLoseButton = null;
	public UIButton nextLeagueButton = null;

	[Space(10)]
	public UILabel stageLabel = null;
	public string stageLabelFormat;

	[Space(10)]
	public RewardBox bank = null;
	public RewardBox nextReward = null;

	[Space(10)]
	[SerializeField] private bool enableChampionship;
	[Header("Championship Shared"), SerializeField] private GameObject champDaysRoot;
	[SerializeField] private GameObject rulesBtn;
	[SerializeField] private TimerContainer champRemainTimer;
	[SerializeField] private TimerContainer champNextTimer;
	[Header("Championship Partner"), SerializeField] private UILabel daysChampLabel;
	[SerializeField] private UILabel positionChampLabel;
	[SerializeField] private string positionRatedFormat;
	[SerializeField] private string positionUnratedYet;
	[SerializeField] private UILabel ratingForStageChampLabel;

	public Tournament tournament { get { return Tournament.current; } }
	public CarInfoDesk carInfoDesk { get { return CarInfoDesk.Instance; } }
	private Championship championship { get { return Championship.Instance; } }

	private static bool _isShowedUndergroundAccess = false;

	private EventDelegate onExitDelegate;
	private EventDelegate onGetDelegate;
	private EventDelegate onExitAfterLoose;

	/// <summary>
	/// These are parallel arrays: backStates[i] keeps the enabled flag of backActions[i], saved in
	/// Activate and restored in OnLoseFocus.
	/// </summary>
	private ActionButton[] backActions;
	private bool[] backStates;

	[Space(10)]
	public List<BoosterIcon> boosters = new List<BoosterIcon>();

	[Serializable]
	public class BoosterIcon {
		public BoosterData.Type type;
		public UISprite icon;
	}

	[Serializable]
	public class RewardIcon {
		public UILabel moneyLabel;
		public Animator animator;
	}

	[Serializable]
	public class RewardBox {
		public Animator prizeLabelState;
		public UILabel prizeMoneyLabel1;
		public UILabel prizeMoneyLabel2;
		public UILabel prizePartsLabel;

		/// <summary>
		/// Money is doubled during double drop. The "#,#" pattern prints nothing for 0. The parts
		/// label shows only for more than one part, so 3 gives "x3" and 1 gives empty text.
		/// </summary>
		public void Set(int money, int parts) {
			if (Settings.Instance.IsDoubleDrop()) {
				money *= 2;
			}
			prizeLabelState.SetBool("money", money > 0);
			prizeLabelState.SetBool("parts", parts > 0);
			prizeMoneyLabel1.text = string.Format("{0:#,#}", money);
			prizeMoneyLabel2.text = string.Format("{0:#,#}", money);
			prizePartsLabel.text = parts > 1 ? string.Format("x{0}", parts) : string.Empty;
		}
	}

	public List<RewardIcon> rewardsIcons = new List<RewardIcon>();
	[Space(10)]
	[SerializeField] private Color enableRewardVPColor = Color.white;
	[SerializeField] private Color disableRewardVPColor = Color.gray;

	private DelayedEnable state = new DelayedEnable();
	/// <summary>
	/// These hold the handles returned by disabler.DisableAll, with -1 meaning none held.
	/// OnLoseTournament rolls both back and resets them.
	/// </summary>
	private int rollBack1 = -1;
	private int rollBack2 = -1;

	private bool isSubscribedToChampionship;

	private void Awake() {
		onGetDelegate = new EventDelegate(GetPrize);
		getButton.onClick.Add(onGetDelegate);
		raceButton.onClick.Add(new EventDelegate(StartRace));
		nextLeagueButton.onClick.Add(new EventDelegate(() =>
		{
			SingletonMonoBehaviour<LeaguesManager>.instance.CheckAndAskUserAboutNextLeague();
		}));

		onExitDelegate = new EventDelegate(OnExit);
		onExitAfterLoose = new EventDelegate(OnLoseTournamentAfterAnim);

		opponentList.AddListener(OnOpponentChanged);
		// The back actions are captured once here, so both arrays keep this length for the
		// screen's lifetime.
		backActions = carInfoDesk.backButton.GetComponents<ActionButton>();
		backStates = new bool[backActions.Length];
	}

	private void Start() {
		state.ProcessStart(OnEnable);
	}

	/// <summary>
	/// The flag keeps onStatusUpdate from gaining duplicate handlers across enable cycles, and
	/// Connect runs only when a new subscription is made.
	/// </summary>
	private void OnDisable() {
		if (Championship.Instance && isSubscribedToChampionship) {
			isSubscribedToChampionship = false;
			Championship.Instance.onStatusUpdate -= RepaintChampionship;
		}
	}

	private void OnEnable() {
		if (Championship.Instance && !isSubscribedToChampionship) {
			isSubscribedToChampionship = true;
			Championship.Instance.onStatusUpdate += RepaintChampionship;
			Championship.Instance.Connect(false);
		}

		if (!state.ProcessEnable()) {
			return;
		}

		if (tournament == null) {
			return;
		}

		lose = false;
		// All rounds are won, so the prize is taken when the win popup pops this screen back.
		if (tournament.RoundWon() == tournament.RoundCount) {
			onPop = GetPrizeOnPop;
			Repaint();
			GSUndergroundWinScreen.isWin = true;
			ScreenController.instance.PushPopup<GSUndergroundWinScreen>();
		}
		else {
			tournament.StartStatSaver();
			// In versus mode, the versus state is restored only while no round has been lost, that
			// is, while played equals won.
			if (tournament.VersusMode && tournament.RoundPlayed() == tournament.RoundWon()) {
				tournament.RestoreVersus();
			}
			if (afterLoseButton) {
				afterLoseButton.AddOnClick(onExitAfterLoose);
			}
			Repaint();
			// action is played + 1, so it is at least 1 and the animation starts whenever the
			// object is active. A loss is flagged when played exceeds won, for example 3 played
			// with 2 won.
			int action = tournament.RoundPlayed() + 1;
			if (tournament.RoundPlayed() > tournament.RoundWon()) {
				lose = true;
			}
			if (action != 0 && gameObject.activeInHierarchy) {
				StartCoroutine(OnActionAnim(action));
			}

			// If the stored choice is unset or already raced, the first opponent not raced yet is
			// chosen instead.
			if (tournament.opponentSelected < 0 || Tournament.GetRoundState(tournament.opponentSelected) != Tournament.RoundState.NotPlayedYet) {
				for (int i = 0; i < Tournament.current.Profile.Opponents.Count; ++i) {
					if (Tournament.GetRoundState(i) == Tournament.RoundState.NotPlayedYet) {
						Tournament.current.opponentSelected = i;
						break;
					}
				}
			}
		}
	}
	private bool isLoading = false;
	private bool lose = false;
	private System.Action onPop = () => { };
	/// <summary>
	/// After a loss, this disables components on two consecutive frames and stores both rollback
	/// handles. On the next frame it clears the tournament through OnLoseTournament and pushes the
	/// win screen with isWin false. Without a loss, it only waits one frame.
	/// </summary>
	private IEnumerator OnActionAnim(int idx) {
		ComponentsDisabler disabler = lose ? GetComponent<ComponentsDisabler>() : null;
		if (disabler) {
			rollBack1 = disabler.DisableAll(0, true, true);
		}
		yield return null;
		if (disabler) {
			rollBack2 = disabler.DisableAll(0, true, true);
		}
		if (lose) {
			yield return null;
			OnLoseTournament();
			GSUndergroundWinScreen.isWin = false;
			ScreenController.instance.PushPopup<GSUndergroundWinScreen>();
		}
	}

	/// <summary>
	/// Reads one rating per opponent car from fakeInfo at the same index. It stops the loading
	/// animation and unsubscribes itself, so each subscription made in Repaint fires once.
	/// </summary>
	private void OnOpponentsRedy() {
		List<float> ratings = new List<float>();
		for (int i = 0; i < tournament.opponentCars.Count; ++i) {
			ratings.Add(tournament.fakeInfo[i].rating);
		}
		opponentList.gameObject.SetActive(true);
		opponentListLoading.SetActive(false);
		isLoading = false;
		opponentList.UpdateRating(ratings);

		tournament.onOpponentsRedy -= OnOpponentsRedy;
		Repaint();
	}

	/// <summary>
	/// Moves one blank through six dots every 0.3 seconds, restoring the dot it leaves and wrapping
	/// at the end. The first step turns "......" into ". ....". Without a label, it exits at once
	/// but leaves isLoading true until the opponents arrive.
	/// </summary>
	private IEnumerator LoadingAnim() {
		isLoading = true;
		if (!loadingLabel) yield break;
		char[] text = { '.', '.', '.', '.', '.', '.' };
		int pos = 0;
		while (isLoading) {
			int nextPos = (pos + 1) % text.Length;
			text[nextPos] = ' ';
			text[pos] = '.';
			pos = nextPos;
			loadingLabel.text = new string(text);
			yield return new WaitForSeconds(0.3f);
		}
	}

	public void RepaintBoosters() {
		foreach (var boosterIcon in boosters) {
			if (tournament == null || tournament.boosters == null) {
				boosterIcon.icon.gameObject.SetActive(false);
			} else {
				boosterIcon.icon.gameObject.SetActive(tournament.boosters.Contains(boosterIcon.type));
			}
		}
	}

	public void Repaint() {
		if (tournament == null) {
			return;
		}
		// While opponents are still loading, the list is hidden and OnOpponentsRedy repaints again
		// once they arrive.
		opponentList.Setup(tournament.Profile.Opponents);
		if (!tournament.opponentsRedy) {
			opponentList.gameObject.SetActive(false);
			opponentListLoading.SetActive(true);
			tournament.onOpponentsRedy += OnOpponentsRedy;
			StartCoroutine(LoadingAnim());
		} else {
			opponentList.gameObject.SetActive(true);
			opponentListLoading.SetActive(false);
		}
		// The stored selection is kept unless the current opponent is defeated; otherwise the
		// first undefeated opponent is chosen.
		if (tournament.opponentData != null && !tournament.opponentData.Defeated) {
			opponentList.Select(tournament.opponentSelected);
		} else {
			opponentList.Select(tournament.Profile.Opponents.FindIndex(a => !a.Defeated));
		}
		if (stageLabel) {
			var round = tournament.RoundWon();
			// Shows won + 1 clamped to 1..RoundCount, so 3 won out of 3 still reads as stage 3 of
			// 3.
			stageLabel.text = string.Format(
						LocaleContainer.Process(stageLabelFormat),
						Mathf.Clamp(round + 1, 1, tournament.RoundCount),
						tournament.RoundCount
					);
		}
		RepaintBoosters();

		var roundWon = tournament.RoundWon();
		var rewards = tournament.roundRewards;
		// With roundWon 2, icons 0 and 1 are hidden, icon 2 is toggled on, and later icons are
		// toggled off. Money labels show from the current round on, and icons beyond the reward
		// list get empty text.
		for (int i = 0; i < rewardsIcons.Count; ++i) {
			var rewardIcon = rewardsIcons[i];
			var reward = i < rewards.Count ? Reward.GetSumReward(rewards[i].rewards) : null;
			if (rewardIcon.moneyLabel != null) {
				rewardIcon.moneyLabel.text = reward != null ? string.Format("{0:#,#}", reward.money) : string.Empty;
				rewardIcon.moneyLabel.gameObject.SetActive(i >= roundWon);
			}
			rewardIcon.animator.SetBool("toggleOn", i == roundWon);
			rewardIcon.animator.SetBool("hide", i < roundWon);
			rewardIcon.animator.SetBool("toggleOff", i > roundWon);
		}

		// The bank shows the sum of GetResultRewards(-1) and the next box the sum of
		// GetResultRewards(0). Both are hidden after a loss.
		var rewardsWon = tournament.GetResultRewards(-1);
		int bankMoney = 0;
		int bankCards = 0;
		foreach (var r in rewardsWon) {
			bankMoney += (int)(float)r.money;
			bankCards += r.prizeCardCount;
		}
		bank.Set(bankMoney, bankCards);
		bank.prizeLabelState.SetBool("Show", !lose);
		bank.prizeLabelState.SetBool("Hide", lose);

		var rewardsNext = tournament.GetResultRewards(0);
		int nextMoney = 0;
		int nextCards = 0;
		foreach (var r in rewardsNext) {
			nextMoney += (int)(float)r.money;
			nextCards += r.prizeCardCount;
		}
		nextReward.Set(nextMoney, nextCards);
		nextReward.prizeLabelState.SetBool("Show", !lose);
		nextReward.prizeLabelState.SetBool("Hide", lose);

		tournament.RoundPlayed();
		tournament.RoundWon();
		// Get is locked when nothing is banked. Race is locked with no selection or when every
		// round has been played, and boosters are locked with no selection.
		getButton.GetComponent<AnimatorState>().locked = rewardsWon.Count == 0;
		raceButton.GetComponent<AnimatorState>().locked = opponentList.selected < 0
			|| tournament.RoundPlayed() == tournament.RoundCount;
		boosterButton.GetComponent<AnimatorState>().locked = opponentList.selected < 0;

		RepaintChampionship();
		RepaintNextLeague();
	}

	private void RepaintNextLeague() {
		if (!LeaguesManager.featureEnabled) {
			nextLeagueButton.SetActiveSafe(false);
			return;
		}

		nextLeagueButton.SetActiveSafe(SingletonMonoBehaviour<LeaguesManager>.instance.CanEnterIntoNextLeague());
	}

	/// <summary>
	/// With the feature off, only the days root is hidden. Otherwise, a connected championship with
	/// the tutorial passed shows either the remaining-time timer on championship days or the
	/// time-to-start timer on other days; every other state hides all championship widgets.
	/// </summary>
	private void RepaintChampionship() {
		if (!enableChampionship) {
			if (champDaysRoot) {
				champDaysRoot.SetActive(false);
			}
			return;
		}

		if (championship.Connected && Championship.TutorPassed) {
			if (Championship.IsChampionshipDay()) {
				OnChamp();
				champRemainTimer.gameObject.SetActive(true);
				champRemainTimer.StartTimer(() => (int)Championship.Instance.ChampionshipEndsInSeconds);
				champNextTimer.gameObject.SetActive(false);
				champDaysRoot.SetActive(true);
				rulesBtn.SetActive(true);
			}
			else {
				OnNotChamp();
				champRemainTimer.gameObject.SetActive(false);
				champNextTimer.gameObject.SetActive(true);
				champNextTimer.StartTimer(() => (int)championship.StartsInSeconds);
				champDaysRoot.SetActive(false);
				rulesBtn.SetActive(false);
			}

			ShowGSAbonentScreen();
		}
		else {
			rulesBtn.SetActive(false);
			champDaysRoot.SetActive(false);
			champRemainTimer.gameObject.SetActive(false);
			champNextTimer.gameObject.SetActive(false);
		}
	}

	private void ShowGSAbonentScreen() {
	}

	private void OnNotChamp() {
	}

	private void OnChamp() {
		if (LeaguesManager.featureEnabled) {
			var span = TimeSpan.FromSeconds(SingletonMonoBehaviour<LeaguesManager>.instance.champTimer.SecondsLeft());
			int days = span.Days;
			string dayStr = TimerContainer.GetDayRussian(days);
			daysChampLabel.text = (days > 0) ? string.Format("{0} {1}", days, dayStr) : string.Empty;
			positionChampLabel.text = string.Empty;
			ratingForStageChampLabel.text = string.Empty;
		} else {
			// For example, 7 days with Day 4 leaves 2; zero or fewer days gives empty text.
			int daysLeft = championship.Status.Days.Count - championship.Status.Day - 1;
			string daysStr = TimerContainer.GetDayRussian(daysLeft);
			daysChampLabel.text = (daysLeft > 0) ? string.Format("{0} {1}", daysLeft, daysStr) : string.Empty;
			positionChampLabel.text = championship.isRated ? string.Format(positionRatedFormat, championship.Status.Rank) : positionUnratedYet;
			int score = championship.Status != null ? championship.Status.Score : 0;
			ratingForStageChampLabel.text = score.ToString();
		}
	}

	/// <summary>
	/// This does nothing after a loss. When every round is played it pops the screen directly;
	/// otherwise it asks through the exit popup. Either way, GetPrizeOnPop runs when OnPop fires.
	/// </summary>
	private void GetPrize() {
		if (lose) {
			return;
		}
		onPop = GetPrizeOnPop;
		if (tournament.RoundPlayed() == tournament.RoundCount) {
			ScreenController.instance.PopScreen();
		} else {
			ScreenController.instance.PushPopup("Underground_exit_Popup");
		}
	}

	/// <summary>
	/// Draws as many random cards as the prize screen has boxes. If the summed reward includes
	/// cards, the prize screen takes over; otherwise the sum is applied here. Tournament data is
	/// cleared before leaving in both cases.
	/// </summary>
	private void GetPrizeOnPop() {
		var roundNumber = tournament.RoundWon();

		GameEvents.Push(
			GameEvents.Event.TakeRewardUnderground,
			new[] {
				"Chapter", Career.currentChapter.ToString(),
				"RaceNumbe", roundNumber.ToString()
			}
		);

		var prizeScreen = ScreenController.instance.GetScreen<UndergroundPrizeScreen>(true);
		var cards = tournament.tournamentData.GetRandomCardRewards(prizeScreen.boxesCount);
		var rewards = tournament.GetResultRewards();
		var sum = Reward.GetSumReward(rewards);

		if (sum.prizeCardCount > 0) {
			prizeScreen.SetupRewards(cards, rewards, roundNumber);
			Tournament.ClearTournamentData();
			ScreenController.instance.PushScreen(prizeScreen.name, true, true);
		} else {
			sum.Apply(false);
			Tournament.ClearTournamentData();
			ScreenController.instance.PopScreen();
		}
	}

	private void StartRace() {
		if (!Settings.Instance.IsRatingUpdating) {
			Tournament.current.NextRound();
		}
	}

	/// <summary>
	/// This is ignored while ratings update. On the booster subscreen it only pops that subscreen,
	/// and after a loss it does nothing. With nothing banked, the exit popup clears the tournament
	/// on pop; otherwise leaving works like taking the prize.
	/// </summary>
	private void OnExit() {
		if (Settings.Instance.IsRatingUpdating) {
			return;
		}
		if (ScreenController.instance.currentScreen == "underground_booster") {
			ScreenController.instance.PopScreen();
			return;
		}
		if (lose) {
			return;
		}

		if (tournament.GetResultRewards(-1).Count == 0) {
			onPop = Tournament.ClearTournamentData;
			ScreenController.instance.PushPopup("Underground_exit_Popup");
		} else {
			GetPrize();
		}
	}

	private void OnLoseTournament() {
		Tournament.ClearTournamentData();
		ComponentsDisabler disabler = GetComponent<ComponentsDisabler>();
		if (disabler) {
			disabler.Rollback(rollBack1);
			disabler.Rollback(rollBack2);
			rollBack1 = rollBack2 = -1;
		}
		_isShowedUndergroundAccess = false;
	}

	private void OnLoseTournamentAfterAnim() {
		ScreenController.instance.PopScreen();
		OnLoseTournament();
	}

	private void OnOpponentChanged() {
		if (tournament) {
			tournament.opponentSelected = opponentList.selected;
		}
	}

	/// <summary>
	/// onPop is one-shot and reset so a later pop runs nothing stale.
	/// </summary>
	public override void OnPop() {
		onPop();
		onPop = () => { };
	}

#region IScreen implementation
	/// <summary>
	/// This saves and disables each back-button action and adds OnExit. OnLoseFocus undoes both, so
	/// the two calls must stay paired.
	/// </summary>
	public override void Activate() {
		base.Activate();
		for (int i = backActions.Length - 1; i >= 0; --i) {
			backStates[i] = backActions[i].enabled;
			backActions[i].enabled = false;
		}
		carInfoDesk.backButton.AddOnClick(onExitDelegate);
		RepaintBoosters();
	}

	public override void OnLoseFocus() {
		base.OnLoseFocus();
		for (int i = backActions.Length - 1; i >= 0; --i) {
			backActions[i].enabled = backStates[i];
		}
		carInfoDesk.backButton.RemoveOnClick(onExitDelegate);
	}

	public override void OnDeactivate()
	{
		base.OnDeactivate();
		if (opponentList) {
			opponentList.OnManualDisable();
		}
	}

#endregion
}
