// Stand-in for the game's championship and group tournament servers (ChampionshipService, GroupTournamentService):
// weekly stages of seven days, the points each race sent, leaderboards ranked by those points, leagues a player moves
// up through, lottery chances from the races run, tickets that come back with time, device codes activated once.
// The championship service also confirms emails and restores passwords for the login server's accounts, and hands
// each player the resources the operator (Operator.cs) granted, once.
using System;
using System.Collections.Generic;
using System.Linq;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.common;
using Thrift.Protocol;
using GT = com.cyrevex.dragracing.protocol.grouptournament;

namespace GameServers;

public static class Competitions
{
    // A player's part in one week's stage.
    class Entry
    {
        public string Uuid, Name;
        public int Points, Races, LastPoints, CarClass, CarRank, Group = Groups;
        public List<int> Boosters = new List<int>();
        public List<Entry> Stage;
    }

    static readonly Dictionary<int, List<Entry>> championships = new Dictionary<int, List<Entry>>(), tournaments = new Dictionary<int, List<Entry>>();
    static readonly Dictionary<string, Entry> races = new Dictionary<string, Entry>();
    static readonly Dictionary<string, int> groups = new Dictionary<string, int>();
    static readonly Dictionary<string, (int count, DateTime next)> tickets = new Dictionary<string, (int, DateTime)>();
    static readonly Dictionary<string, string> deviceCodes = new Dictionary<string, string>();
    static readonly HashSet<string> bonusesPaid = new HashSet<string>();
    static readonly Dictionary<string, AddResourceToPlayerCheckResponse> grants = new Dictionary<string, AddResourceToPlayerCheckResponse>();
    public static readonly HashSet<string> Cheaters = new HashSet<string>();

    // Bonuses in percent of a race's points; the lottery's prize; tickets; leagues (group 1 is the top one).
    const int CarClassBonus = 20, RaceCarBonus = 10, BoosterBonus = 50, LotteryCash = 1000, MaxTickets = 5, Groups = 3;
    static readonly TimeSpan TicketEvery = TimeSpan.FromHours(1);
    static readonly int[] GroupBoundaries = { 1000, 500, 0 };

    static readonly List<ChampionshipPrize> Prizes = new List<ChampionshipPrize>
    {
        new ChampionshipPrize { Rank = 1, RankInPercent = 1, Cash = 50000, IronCrates = 3, NextChampionshipScoreBoostInPercent = 10 },
        new ChampionshipPrize { Rank = 2, RankInPercent = 1, Cash = 30000, IronCrates = 2, NextChampionshipScoreBoostInPercent = 5 },
        new ChampionshipPrize { Rank = 3, RankInPercent = 1, Cash = 20000, IronCrates = 1, NextChampionshipScoreBoostInPercent = 5 },
        new ChampionshipPrize { RankInPercent = 10, Cash = 10000 },
        new ChampionshipPrize { RankInPercent = 50, Cash = 5000 },
    };

