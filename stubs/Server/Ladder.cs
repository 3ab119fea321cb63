// Stand-in for the game's online ladder server (OnlineLadderService): the players who raced, ranked by the opponents
// they beat; each one's last race is the one others race against; three attempts a day (more bought) and a daily
// reward by rank; race contexts are signed by being handed out here, so each names the player it was made for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using com.cyrevex.dragracing.protocol.ladder;
using Thrift.Protocol;
using Thrift.Transport;

namespace GameServers;

public static class Ladder
{
    class Racer
    {
        public string Uuid;
        public RaceDetails Race;
        public int Attempts, Purchases, Lost, Total, LastSuccessRank;
        public long Day;
        public CollectedDailyReward Collected;
    }

    const int AttemptsADay = 3, OpponentsInRace = 3, LastReward = 5;
    static readonly int[] RewardRanks = { 1, 3, 10 }, Rewards = { 100, 50, 20 };

    static readonly Dictionary<string, Racer> racers = new Dictionary<string, Racer>();
    static readonly List<Racer> ranking = new List<Racer>();
    static readonly Dictionary<string, Racer> contexts = new Dictionary<string, Racer>();

    public static readonly Service Service = new Service("ladder", t => new TCompactProtocol(t))
        .On((OnlineLadderService.racePrepare_args a) =>
        {
            var racer = Of(a.Request.PlayerId.Uuid);
            return new OnlineLadderService.racePrepare_result { Success = new RacePrepareResponse { Player = Player(racer), RaceContextSigned = Context(racer) } };
        })
        .On((OnlineLadderService.purchaseAttempts_args a) =>
        {
            var racer = Of(a.Request.PlayerId.Uuid);
            racer.Attempts += a.Request.Attempts;
            racer.Purchases++;
            return new OnlineLadderService.purchaseAttempts_result { Success = new PurchaseAttemptsResponse { Player = Player(racer) } };
        })
        .On((OnlineLadderService.raceStart_args a) =>
        {
            var racer = Signed(a.Request.RaceContextSigned);
            if (!a.Request.Replay) racer.Attempts--;
            return new OnlineLadderService.raceStart_result { Success = new RaceStartResponse { RaceContextSigned = a.Request.RaceContextSigned } };
        })
        .On((OnlineLadderService.raceEnd_args a) => new OnlineLadderService.raceEnd_result { Success = End(a.Request) });

    // A racer as of today: a new day gives the attempts back and collects yesterday's reward for the rank held.
    static Racer Of(string uuid)
    {
        if (!racers.TryGetValue(uuid, out var racer)) racers[uuid] = racer = new Racer { Uuid = uuid };
        long today = Server.JavaTime(DateTime.UtcNow.Date);
        if (racer.Day != today)
        {
            if (racer.Day != 0 && Rank(racer) > 0) racer.Collected = new CollectedDailyReward { Time = today, Reward = Reward(Rank(racer)), Rank = Rank(racer) };
            racer.Day = today;
            racer.Attempts = AttemptsADay;
            racer.Purchases = 0;
        }
        return racer;
    }

    static Racer Signed(RaceContextSigned context) => Of(contexts[Convert.ToBase64String(context.RaceContext)].Uuid);

    // Ranks start at 1; 0 is a player who has not raced.
    static int Rank(Racer racer) => ranking.IndexOf(racer) + 1;

    static int Reward(int rank)
    {
        int tier = Array.FindIndex(RewardRanks, r => rank <= r);
        return rank == 0 ? 0 : tier < 0 ? LastReward : Rewards[tier];
    }

    // The next better rank that pays more, 0 at the top.
    static int NextRewardRank(int rank) => RewardRanks.Where(r => rank == 0 || r < rank).DefaultIfEmpty(0).Max();

    static Player Player(Racer racer)
    {
        int rank = Rank(racer), next = NextRewardRank(rank);
        return new Player
        {
            Rank = rank, RankLastSuccessfulGame = racer.LastSuccessRank, AttemptsLeftThisDay = racer.Attempts, AttemptsPurchasesThisDay = racer.Purchases,
            TimeDayStarted = racer.Day, DailyReward = Reward(rank), NextReward = Reward(next), NextRewardRank = next,
            RacesLostSinceLastSuccessfulGame = racer.Lost, RacesTotalSinceLastSuccessfulGame = racer.Total, CollectedDailyReward = racer.Collected,
            Cheater = Competitions.Cheaters.Contains(racer.Uuid),
        };
    }

    // The opponents are the racers ranked just above the player (the last ones for a player not ranked yet).
    static RaceContextSigned Context(Racer racer)
    {
        int end = Rank(racer) > 0 ? Rank(racer) - 1 : ranking.Count, start = Math.Max(0, end - OpponentsInRace);
        var opponents = ranking.GetRange(start, end - start).Select(o => new Opponent
        {
            Id = Encoding.UTF8.GetBytes(o.Uuid), Rank = Rank(o), RaceDetails = o.Race, DailyReward = Reward(Rank(o)),
            NextReward = Reward(NextRewardRank(Rank(o))), NextRewardRank = NextRewardRank(Rank(o)),
        }).ToList();
        var context = TMemoryBuffer.SerializeCompact(new RaceContext { Time = Server.JavaNow, Opponents = opponents });
        contexts[Convert.ToBase64String(context)] = racer;
        return new RaceContextSigned { RaceContext = context };
    }

    // Beating a better-ranked opponent takes that opponent's rank; a first race ranks the player last.
    static RaceEndResponse End(RaceEndRequest request)
    {
        var racer = Signed(request.RaceContextSigned);
        racer.Race = request.RaceDetails;
        racer.Total++;
        Racer beaten = null;
        if (request.DefeatedOpponentId != null) racers.TryGetValue(Encoding.UTF8.GetString(request.DefeatedOpponentId), out beaten);
        if (beaten != null && (Rank(racer) == 0 || Rank(beaten) < Rank(racer)))
        {
            ranking.Remove(racer);
            ranking.Insert(ranking.IndexOf(beaten), racer);
            racer.LastSuccessRank = Rank(racer);
            racer.Lost = racer.Total = 0;
        }
        else
        {
            if (beaten == null) racer.Lost++;
            if (Rank(racer) == 0) ranking.Add(racer);
        }
        return new RaceEndResponse { Player = Player(racer), RaceContextSigned = Context(racer) };
    }
}
