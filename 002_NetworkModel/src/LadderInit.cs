/*
 * Runs the online ladder screen. PrepareScreen checks connectivity and sign-in, then fetches a new
 * race selection from the ladder service when the stored one is missing, belongs to an earlier day
 * or started over 15 minutes ago. It then pushes this screen, whose OnPush decodes the opponents
 * and paints rank, rewards, attempts and avatars. Every service call runs on a worker thread while
 * a coroutine polls it each frame, and results land in the profile's OnlineLadder record, which
 * all methods read and which is saved after changes. Buying attempts charges locally before asking
 * the server, and racing hands the selection to OnlineLadderController, clears it and loads the
 * level scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using CodeStage.AntiCheat.ObscuredTypes;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using com.cyrevex.dragracing.protocol.ladder;

public class LadderInit : IScreen
{
	/// <summary>
	/// Level choice that OnRace reads through the static selectedInfo; only selectedLevel is used
	/// here, as the template cloned for the race, so it must be set before the race button is
	/// pressed.
	/// </summary>
	public class SelectedLevelInfo
	{
		public int selectedChapter;
		public LevelData selectedLevel;
		public LevelsSequence selectedSequence;
	}
	
	public static SelectedLevelInfo selectedInfo;
	
	public UIButton raceButton;
	
	public UIButton buyOne;
	public UILabel buyOneLabel;
	public UIButton buyPack;
	public UILabel buyPackLabel;
	
	public UIButton refresh;
	public UILabel refreshPrice;
	/// <summary>
	/// Refresh price, spent as the first Money amount; purchases use the second amount instead.
	/// </summary>
	private ObscuredInt refreshPriceVal = 1000;
	
	public UIWidget chancesGroup;
	public UIWidget chancesBuyGroup;
	public UILabel chancesBuyAttempts;
	public UILabel attemptsLeftLabel;
	public UILabel attemptsLabel;
	[Header("Place")]
	public UILabel place;
	public UILabel currentPlaceReward;
	public UILabel placeWithNextReward;
	public UILabel nextPlacePlaceReward;
	public UILabel lastPlace;
	public UILabel racesLost;
	[SerializeField]
	private TimerContainer timerContainer;
	
	[Space(10)]
	public UITexture playerAvatar;
	[Space(10)]
	public List<ResultScreenPlayerRecord> opponents;
	
	private Texture defaultAvatarIcon;
	/// <summary>
	/// Purchase prices and pack size, filled by SetupAdditionalPurchase from the onlineLadder table
	/// or its defaults.
	/// </summary>
	private ObscuredInt singleAttempPrice;
	private ObscuredInt packAttempPrice;
	private ObscuredInt packSize;
	
	/// <summary>
	/// Static, so the player's own avatar download is shared by every instance of this screen;
	/// Update applies it once it finishes.
	/// </summary>
	public static WWW avatarUrl;
	private bool avatarSet = false;
	
	private List<OpponentInfo> opponentsInfo;
	private TimerEventsContainer.TimerAction dayTimer;
	
	/// <summary>
	/// purchaseSetupped stops SetupAdditionalPurchase from running again; prepareRoutine blocks
	/// overlapping PrepareScreen calls and is cleared on every exit taken after it is set.
	/// </summary>
	private bool purchaseSetupped;
	private bool prepareRoutine;
	
	/// <summary>
	/// Per-opponent view state: the server record, the payload decoded from its race details, and
	/// an avatar download whose imageSet flag stops Update from assigning the texture twice.
	/// </summary>
	public class OpponentInfo
	{
		public NetworkModel.OnlineOpponentInfo extInfo;	
		public Opponent opponent;
		public WWW imageUrl;
		public bool imageSet;
	}

	[Multiline(8)]
	public string errorText = "Server is unavailable.\n\nPlease, check your internet connection or try later.";
	public string modifiedSaveText = "Online services not available for modified profiles.";
	
	string buyAttemptsFormat;

    private static MonoBehaviour CoroutineStarterLocal
	{
        get{ return ScreenController.instance; }
    }
	
	private void Awake()
	{
        // The label's design-time text is kept as a format string, with {0} later filled by the
        // pack size.
        buyAttemptsFormat = chancesBuyAttempts.text;

		if (playerAvatar)
		{
			// The scene's avatar texture becomes the fallback icon for opponents whose avatar
			// hasn't loaded.
			defaultAvatarIcon = playerAvatar.mainTexture;
		}
		
		raceButton.AddOnClick(new EventDelegate(OnRace));
		// buyOne is optional; the other buttons must be assigned or Awake throws.
		if(buyOne != null)
		{
			buyOne.AddOnClick(new EventDelegate(BuyOne));		
		}
		buyPack.AddOnClick(new EventDelegate(BuyPack));

		refresh.AddOnClick(new EventDelegate(Refresh));

        // SetupAdditionalPurchase reads onlineLadder, so the tables are loaded first when it is
        // missing.
        if (UpgradeData2.onlineLadder == null)
            UpgradeData2.ReloadTables();
		
		SetupAdditionalPurchase();
		dayTimer = TimerEventsContainer.Get(TimerEvents.OnlineLadder);
	}

	/// <summary>
	/// Picks the price column for the next purchase of the day. While there is no selection it
	/// returns without setting the flag, so RepaintButtons retries it later.
	/// </summary>
	private void SetupAdditionalPurchase() {
		if(purchaseSetupped || Settings.Instance.profile.ProgressEvents.OnlineLadder.Selected == null) {
			return;
		}
		int ind = Settings.Instance.profile.ProgressEvents.OnlineLadder.Selected.Player.AttemptsPurchasesThisDay + 1;
		// Steps down to the highest existing column. Example: with 4 purchases today it looks for
		// "5"; if only "1" to "3" exist it stops at "3", and if none exist ind reaches 0 and the
		// defaults 30, 50 and 3 stay.
		while(ind > 0 && !UpgradeData2.onlineLadder.HasColumn(ind.ToString())) {
			--ind;
		}
		singleAttempPrice = 30;
		packAttempPrice = 50;
		packSize = 3;
		string columnName = ind.ToString();
		if(ind > 0) {
			singleAttempPrice =	(int)UpgradeData2.onlineLadder.GetValue("SinglePrices", columnName);
			packAttempPrice = (int)UpgradeData2.onlineLadder.GetValue("PacketPrices", columnName);
			packSize = (int)UpgradeData2.onlineLadder.GetValue("Attemps", columnName);
		}
		// From here on this instance keeps these prices even when the day's purchase count
		// changes.
		purchaseSetupped = true;
	}
	
	/// <summary>
	/// On success the coroutine runs on ScreenController.instance rather than this component;
	/// otherwise the bank opens with the missing price.
	/// </summary>
	private void Refresh()
	{
		Money price = new Money(refreshPriceVal, 0);
		if (price.SpendIt(Money.SpendType.RefreshOnlineLadder))
            CoroutineStarterLocal.StartCoroutine(RefreshOpponents());
		else
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.LadderRefresh, price);
	}
	
	/// <summary>
	/// Does nothing offline. Otherwise it charges the single price, pushes a game event carrying
	/// the next purchase number, and asks the server for one attempt.
	/// </summary>
	private void BuyOne()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		NetworkModel.OnlineLadder info = Settings.Instance.profile.ProgressEvents.OnlineLadder;
		Money price = new Money(0, singleAttempPrice);
		if (price.SpendIt(Money.SpendType.AttempOnlineLadder))
		{
			GameEvents.Push(GameEvents.Event.OnlineLadderAttempPurchase, new string[] { "Purchase", (info.Selected.Player.AttemptsPurchasesThisDay + 1).ToString(), "Amount", "one" });
			StartCoroutine(PurcahseRequest(1, price));				
		}
		else
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.LadderBuyOne, price);
	}
	
	/// <summary>
	/// Same path as BuyOne, but buys packSize attempts at the pack price.
	/// </summary>
	private void BuyPack()
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
			return;
		
		NetworkModel.OnlineLadder info = Settings.Instance.profile.ProgressEvents.OnlineLadder;
		Money price = new Money(0, packAttempPrice);
		if (price.SpendIt(Money.SpendType.AttempOnlineLadder))
		{
			GameEvents.Push(GameEvents.Event.OnlineLadderAttempPurchase, new string[] { "Purchase", (info.Selected.Player.AttemptsPurchasesThisDay + 1).ToString(), "Amount", "pack" });
			StartCoroutine(PurcahseRequest((int)packSize, price));			
		}
		else
			ScreenController.instance.ShowBank(ScreenController.Transition2Bank.LadderBuyPack, price);
	}
	
	/// <summary>
	/// Needs a non-null selection with a player. It shows the attempts counter and race button
	/// while attempts remain, and the buy group with prices otherwise.
	/// </summary>
	private void RepaintButtons()
	{
		SetupAdditionalPurchase();
		Player playerInfo = Settings.Instance.profile.ProgressEvents.OnlineLadder.Selected.Player;
		int leftAttemps = playerInfo.AttemptsLeftThisDay;
		if (refreshPrice)
		{
			refreshPrice.text = string.Format("{0}", refreshPriceVal);
		}
		if (leftAttemps > 0)
		{
			chancesGroup.gameObject.SetActive(true);
			chancesBuyGroup.gameObject.SetActive(false);
			if(buyOne != null) {
				buyOne.gameObject.SetActive(false);
			}
			raceButton.gameObject.SetActive(true);
			attemptsLeftLabel.text = leftAttemps.ToString();
			// The "/ packSize" suffix shows only when remaining attempts fit in a pack: with
			// packSize 3, 2 left shows "2 / 3" and 5 left shows just "5".
			attemptsLabel.gameObject.SetActive(leftAttemps <= packSize);
			attemptsLabel.text = string.Format("/ {0}", packSize);
		}
		else
		{
			chancesGroup.gameObject.SetActive(false);
			chancesBuyGroup.gameObject.SetActive(true);
			chancesBuyAttempts.text = string.Format(buyAttemptsFormat, (int)packSize);
			if(buyOne != null) {
				buyOne.gameObject.SetActive(true);            
				buyOneLabel.text = singleAttempPrice.ToString();
			}
			raceButton.gameObject.SetActive(false);
			buyPackLabel.text = packAttempPrice.ToString();
		}
	}
		
	/// <summary>
	/// Fetches the day's ladder selection when needed, then shows it; a second call while one runs is ignored.
	/// </summary>
	public void PrepareScreen() {
		if (!prepareRoutine)
			CoroutineStarterLocal.StartCoroutine(PrepareRoutine(true));
	}

	private IEnumerator PrepareRoutine(bool waitSignIn) {
        // Locked accounts exit silently, before prepareRoutine is set.
        if (Settings.Instance.profile.Account.ILocked)
            yield break;

		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			MsgBox.ShowMsgBox(errorText);
			yield break;
		}
		// Set only after the early checks, so those exits leave it false.
		prepareRoutine = true;
		// Waits for a pending finish request on the ladder singleton before the stored selection
		// is read.
		while(OnlineLadder.Instance.inFinishRequest) {
			yield return null;
		}
		if(waitSignIn) {
			while(SocialHelper.instance.busy) {
				yield return null;
			}
		}
		if(!SocialHelper.instance.isSignIn) {
			MsgBox.ShowMsgBox(errorText);
			prepareRoutine = false;
			yield break;
        }
        NetworkModel.OnlineLadder info = Settings.Instance.profile.ProgressEvents.OnlineLadder;
		// More than a day (86400 seconds) since the stored day start: the local day restarts and
		// the selection is dropped.
		if (info.DayStarted + 86400 < Notifications.GetGlobalTime())
		{
			info.DayStarted = Notifications.GetGlobalTime();
			info.Selected = null;
		}
		bool updateTimer = false;
		// Refetches when there is no selection or player, or when the selection's StartTime is
		// older than 15 * 60 before now.
		if (info.Selected == null || info.Selected.Player == null || info.Selected.StartTime < Notifications.GetGlobalTime() - 15 * 60)
		{
			info.Selected = null;
			ProgressPopup.Show(ProgressPopup.Type.Connecting);			
			// Blocks this coroutine until the threaded request ends; a successful response goes to
			// OnlineLadder.SetupCurrent, and info.Selected is checked again afterwards.
			yield return CoroutineStarterLocal.StartCoroutine(PrepareRequest(info));
			Settings.Instance.SaveProfile();
			// Pops the top screen once the request has finished.
			ScreenController.instance.PopScreen();
			if (info.Selected == null || info.Selected.Player == null)
			{
				prepareRoutine = false;
				MsgBox.ShowMsgBox(errorText);
				yield break;
			}
			// A freshly fetched selection means the countdown must be rebuilt from server time.
			updateTimer = true;
		}
		// A player the server marks as Cheater gets a message, and the selection is discarded so
		// the next call fetches again.
		if (info.Selected.Player.Cheater)
		{
			MsgBox.ShowMsgBox(modifiedSaveText);
			info.Selected = null;
			prepareRoutine = false;
			yield break;
		}
		prepareRoutine = false;
		UpdateAfterResponse(info, updateTimer, true);
	}
	
	/// <summary>
	/// Rebuilds the countdown when asked, grants a newly collected daily reward once, optionally
	/// pushes this screen, and stores the possible reward.
	/// </summary>
	private void UpdateAfterResponse(NetworkModel.OnlineLadder info, bool updateTimer, bool pushLadder) {
		if (updateTimer)
		{
			// Context.Time and TimeDayStarted are milliseconds, so the quotient is seconds into
			// the server day: 3,600,000 ms elapsed gives 86400 - 3600 = 82800 seconds left.
			// Anything under a minute is raised to 60.
			int realTime = 24 * 60 * 60 - (int)((info.Selected.Context.Time - info.Selected.Player.TimeDayStarted) / 1000);
			if (realTime < 60) {
				realTime = 60;
            }
			info.Timer = new NetworkModel.VisualTimer(UnbiasedTime.Instance.Now().Ticks, realTime);
			dayTimer.Init();
		}
		
		int rewardPlayer = 0, rank = 0;
		// Only a server day newer than the stored one can carry a reward, and
		// DailyRewardTimeProcessed keeps the same reward from being granted twice.
		if (info.Selected.Player.TimeDayStarted > info.DayStarted) {
			info.DayStarted = info.Selected.Player.TimeDayStarted;
			CollectedDailyReward reward = info.Selected.Player.CollectedDailyReward;
			if (reward != null && info.DailyRewardTimeProcessed < reward.Time)
			{
				info.DailyRewardTimeProcessed = reward.Time;
				rewardPlayer = reward.Reward;
				rank = reward.Rank;
			}
		}
		if (pushLadder)
		{
			// The reward screen below is pushed after this one.
			ScreenController.instance.PushScreen<LadderInit>(true);
		}
		info.PossibleDailyReward = info.Selected.Player.DailyReward;
		if (rewardPlayer > 0)
		{
			GameEvents.Push(GameEvents.Event.OnlineLadderDailyReward, new string[] { "Rank", rank.ToString(), "Amount", rewardPlayer.ToString() });
			// The reward is credited as the second Money amount and the profile saved right away.
			Money.AddIt(new Money(0, rewardPlayer));
			LadderDailyRewardScreen screen = ScreenController.instance.PushScreen<LadderDailyRewardScreen>(true);
			screen.reward.text = rewardPlayer.ToString();
			screen.place.text = rank.ToString();
			Settings.Instance.SaveProfile();
		}
	}

	/// <summary>
	/// Discards the selection and fetches a new one; Update also starts this when the countdown
	/// runs out. On failure it pops a second screen and shows the error. On success it rebuilds the
	/// timer without pushing the screen, rereads the opponents and repaints.
	/// </summary>
	private IEnumerator RefreshOpponents()
	{
		NetworkModel.OnlineLadder info = Settings.Instance.profile.ProgressEvents.OnlineLadder;
		info.Selected = null;
		ProgressPopup.Show(ProgressPopup.Type.Connecting);
        yield return CoroutineStarterLocal.StartCoroutine(PrepareRequest(info));
		ScreenController.instance.PopScreen();
		if (info.Selected == null)
		{
			ScreenController.instance.PopScreen();
			MsgBox.ShowMsgBox(errorText);
		}
		else
		{
			UpdateAfterResponse(info, true, false);
			ReadOpponents ();
			Repaint();
		}
		Settings.Instance.SaveProfile();
	}

	public override void OnPush()
	{
		base.OnPush();
		if (SocialHelper.instance.avatar == null) {
			// Starts a download only when no avatar texture is known; one still in progress is
			// replaced by a new request.
			if(avatarUrl == null || !avatarUrl.isDone) {
				if(SocialHelper.instance.avatarUrl != null && SocialHelper.instance.avatarUrl.Length > 0) {
					avatarUrl = new WWW(SocialHelper.instance.avatarUrl);
				}
			}
		}
		// Reads info.Selected, so a selection must exist when this screen is pushed.
		ReadOpponents();
		Repaint();
	}

	/// <summary>
	/// Decodes each opponent's payload with Thrift compact deserialization. A payload that fails to
	/// decode still yields an entry named "hidden", using the player's own current car and no
	/// avatar, so every server opponent gets a row.
	/// </summary>
	public void ReadOpponents(){
		com.cyrevex.dragracing.protocol.ladder.RaceContext raceContext = Settings.Instance.profile.ProgressEvents.OnlineLadder.Selected.Context;
		opponentsInfo = new List<OpponentInfo>();
		for (int i = 0; i < raceContext.Opponents.Count; i ++)
		{
			try {
				OpponentInfo opponentInfo = new OpponentInfo{
					opponent = raceContext.Opponents[i],
					extInfo = TMemoryBuffer.DeSerializeCompact<NetworkModel.OnlineOpponentInfo>(raceContext.Opponents[i].RaceDetails.Payload),
					imageSet = false
				};
				opponentsInfo.Add (opponentInfo);
				// An avatar download starts only for a non-empty URL.
				opponentInfo.imageUrl = opponentInfo.extInfo.AvatarUrl != null && opponentInfo.extInfo.AvatarUrl.Length > 0 ? new WWW (opponentInfo.extInfo.AvatarUrl) : null;
			}
			catch (Exception ex){
				Debug.LogException(ex);
				OpponentInfo opponentInfo = new OpponentInfo{
					opponent = raceContext.Opponents[i],
					extInfo= new NetworkModel.OnlineOpponentInfo("hidden", Settings.Instance.currentCar, null, null),
					imageSet = false
				};
				opponentsInfo.Add (opponentInfo);
                opponentInfo.imageUrl = null;
			}
		}
	}
	
	private void Repaint()
	{
		Player playerInfo = Settings.Instance.profile.ProgressEvents.OnlineLadder.Selected.Player;
		// Rank 0 shows as "-".
		place.text = playerInfo.Rank == 0 ? "-" : playerInfo.Rank.ToString();
		if (currentPlaceReward)
		{
			currentPlaceReward.text = playerInfo.DailyReward.ToString();
		}
		// When NextRewardRank is 0 there is no next reward step, so the current rank and reward
		// are shown as the target.
		if (playerInfo.NextRewardRank == 0)
		{
			if (placeWithNextReward)
			{
				placeWithNextReward.text = playerInfo.Rank.ToString();
				nextPlacePlaceReward.text = playerInfo.DailyReward.ToString();
			}
		}
		else
		{
			if (placeWithNextReward)
			{
				placeWithNextReward.text = playerInfo.NextRewardRank.ToString();
				nextPlacePlaceReward.text = playerInfo.NextReward.ToString();
			}
		}
		racesLost.transform.parent.gameObject.SetActive (playerInfo.RacesTotalSinceLastSuccessfulGame > 0);
		racesLost.text = string.Format("{0}/{1}", playerInfo.RacesLostSinceLastSuccessfulGame, playerInfo.RacesTotalSinceLastSuccessfulGame);
		
		// The "x to y" row shows only when the last successful rank is set and lower than the
		// current one, e.g. "3 to 7".
		lastPlace.transform.parent.gameObject.SetActive(playerInfo.RankLastSuccessfulGame < playerInfo.Rank && playerInfo.RankLastSuccessfulGame > 0);
		lastPlace.text = string.Format(LocaleContainer.Process("{0} to {1}"),
		                               playerInfo.RankLastSuccessfulGame, playerInfo.Rank);
		
		// UI rows beyond the opponent count are hidden. Filled rows get a finished avatar or the
		// default icon.
		for (int i = 0; i < opponents.Count; i ++)
		{
			if (opponentsInfo.Count <= i)
			{
				opponents[i].gameObject.SetActive(false);
			}
			else
			{
				opponents[i].Setup(opponentsInfo[i].extInfo.CarInfo, opponentsInfo[i].extInfo.PlayerName, opponentsInfo[i].opponent.Rank.ToString(), false);
				if (opponentsInfo[i].imageUrl != null && opponentsInfo[i].imageUrl.isDone)
				{
					opponentsInfo[i].imageSet = true;
					if (opponents[i].avatar)
					{
						opponents[i].avatar.mainTexture = opponentsInfo[i].imageUrl.texture;
					}
				}
				else
				{
					if (opponents[i].avatar)
					{
						opponents[i].avatar.mainTexture = defaultAvatarIcon;
					}
				}
			}
		}
		
		if (playerAvatar)
		{		
			// SocialHelper's texture takes priority over the downloaded one.
			if (SocialHelper.instance.avatar != null)
			{
				playerAvatar.mainTexture = SocialHelper.instance.avatar;
			}
			else if(avatarUrl != null && avatarUrl.isDone)
			{
				playerAvatar.mainTexture = avatarUrl.texture;
			}
		}
		RepaintButtons();
	}
	
	private void OnRace()
	{
		// Gas is spent first; without gas a popup is shown that calls OnRace again.
		if (!GasData.SpendGasForRace()) {
			GasPopup.Show(() => OnRace());
			return;
		}

		// Clones the selected level so its opponent list can be rewritten. The clone survives
		// scene loads and is listed in GarageInitializer.destroyOnLoad.
		LevelData levelData = Instantiate(selectedInfo.selectedLevel);
		GarageInitializer.destroyOnLoad.Add(levelData.gameObject);
		levelData.name = selectedInfo.selectedLevel.name;
		DontDestroyOnLoad(levelData.gameObject);
		levelData.levelsSequence = Settings.Instance.levelData.levelsSequence;
		Settings.Instance.levelData = levelData;
        PlaySoundCarStarter.Play("");

		NetworkModel.OnlineLadder info = Settings.Instance.profile.ProgressEvents.OnlineLadder;
		// Checked after the gas and level setup; with no attempts left it logs and stops.
		if (info.Selected.Player.AttemptsLeftThisDay <= 0) {
            Debug.LogError("Unable start, no available attemps");
            return;
		}

		// Hands the selection and decoded opponents to OnlineLadderController, then clears and
		// saves the stored selection, so the next visit fetches anew.
		OnlineLadderController.opponentsInfo = new Dictionary<string, OpponentInfo>();
		OnlineLadderController.ladderInfo = info.Selected;
        OnlineLadderController.restartN = 0;

		info.Selected = null;
		Settings.Instance.SaveProfile();
		
		levelData.opponentData.Clear();
		for (int i = 0; i < opponentsInfo.Count; i ++)
		{
			// Nicks opponent1, opponent2, … are the keys into
			// OnlineLadderController.opponentsInfo.
			string opponentNick = string.Format("opponent{0}", i + 1);
            NetworkModel.Car opponentCarInfo = opponentsInfo[i].extInfo.CarInfo;
			LevelData.OpponentCar data = new LevelData.OpponentCar(opponentNick, opponentCarInfo.Model, opponentsInfo[i].extInfo.PlayerName);
            data.customBodyPaintHolder = opponentCarInfo;
            data.PresetId = opponentCarInfo.PaintId;
            data.DefinePaint = true;
			// The server time in milliseconds becomes seconds: 12345 ms gives 12.345.
			data.Time = opponentsInfo[i].opponent.RaceDetails.RaceTimeInMillis / 1000f;
            data.RuntimeRating = (float) opponentCarInfo.Rating;
			levelData.opponentData.Add(data);
			
			OnlineLadderController.opponentsInfo[opponentNick] = opponentsInfo[i];
		}

        ActionButton.LoadScene(levelData.sceneName, levelData);
    }
	
	/// <summary>
	/// Each frame it counts down the day timer and applies avatars whose downloads have finished.
	/// </summary>
	private void Update()
	{	
		NetworkModel.OnlineLadder info = Settings.Instance.profile.ProgressEvents.OnlineLadder;
		if (info.Timer != null)
		{
			float timeToEnd = dayTimer.value;
			if (timeToEnd < 0)
			{
				// info.Timer is cleared first, so a negative countdown starts only one refresh.
				info.Timer = null;
                CoroutineStarterLocal.StartCoroutine(RefreshOpponents());
			}
			else
			{
				// Walks the shorter of the two lists.
				timerContainer.SetTime(timeToEnd);
			}
		}
		for (int i = 0; opponentsInfo != null && opponents != null && i < (opponentsInfo.Count < opponents.Count ? opponentsInfo.Count : opponents.Count); i++)
		{
			if (!opponentsInfo[i].imageSet && opponentsInfo[i].imageUrl != null && opponentsInfo[i].imageUrl.isDone)
			{
				opponentsInfo[i].imageSet = true;
				opponents[i].avatar.mainTexture = opponentsInfo[i].imageUrl.texture;
			}
		}
		if(!avatarSet) {
			if(avatarUrl != null && avatarUrl.isDone) {
				avatarSet = true;
				if(playerAvatar) {
					playerAvatar.mainTexture = avatarUrl.texture;
				}
			}
		}
	}
	
	private class PrepareResult
	{
		public RacePrepareResponse data;
		public string message;
	}
	
	/// <summary>
	/// Blocking Thrift call over HTTP with the compact protocol. Errors go into message and leave
	/// data null, so callers test data. It runs on a worker thread and uses only its arguments and
	/// new objects.
	/// </summary>
	private static PrepareResult Prepare(String serverAddr, RacePrepareRequest request)
	{
		PrepareResult result = new PrepareResult();
		result.data = null;
		result.message = string.Empty;
		try
		{
			THttpClient transport = new THttpClient(new Uri(serverAddr));
			TCompactProtocol protocol = new TCompactProtocol(transport);
			OnlineLadderService.Client client = new OnlineLadderService.Client(protocol);
			transport.Open();
			result.data = client.racePrepare(request);
		}
		catch (com.cyrevex.dragracing.protocol.common.ServiceException x)
		{
			result.message += "OnlineLadderService: " + x.ToString();
		}
		catch (Exception x)
		{
			result.message += "OnlineLadderService: Prepare throws " + x.ToString();
		}
		return result;
	}

	/// <summary>
	/// The player id and address are read on the main thread. Prepare then runs on a new thread
	/// while this coroutine yields each frame until that thread ends.
	/// </summary>
	private IEnumerator PrepareRequest(NetworkModel.OnlineLadder info)
	{
		PrepareResult result = null;
		RacePrepareRequest request = new RacePrepareRequest();
		request.PlayerId = SessionInfo.Instance.GetPlayerId();
		string addr = OnlineLadder.Instance.ServerAddr;
		System.Action worker = delegate() {
			result = Prepare(addr, request);
		};
		
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do 
        { 
            yield return null; 
        } while (oThread.IsAlive); 

		// Exceptions from SetupCurrent are logged instead of being passed up to the calling
		// coroutine.
		try {
			if (result.data == null) {
				Debug.LogError(result.message);
			}
			else {
				OnlineLadder.SetupCurrent(result.data.RaceContextSigned, result.data.Player);
			}
		}
		catch(Exception e) {
			Debug.LogException(e);
		}
	}
	
	private class PurcahseResult
	{
		public PurchaseAttemptsResponse data;
		public string message;
	}
	
	/// <summary>
	/// Same as Prepare but calls purchaseAttempts; here message is assigned rather than appended.
	/// </summary>
	private static PurcahseResult Purchase(String serverAddr, PurchaseAttemptsRequest request)
	{
		PurcahseResult result = new PurcahseResult();
		result.data = null;
		result.message = string.Empty;
		try
		{
			THttpClient transport = new THttpClient(new Uri(serverAddr));
			TCompactProtocol protocol = new TCompactProtocol(transport);
			OnlineLadderService.Client client = new OnlineLadderService.Client(protocol);
			transport.Open();
			result.data = client.purchaseAttempts(request);
		}
		catch (com.cyrevex.dragracing.protocol.common.ServiceException x)
		{
			result.message = "OnlineLadderService: " + x.ToString();
		}
		catch (Exception x)
		{
			result.message = "OnlineLadderService: Prepare throws " + x.ToString();
		}
		return result;
	}

	/// <summary>
	/// Runs after the price has already been spent locally. On success the server's player record
	/// replaces the local one; on failure it only logs. Either way it repaints the buttons, saves
	/// the profile and pops the screen.
	/// </summary>
	private IEnumerator PurcahseRequest(int amount, Money price)
	{
		ProgressPopup.Show(ProgressPopup.Type.Connecting);
		PurcahseResult result = null;
		PurchaseAttemptsRequest request = new PurchaseAttemptsRequest();
		request.Attempts = amount;
		request.PlayerId = SessionInfo.Instance.GetPlayerId();
		string addr = OnlineLadder.Instance.ServerAddr;
		System.Action worker = delegate() {
			result = Purchase(addr, request);
		};
		
        Thread oThread = new Thread(worker.Invoke);
        oThread.Start();
        do 
        { 
            yield return null; 
        } while (oThread.IsAlive); 

		NetworkModel.OnlineLadder info = Settings.Instance.profile.ProgressEvents.OnlineLadder;
		if(result.data != null) {
            info.Selected.Player = result.data.Player;
		}
		else {
			Debug.LogError(result.message);
		}
		RepaintButtons();

		Settings.Instance.SaveProfile();
		ScreenController.instance.PopScreen();
	}
	
}