    public static readonly Service Championship = new Service("championship", t => new TCompactProtocol(t))
        .On((ChampionshipService.status_args a) => new ChampionshipService.status_result { Success = Status(a.Request.PlayerId) })
        .On((ChampionshipService.race_args a) => new ChampionshipService.race_result { Success = Race(a.Request) })
        .On((ChampionshipService.bonus_args a) => new ChampionshipService.bonus_result { Success = Bonus(a.Request) })
        .On((ChampionshipService.bigPrize_args a) => new ChampionshipService.bigPrize_result { Success = new BigPrizeStatusResponse() })
        .On((ChampionshipService.activateDeviceCode_args a) => new ChampionshipService.activateDeviceCode_result { Success = new DeviceCodeActivationResponse { Result = Activate(a.Request.Code, a.Request.UserId) } })
        .On((ChampionshipService.lottery_args a) => new ChampionshipService.lottery_result { Success = Lottery(Of(Stage(championships, Week.Now), a.Request.PlayerId)) })
        .On((ChampionshipService.checkExtraBonus_args a) => new ChampionshipService.checkExtraBonus_result { Success = new GetExtraBonusOnStartResponse { BonusList = ExtraBonuses(a.Request.PlayerId.Uuid) } })
        .On((ChampionshipService.startNewStage_args a) =>
        {
            bool current = WeekOf(a.Request.ChampionshipId) == Week.Now;
            if (current) Of(Stage(championships, Week.Now), a.Request.PlayerId);
            return new ChampionshipService.startNewStage_result { Success = new ChampionshipStartNewStageResponse { Success = current } };
        })
        .On((ChampionshipService.leaderboard_args a) => new ChampionshipService.leaderboard_result
        {
            Success = new ChampionshipLeaderboardResponse
            {
                PlayerInfoList = Ranked(Stage(championships, WeekOf(a.Request.ChampionshipId)).Where(e => e.Points > 0)).Skip(a.Request.Offset).Take(a.Request.Count).Select((e, i) => Row(e, a.Request.Offset + i)).ToList()
            }
        })
        .On((ChampionshipService.leaderboardPlayer_args a) => new ChampionshipService.leaderboardPlayer_result
        {
            Success = new ChampionshipLeaderboardGetPlayerResponse { PlayerInfo = Row(Of(Stage(championships, WeekOf(a.Request.ChampionshipId)), a.Request.PlayerId)) }
        })
        .On((ChampionshipService.passwordRestore_args a) => new ChampionshipService.passwordRestore_result
        {
            Success = new PasswordRestoreResponse { Result = Accounts.Exists(a.Request.Email) ? PasswordRestoreResult.SUCCESS : PasswordRestoreResult.USER_IS_NOT_EXISTS }
        })
        .On((ChampionshipService.sendLoginToConfirm_args a) => new ChampionshipService.sendLoginToConfirm_result
        {
            Success = new SendLoginToConfirmResponse { Result = Accounts.Confirm(a.Request.TempLogin, a.Request.Login, a.Request.LoginPassHash, a.Request.UserName) }
        })
        .On((ChampionshipService.championshipTicketsStatus_args a) => new ChampionshipService.championshipTicketsStatus_result
        {
            Success = new ChampionshipTicketsStatusResponse { RequestResult = true, TicketsCount = Tickets(a.Request.PlayerId.Uuid, 0), NextTicketTTL = NextTicket(a.Request.PlayerId.Uuid) }
        })
        .On((ChampionshipService.enterChampionship_args a) => new ChampionshipService.enterChampionship_result
        {
            Success = new EnterChampionshipResponse
            {
                RequestResult = Tickets(a.Request.PlayerId.Uuid, 0) > 0, TicketsCount = Tickets(a.Request.PlayerId.Uuid, -1), NextTicketTTL = NextTicket(a.Request.PlayerId.Uuid)
            }
        })
        .On((ChampionshipService.addTicketsToPlayer_args a) => new ChampionshipService.addTicketsToPlayer_result
        {
            Success = new AddTicketsToPlayerResponse { RequestResult = a.Request.TicketsToAdd > 0 && Tickets(a.Request.PlayerId.Uuid, a.Request.TicketsToAdd) > 0 }
        })
        .On((ChampionshipService.addResourceToPlayerCheck_args a) => new ChampionshipService.addResourceToPlayerCheck_result
        {
            Success = grants.TryGetValue(a.Request.PlayerId.Uuid, out var granted) && grants.Remove(a.Request.PlayerId.Uuid) ? granted : new AddResourceToPlayerCheckResponse { ContainsResource = false }
        })
        .On((ChampionshipService.cheaterAlert_args a) => new ChampionshipService.cheaterAlert_result { Success = Flag(a.Request.PlayerId.Uuid) })
        .On((ChampionshipService.sendBalanceInfo_args a) => new ChampionshipService.sendBalanceInfo_result { Success = new BalanceInfoResponse() });

