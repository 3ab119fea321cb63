/*
 * Holds the group-tournament state for the player and keeps it across scenes. UpdateState waits
 * for the GroupTournament singleton, a connection and a UUID, then fetches the tournament, user,
 * rewards and league settings and starts the timers. A disconnect clears this state and starts the
 * fetch again. ProcessRace sends a race result, refreshes the state if no league is known yet, and
 * then fires a one-shot callback. Promotion asks the player through a confirm screen, lets the
 * server move them, then pays the entry reward. Collected tournament rewards are recorded by ID in
 * the profile.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.grouptournament;
using UnityEngine;
using System.Linq;

public class LeaguesManager : SingletonMonoBehaviour<LeaguesManager>
{
    /// <summary>
    /// Indexed by group number minus one; index 0 is the top league, because next steps toward
    /// lower indices.
    /// </summary>
    public List<League> leagues;

    public bool inited { get; private set; }

    public GroupTournamentCurrent tournament { get; private set; }

    private GroupTournamentUser user;
    public bool started { get { return tournament != null; } }

    public List<GroupTournamentUserReward> rewards { get; private set; }

    public string userNotAllowedMessage
    {
        get
        {
            // Requires tournament to be set; each blocking condition returns its own message, and
            // null means nothing blocks.
            if (tournament.AllowedPlayersOnly && !tournament.PlayerIdAllowed)
            {
                return "На текущей неделе доступ в этот игровой режим разрешен только победителям предыдущих турниров! Все остальные пользователи смогут участвовать в турнирах после окончания финала";
            }
            if (!tournament.PlayerPlatformAllowed && tournament.GamekitOnly)
            {
                return "Участвовать в финальном турнире могут только пользователи приставки GS Gamekit! Пожалуйста, зайдите в игру через приставку GS Gamekit.";
            }
            return null;
        }
    }

    public bool tournamentLocked
    {
        // Locked only when the tournament is unavailable and a blocking reason exists.
        get { return !tournament.Avaliable && userNotAllowedMessage != null; }
    }

    /// <summary>
    /// -1 means no league is known; Shutdown restores it.
    /// </summary>
    private int currentLeagueIndex = -1;

    public League current
    {
        get
        {
            return currentLeagueIndex == -1 ? null : leagues[currentLeagueIndex];
        }
    }

    public InfoCarData.CarClass bonusCarClass
    {
        get
        {
            string val = tournament.Days[tournament.CurrentDay].BonusCarClass;
            try
            {
                // Unrecognized or missing names throw ArgumentException, or its subclass for null,
                // and fall back to All.
                var res = (InfoCarData.CarClass)Enum.Parse(typeof(InfoCarData.CarClass), val);
                return res;
            }
            catch (ArgumentException)
            {
                return InfoCarData.CarClass.All;
            }
        }
    }

    public int currentVp
    {
        get
        {
            return user == null ? 0 : user.VictoryPoints;
        }
    }

    public int currentPlace
    {
        get
        {
            // Server places are zero-based. The latest race result is preferred to the state
            // snapshot, and 0 means unknown.
            if (raceResult != null)
                return raceResult.User.CurrentPlace + 1;
            if (user != null)
                return user.CurrentPlace + 1;
            return 0;
        }
    }

    public League next
    {
        get
        {
            // Null at the top league and when no league is known.
            return currentLeagueIndex <= 0 ? null : leagues[currentLeagueIndex - 1];
        }
    }

    public bool userIsParticipant
    {
        get
        {
            return currentVp > 0;
        }
    }

    public int VpToNextLeague()
    {
        // Throws if next is null, so callers check first as CanEnterIntoNextLeague does. Example:
        // 100 required with 80 VP gives 20.
        return next.requireVPToEnter - currentVp;
    }

    public Championship.Timer dayTimer = new Championship.Timer();
    public Championship.Timer champTimer = new Championship.Timer();
    public Championship.Timer nextChampTimer = new Championship.Timer();

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // After a drop, the stale state is discarded and polling restarts, so inited stays false
        // until the next response.
        JcConnectionHelper.OnDisconnect.AddListener((_) =>
        {
            Shutdown();
            StartCoroutine(UpdateState());
        });
    }

    private void Shutdown()
    {
        tournament = null;
        user = null;
        rewards = null;
        currentLeagueIndex = -1;
        inited = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        if (featureEnabled)
        {
            StartCoroutine(UpdateState());
        }
    }

    public static bool featureEnabled
    {
        get { return true; }
    }

    /// <summary>
    /// Each wait polls once per frame until its precondition holds.
    /// </summary>
    IEnumerator UpdateState()
    {
        while (SingletonMonoBehaviour<GroupTournament>.instance == null) yield return null;
        while (!JcConnectionHelper.IsConnected()) yield return null;
        while (string.IsNullOrEmpty(JcConnectionHelper.JcUUID)) yield return null;


        yield return SingletonMonoBehaviour<GroupTournament>.instance.StateRequest(response =>
        {
            tournament = response.GroupTournamentCurrent;
            user = response.User;
            rewards = response.RewardList;

            // Leagues are filled only when both parts are present; inited is set in either case.
            if (user != null && tournament != null)
            {
                currentLeagueIndex = user.GroupNumber - 1;
                for (int i = 0; i < tournament.SettingsList.Count; i++) {
                    var conf = tournament.SettingsList[i];
                    var prize = tournament.WinnersPrizes.Find(x => x.GroupNumber == i + 1);
                    // A group without a winners entry gets an empty prize list.
                    var prizeByPlace = (prize == null ? null : prize.PrizeByPlace) ?? new List<GroupTournamentPrize>();
                    leagues[conf.GroupNumber - 1].Init(conf, prizeByPlace);
                }
                leagues[currentLeagueIndex].users = response.UserList;
            }

            inited = true;
        });
        SetupTimers();
    }

    [NonSerialized]
    public ProcessRaceResultResponse raceResult;
    [NonSerialized]
    public Action<ProcessRaceResultResponse> onRaceProcessed;

    public void ProcessRace(bool raceWon, bool playerJustBuyBooster = false)
    {
        raceProcessing = true;
        // Clearing the result makes currentPlace fall back to the user state and CanBuyVPBooster
        // return false until the response arrives.
        raceResult = null;

        SingletonMonoBehaviour<GroupTournament>.instance.SetupRace(
            raceWon, playerJustBuyBooster
        );
        StartCoroutine(_ProcessRace());
    }

    [NonSerialized]
    public bool raceProcessing;

    private IEnumerator _ProcessRace()
    {
        yield return SingletonMonoBehaviour<GroupTournament>.instance.ProcessRaceRequest(
            response =>
            {
                user = response.User;
                raceResult = response;
            }
        );

        // The first race can place the user into a league, so the full state is fetched again.
        if (current == null)
        {
            yield return UpdateState();
        }


        raceProcessing = false;
        // The callback fires once and is then dropped, so listeners must subscribe again for each
        // race.
        if (onRaceProcessed != null) onRaceProcessed.Invoke(raceResult);
        onRaceProcessed = null;
    }

    public bool CanBuyVPBooster()
    {
        if (raceResult == null || Application.internetReachability == NetworkReachability.NotReachable)
            return false;
        return true;
    }

    public bool CanEnterIntoNextLeague()
    {
        return next != null && VpToNextLeague() <= 0;
    }

    public void CheckAndAskUserAboutNextLeague(Action onComplete = null)
    {
        if (CanEnterIntoNextLeague())
        {
            StartCoroutine(_AskUserAboutNextLeague(onComplete));
        }
        else
        {
            if (onComplete != null) onComplete.Invoke();
        }
    }

    /// <summary>
    /// Blocks until the confirm screen leaves the stack. The entry reward of the new league is paid
    /// only when the server made the move.
    /// </summary>
    private IEnumerator _AskUserAboutNextLeague(Action onComplete)
    {
        ConfirmMoveToNextLeagueScreen confirmPopup = ScreenController.instance.GetScreen<ConfirmMoveToNextLeagueScreen>(true);
        // Stays false if the screen closes without a confirmation.
        bool userWantToMove = false;
        // Subscribing before the push makes sure the answer is captured.
        confirmPopup.onConfirm += (confirm) =>
        {
            userWantToMove = confirm;
        };
        ScreenController.instance.PushScreen<ConfirmMoveToNextLeagueScreen>(true, true);
        while (ScreenController.instance.ScreenInStack<ConfirmMoveToNextLeagueScreen>())
        {
            yield return null;
        }

        if (userWantToMove)
        {
            bool moved = false;
            yield return SingletonMonoBehaviour<GroupTournament>.instance.MoveToNextGroupRequest(response =>
            {
                moved = response.MoveResult;
                if (response.MoveResult)
                {
                    user = response.User;
                    // The league index follows the group the server returned.
                    currentLeagueIndex = user.GroupNumber - 1;

                    current.users = response.UserList;
                }
            });

            if (moved && !current.rewardForEnter.IsEmpty())
            {
                current.rewardForEnter.Apply();
                ScreenController.instance.PushScreen<LeagueEntryRewardScreen>(true, true);
                while (ScreenController.instance.ScreenInStack<LeagueEntryRewardScreen>())
                {
                    yield return null;
                }
            }
        }

        if (onComplete != null) onComplete();
    }

    private void SetupTimers()
    {
        if (tournament == null) return;

        var now = UnbiasedTime.Instance.Now().ToUniversalTime();
        var start = DateTimeExtensions.FromUnixTimeStampMilliseconds(tournament.StartDate);
        var end = DateTimeExtensions.FromUnixTimeStampMilliseconds(tournament.EndDate);
        // Example: CurrentDay 2 means the day ends at start plus 3 days, so 2.5 days after start
        // the timer gets 43200 s. nextChamp turns negative once the tournament has begun.
        int day = (int) start.AddDays(tournament.CurrentDay + 1).Subtract(now).TotalSeconds;
        int champ = (int)end.Subtract(now).TotalSeconds;
        int nextChamp = (int)start.Subtract(now).TotalSeconds;
        dayTimer.Init(day);
        champTimer.Init(champ);
        nextChampTimer.Init(nextChamp);
    }

    public GroupTournamentUserReward GetFirstUntakenReward()
    {
        if (rewards == null) return null;
        // A missing list is treated as empty, so every reward counts as untaken.
        var completedTournaments = Settings.Instance.profile.ProgressEvents.ChampResult.TakeRewardsFromTournaments ?? new List<string>();
        return rewards.Find(x => !completedTournaments.Contains(x.GroupTournamentId));
    }

    public void TakeReward(GroupTournamentUserReward reward)
    {
        if (Settings.Instance.profile.ProgressEvents.ChampResult.TakeRewardsFromTournaments == null)
        {
            Settings.Instance.profile.ProgressEvents.ChampResult.TakeRewardsFromTournaments = new List<string>();
        }
        // Only the premium part of the prize is credited here. Recording the ID makes
        // GetFirstUntakenReward skip this tournament afterwards.
        new Money(0, reward.Prize.PremiumMoney).AddIt();
        Settings.Instance.profile.ProgressEvents.ChampResult.TakeRewardsFromTournaments.Add(reward.GroupTournamentId);
        Settings.Instance.SaveProfile();
        Championship.CollectPrize();
    }
}

[Serializable]
public class League
{
    private GroupTournamentGroupsSettings cfg;

    public string name;
    public string accusative;
    
    [NonSerialized]
    public GroupTournamentUserList users;
    [NonSerialized]
    public List<GroupTournamentPrize> winnerPrizes;

    public int requireVPToEnter
    {
        get
        {
            return cfg.BottomBoundary;
        }
    }

    public LeaguePrize rewardForEnter
    {
        get
        {
            // Builds a new wrapper on each read.
            return new LeaguePrize(cfg.EnterPrize);
        }
    }

    public void Init(GroupTournamentGroupsSettings cfg, List<GroupTournamentPrize> p)
    {
        this.cfg = cfg;
        this.winnerPrizes = p;
    }

    public string CongratString()
    {
        return String.Format("Поздравляем! Вы перешли в {0}!", accusative);
    }

    public string TransitionString()
    {
        // Example: 100 required and 60 current VP give 40 remaining; zero or less says the move is
        // open.
        int vpToNext = requireVPToEnter - LeaguesManager.instance.currentVp;
        if (vpToNext <= 0)
            return String.Format("Вы можете перейти в {0}!", accusative);

        return String.Format("До перехода в {0} осталось {1}", accusative, vpToNext);
    }
}