    public static readonly Service GroupTournament = new Service("grouptournament", t => new TCompactProtocol(t))
        .On((GT.GroupTournamentService.getState_args a) => new GT.GroupTournamentService.getState_result
        {
            Success = new GT.GetStateResponse
            {
                GroupTournamentCurrent = Tournament(), User = User(Of(Stage(tournaments, Week.Now), a.Request.PlayerId)), UserList = new GT.GroupTournamentUserList(),
                RewardList = Rewards(a.Request.PlayerId)
            }
        })
        .On((GT.GroupTournamentService.leaderboardPlayer_args a) => new GT.GroupTournamentService.leaderboardPlayer_result
        {
            Success = new GT.GroupTournamentLeaderboardGetPlayerResponse { PlayerInfo = LeagueRow(Of(Stage(tournaments, WeekOf(a.Request.GroupTournamentId)), a.Request.PlayerId)) }
        })
        .On((GT.GroupTournamentService.leaderboard_args a) => new GT.GroupTournamentService.leaderboard_result
        {
            Success = new GT.GroupTournamentLeaderboardResponse
            {
                PlayerInfoList = League(Of(Stage(tournaments, WeekOf(a.Request.GroupTournamentId)), a.Request.PlayerId)).Where(e => e.Points > 0).Skip(a.Request.Offset).Take(a.Request.Count).Select(LeagueRow).ToList()
            }
        })
        .On((GT.GroupTournamentService.lottery_args a) => new GT.GroupTournamentService.lottery_result
        {
            Success = LeagueLottery(Of(Stage(tournaments, WeekOf(a.Request.GroupTournamentId)), a.Request.PlayerId))
        })
        .On((GT.GroupTournamentService.startNewStage_args a) =>
        {
            Of(Stage(tournaments, WeekOf(a.Request.GroupTournamentId)), a.Request.PlayerId);
            return new GT.GroupTournamentService.startNewStage_result { Success = new GT.GroupTournamentStartNewStageResponse() };
        })
        .On((GT.GroupTournamentService.moveToNextGroup_args a) => new GT.GroupTournamentService.moveToNextGroup_result { Success = MoveUp(Of(Stage(tournaments, Week.Now), a.Request.PlayerId)) })
        .On((GT.GroupTournamentService.processRaceResult_args a) => new GT.GroupTournamentService.processRaceResult_result { Success = TournamentRace(a.Request) });

    static List<Entry> Stage(Dictionary<int, List<Entry>> weeks, int week)
    {
        if (!weeks.TryGetValue(week, out var stage)) weeks[week] = stage = new List<Entry>();
        return stage;
    }

    // A player's entry in a stage, made when first asked for, in the player's league.
    static Entry Of(List<Entry> stage, PlayerId player)
    {
        var entry = stage.Find(e => e.Uuid == player.Uuid);
        if (entry == null)
        {
            stage.Add(entry = new Entry { Uuid = player.Uuid, Name = player.Name, Stage = stage });
            if (groups.TryGetValue(player.Uuid, out var group)) entry.Group = group;
        }
        return entry;
    }

    static List<Entry> Ranked(IEnumerable<Entry> entries) => entries.OrderByDescending(e => e.Points).ToList();
    static int Participants(List<Entry> stage) => stage.Count(e => e.Points > 0);

    // Championship ranks start at 1; 0 is a player without points.
    static int Rank(Entry entry) => entry == null || entry.Points == 0 ? 0 : Ranked(entry.Stage).IndexOf(entry) + 1;

    static byte[] Id(int week) => BitConverter.GetBytes(week);
    static int WeekOf(byte[] id) => BitConverter.ToInt32(id, 0);
    static int WeekOf(string tournamentId) => int.Parse(tournamentId.Substring("gt-".Length));
    // Each day's class and bonus car (the game's rules screen shows and offers the first): the shipped catalogue's
    // classes (InfoCarData.xml), a car of each.
    static readonly string[] DayCars = { "street_sedan", "muscle_gt", "track_proto" };
    static CarClass DayClass(int day) => (CarClass)(day % DayCars.Length + 1);
    static List<string> BonusCars(int day) => new List<string> { DayCars[day % DayCars.Length] };
    static int SecondsTo(DateTime utc) => (int)(utc - DateTime.UtcNow).TotalSeconds;

    // A win earns the opponent car's rating, raised by the bonuses (in percent) that apply.
    static int Points(bool win, int rating, int percent) => win ? Math.Max(rating, 1) * (100 + percent) / 100 : 0;

    static void Record(Entry entry, int points, int basePoints, int carClass, int carRank, List<int> boosters)
    {
        entry.Points += points;
        entry.LastPoints = basePoints;
        entry.Races++;
        entry.CarClass = carClass;
        entry.CarRank = carRank;
        entry.Boosters = boosters ?? new List<int>();
    }

    static ChampionshipStatusResponse Status(PlayerId player)
    {
        int week = Week.Now, day = Week.Day;
        var stage = Stage(championships, week);
        var entry = stage.Find(e => e.Uuid == player.Uuid);
        int rank = Rank(entry);
        return new ChampionshipStatusResponse
        {
            Status = new ChampionshipStatus
            {
                Id = Id(week), LastChampionshipId = Id(week - 1), Day = day,
                Days = Enumerable.Range(0, 7).Select(d => new ChampionshipDay { BonusCars = BonusCars(d), BonusCarClass = DayClass(d) }).ToList(),
                Prizes = Prizes, Rank = rank, Score = entry?.Points ?? 0, Participants = Participants(stage),
                DayEndsInSeconds = SecondsTo(Week.Start(week).AddDays(day + 1)), ChampionshipEndsInSeconds = SecondsTo(Week.Start(week + 1)), StartsInSeconds = 0,
                VpToNextPosition = rank > 1 ? Ranked(stage)[rank - 2].Points - entry.Points : 0,
            },
            LastResult = Result(week - 1, player.Uuid), LastLastResult = Result(week - 2, player.Uuid), CurrentServerTime = Server.JavaNow,
        };
    }

    // A player's place in a past championship and the prize it won, by rank or by percent of the players.
    static ChampionshipResult Result(int week, string uuid)
    {
        var stage = Stage(championships, week);
        int rank = Rank(stage.Find(e => e.Uuid == uuid));
        if (rank == 0) return null;
        int percent = (int)Math.Ceiling(100.0 * rank / Participants(stage));
        return new ChampionshipResult
        {
            Id = Id(week), StartDate = Server.JavaTime(Week.Start(week)), EndDate = Server.JavaTime(Week.Start(week + 1)),
            Prize = Prizes.Find(p => p.Rank == rank) ?? Prizes.Find(p => p.Rank == 0 && percent <= p.RankInPercent),
        };
    }

    static ChampionshipRaceResponse Race(ChampionshipRaceRequest r)
    {
        var entry = Of(Stage(championships, Week.Now), r.PlayerId);
        int before = Rank(entry);
        int previous = Result(Week.Now - 1, entry.Uuid)?.Prize?.NextChampionshipScoreBoostInPercent ?? 0;
        int carClass = r.CarClass.ToString() == DayClass(Week.Day).ToString() ? CarClassBonus : 0, raceCar = r.RaceCar ? RaceCarBonus : 0, booster = r.PurchasedBooster ? BoosterBonus : 0;
        int basePoints = Points(r.IsRaceWin, r.OpponentCarRating, 0), points = Points(r.IsRaceWin, r.OpponentCarRating, previous + carClass + raceCar + booster);
        Record(entry, points, basePoints, (int)r.CarClass, r.CarRank, r.Boosters?.Select(b => (int)b).ToList());
        races[r.RequestId] = entry;
        int rank = Rank(entry);
        return new ChampionshipRaceResponse
        {
            Rank = rank, RankEarned = before == 0 ? 0 : rank - before, Participants = Participants(entry.Stage), ScoreTotal = entry.Points,
            ScoreEearnedWithoutBonus = basePoints, ScoreEearnedWithBonus = points, BonusPreviousChampionshipInPercent = previous, BonusCarClassInPercent = carClass,
            BonusCarInPercent = 0, BonusRaceCarInPercent = raceCar, BonusPurchasedBoosterInPercent = booster,
        };
    }

    // A points booster bought after a race adds its bonus to that race's points, once.
    static ChampionshipBonusResponse Bonus(ChampionshipBonusRequest r)
    {
        bool booster = false;
        if (r.Boosters != null && r.Boosters.Contains(BoosterType.VPBooster) && races.TryGetValue(r.RequestId, out var raced))
        {
            raced.Points += raced.LastPoints * BoosterBonus / 100;
            races.Remove(r.RequestId);
            booster = true;
        }
        var entry = Of(Stage(championships, Week.Now), r.PlayerId);
        return new ChampionshipBonusResponse
        {
            Rank = Rank(entry), Participants = Participants(entry.Stage), ScoreTotal = entry.Points, BonusPurchasedBoosterInPercent = booster ? BoosterBonus : 0
        };
    }

    // The last championship's cash prize is paid once, at the next start.
    static List<ExtraBonus> ExtraBonuses(string uuid)
    {
        var last = Result(Week.Now - 1, uuid);
        var bonuses = new List<ExtraBonus>();
        if (last?.Prize != null && bonusesPaid.Add(uuid + " " + (Week.Now - 1))) bonuses.Add(new ExtraBonus { Cash = last.Prize.Cash, Gold = 0 });
        return bonuses;
    }

    // What the operator grants a player waits for the player's next check: money (SOFT), gold (HARD), a car or the
    // story level the career is set to.
    public static void Grant(string uuid, ResourceType? resource, int count, string car, string comment, CareerStatus career = CareerStatus.NONE)
    {
        if (!grants.TryGetValue(uuid, out var granted))
            grants[uuid] = granted = new AddResourceToPlayerCheckResponse
            {
                ContainsResource = true, ResourceList = new List<AddingResource>(), CarList = new List<string>(), CareerStatus = CareerStatus.NONE
            };
        if (resource != null) granted.ResourceList.Add(new AddingResource { ResourceType = resource.Value, Count = count, Comment = comment });
        if (car != null) granted.CarList.Add(car);
        if (career != CareerStatus.NONE) granted.CareerStatus = career;
    }

    static DeviceCodeActivationResult Activate(string code, string user)
    {
        if (string.IsNullOrEmpty(code) || !code.All(char.IsDigit)) return DeviceCodeActivationResult.CODE_NOT_EXIST;
        if (deviceCodes.ContainsKey(code)) return DeviceCodeActivationResult.CODE_ALLREADY_ACTIVATE;
        deviceCodes[code] = user;
        return DeviceCodeActivationResult.SUCCESS;
    }

    // A player's tickets after adding some (spending one adds -1, refused without a ticket): one comes back each
    // TicketEvery up to MaxTickets; bought ones may go past it.
    static int Tickets(string uuid, int add)
    {
        var now = DateTime.UtcNow;
        if (!tickets.TryGetValue(uuid, out var t)) t = (MaxTickets, now);
        while (t.count < MaxTickets && t.next <= now) t = (t.count + 1, t.next + TicketEvery);
        if (t.count >= MaxTickets) t.next = now + TicketEvery;
        if (t.count + add >= 0) t.count += add;
        tickets[uuid] = t;
        return t.count;
    }

    static long NextTicket(string uuid) => (long)(tickets[uuid].next - DateTime.UtcNow).TotalMilliseconds;

    static CheaterAlertResponse Flag(string uuid)
    {
        Cheaters.Add(uuid);
        return new CheaterAlertResponse();
    }

    // The chance to win a stage's lottery is the player's share of all the races run in it.
    static double Chance(Entry entry) => entry.Races == 0 ? 0 : (double)entry.Races / entry.Stage.Sum(e => e.Races);

    static LotteryResponse Lottery(Entry e) => new LotteryResponse
    {
        Rank = Rank(e), RaceCount = e.Races, RaceTotalCount = e.Stage.Sum(x => x.Races), WinChance = Chance(e), RealCash = LotteryCash
    };

    static ChampionshipLeaderboardPlayerInfo Row(Entry e) => Row(e, Rank(e) - 1);

    static ChampionshipLeaderboardPlayerInfo Row(Entry e, int index) => new ChampionshipLeaderboardPlayerInfo
    {
        Rank = index + 1, NickName = e.Name, VictoryPoints = e.Points, CarClass = (ChampionshipCarClass)e.CarClass, CarRank = e.CarRank, Boosters = e.Boosters.Select(b => (BoosterType)b).ToList()
    };

    // The group tournament: the week's stage, where each player races in a league (group) and has a place in it
    // counted from 0.
    static GT.GroupTournamentCurrent Tournament()
    {
        int week = Week.Now;
        return new GT.GroupTournamentCurrent
        {
            Id = "gt-" + week, CurrentDay = Week.Day, StartDate = Server.JavaTime(Week.Start(week)), EndDate = Server.JavaTime(Week.Start(week + 1)),
            Days = Enumerable.Range(0, 7).Select(d => new GT.GroupTournamentDay { BonusCars = BonusCars(d), BonusCarClass = DayClass(d).ToString() }).ToList(),
            SettingsList = Enumerable.Range(1, Groups).Select(g => new GT.GroupTournamentGroupsSettings
            {
                GroupNumber = g, BottomBoundary = GroupBoundaries[g - 1], EnterPrize = new GT.GroupTournamentPrize { PremiumMoney = 25 * (Groups - g) }
            }).ToList(),
            WinnersPrizes = Enumerable.Range(1, Groups).Select(g => new GT.GroupTournamentWinnersPrize
            {
                GroupNumber = g, PrizeByPlace = Enumerable.Range(0, 3).Select(place => new GT.GroupTournamentPrize { PremiumMoney = (3 - place) * 50 * (Groups + 1 - g) }).ToList()
            }).ToList(),
            Avaliable = true, AllowedPlayersOnly = false, PlayerIdAllowed = true, GamekitOnly = false, PlayerPlatformAllowed = true,
        };
    }

    static List<Entry> League(Entry entry) => Ranked(entry.Stage.Where(e => e.Group == entry.Group));
    static int Place(Entry entry) => League(entry).IndexOf(entry);

    static GT.GroupTournamentUser User(Entry entry) => new GT.GroupTournamentUser { GroupNumber = entry.Group, VictoryPoints = entry.Points, CurrentPlace = Place(entry) };

    static GT.GroupTournamentLeaderboardPlayerInfo LeagueRow(Entry e) => new GT.GroupTournamentLeaderboardPlayerInfo
    {
        Rank = Place(e), NickName = e.Name, VictoryPoints = e.Points, CarClass = (GT.GroupTournamentCarClass)e.CarClass, CarRank = e.CarRank,
        Boosters = e.Boosters.Select(b => (GT.BoosterType)b).ToList()
    };

    static GT.GroupTournamentLotteryResponse LeagueLottery(Entry e) => new GT.GroupTournamentLotteryResponse
    {
        Rank = Place(e), RaceCount = e.Races, RaceTotalCount = e.Stage.Sum(x => x.Races), WinChance = Chance(e), RealCash = LotteryCash
    };

    // The first three places of each league last week win that league's prizes.
    static List<GT.GroupTournamentUserReward> Rewards(PlayerId player)
    {
        int week = Week.Now - 1;
        var entry = Stage(tournaments, week).Find(e => e.Uuid == player.Uuid);
        int place = entry == null || entry.Points == 0 ? -1 : Place(entry);
        var rewards = new List<GT.GroupTournamentUserReward>();
        if (place >= 0 && place < 3)
            rewards.Add(new GT.GroupTournamentUserReward { GroupTournamentId = "gt-" + week, Prize = Tournament().WinnersPrizes[entry.Group - 1].PrizeByPlace[place] });
        return rewards;
    }

    static bool CanMoveUp(Entry e) => e.Group > 1 && e.Points >= GroupBoundaries[e.Group - 2];

    static GT.MoveToNextGroupResponse MoveUp(Entry entry)
    {
        bool move = CanMoveUp(entry);
        if (move) groups[entry.Uuid] = --entry.Group;
        return new GT.MoveToNextGroupResponse { MoveResult = move, User = User(entry), UserList = new GT.GroupTournamentUserList() };
    }

    // A race's points; a points booster bought after the race (IsBoosterPurchaseRequest) adds its bonus to that race.
    static GT.ProcessRaceResultResponse TournamentRace(GT.ProcessRaceResultRequest r)
    {
        var entry = Of(Stage(tournaments, WeekOf(r.GroupTournamentId)), r.PlayerId);
        int carClass = r.CarClass.ToString() == DayClass(r.GroupTournamentDay).ToString() ? CarClassBonus : 0, raceCar = r.RaceCar ? RaceCarBonus : 0, booster = r.PurchasedBooster ? BoosterBonus : 0;
        int basePoints = Points(r.IsRaceWin, r.OpponentCarRating, 0), points = Points(r.IsRaceWin, r.OpponentCarRating, carClass + raceCar + booster);
        if (r.IsBoosterPurchaseRequest)
        {
            basePoints = 0;
            points = entry.LastPoints * BoosterBonus / 100;
            entry.Points += points;
        }
        else
            Record(entry, points, basePoints, (int)r.CarClass, r.CarRank, r.Boosters?.Select(b => (int)b).ToList());
        return new GT.ProcessRaceResultResponse
        {
            User = User(entry), UserList = new GT.GroupTournamentUserList(), ScoreEearnedWithoutBonus = basePoints, ScoreEearnedWithBonus = points,
            BonusCarClassInPercent = carClass, BonusCarInPercent = 0, BonusRaceCarInPercent = raceCar, BonusPurchasedBoosterInPercent = booster,
            BonusPreviousTournamentInPercent = 0, MoveAvailability = CanMoveUp(entry), GamekitBonusScore = 0,
        };
    }
}
