using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using com.cyrevex.dragracing.protocol.championship;
using com.cyrevex.dragracing.protocol.common;
using dependency;
using GT = com.cyrevex.dragracing.protocol.grouptournament;
using Jc = com.selsario.services;
using Ladder = com.cyrevex.dragracing.protocol.ladder;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Xunit;
using static TestGame;

// Online competitive jobs (jobs.md section E) through the game's own code, against loopback doubles of its
// servers: HTTP + compact Thrift (championship, group tournament, ladder) and the raw-TCP jackpot service.
public class OnlineTests
{
    // A double of one HTTP Thrift service on 127.0.0.1: each POST holds one compact call, answered by the
    // handler of that method name (args struct in, result struct out); GETs are answered from Files.
    sealed class HttpDouble : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        readonly Thread thread;
        readonly Dictionary<string, Func<TProtocol, TBase>> handlers = new Dictionary<string, Func<TProtocol, TBase>>();
        public readonly Dictionary<string, string> Files = new Dictionary<string, string>();
        public readonly List<string> Calls = new List<string>();
        public Exception Error;
        public string Url { get; }

        public HttpDouble()
        {
            Url = LoopbackUrl("/");
            listener.Prefixes.Add(Url);
            listener.Start();
            thread = new Thread(Serve) { IsBackground = true };
            thread.Start();
        }

        public HttpDouble On<TArgs>(string method, Func<TArgs, TBase> answer) where TArgs : TBase, new()
        {
            handlers[method] = p => { var a = new TArgs(); a.Read(p); p.ReadMessageEnd(); return answer(a); };
            return this;
        }

        public int Count(string method) { lock (Calls) return Calls.Count(c => c == method); }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); } catch (Exception) { return; }
                try
                {
                    var output = new MemoryStream();
                    if (ctx.Request.HttpMethod == "GET")
                    {
                        var body = Encoding.UTF8.GetBytes(Files[ctx.Request.Url.AbsolutePath]);
                        output.Write(body, 0, body.Length);
                    }
                    else
                    {
                        var input = new MemoryStream();
                        ctx.Request.InputStream.CopyTo(input);
                        input.Position = 0;
                        var iprot = new TCompactProtocol(new TStreamTransport(input, null));
                        var oprot = new TCompactProtocol(new TStreamTransport(null, output));
                        TMessage msg = iprot.ReadMessageBegin();
                        lock (Calls) Calls.Add(msg.Name);
                        if (handlers.TryGetValue(msg.Name, out var handler))
                        {
                            var result = handler(iprot);
                            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Reply, msg.SeqID));
                            result.Write(oprot);
                        }
                        else
                        {
                            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
                            new TApplicationException(TApplicationException.ExceptionType.UnknownMethod, msg.Name).Write(oprot);
                        }
                        oprot.WriteMessageEnd();
                        ctx.Response.ContentType = "application/x-thrift";
                    }
                    ctx.Response.ContentLength64 = output.Length;
                    output.Position = 0;
                    output.CopyTo(ctx.Response.OutputStream);
                }
                catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException) { }   // the client went
                catch (Exception e) { if (listener.IsListening) { Error = Error ?? e; Console.Error.WriteLine("double: " + e); } }
                try { ctx.Response.Close(); } catch (Exception) { }
            }
        }

        public void Dispose() { listener.Stop(); thread.Join(2000); }
    }

    static T Create<T>(Action<T> inspector) where T : MonoBehaviour
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var c = go.AddComponent<T>();
        inspector(c);
        go.SetActive(true);
        return c;
    }

    static long JavaTime(DateTime t) => (long)(t.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;

    static GT.GroupTournamentCurrent RunningTournament() => new GT.GroupTournamentCurrent
    {
        Id = "gt-1", CurrentDay = 1, Avaliable = true,
        StartDate = JavaTime(DateTime.UtcNow.AddHours(-20)), EndDate = JavaTime(DateTime.UtcNow.AddDays(5)),   // day 2 ends in 28 h
        Days = new List<GT.GroupTournamentDay>
        {
            new GT.GroupTournamentDay { BonusCars = new List<string>(), BonusCarClass = "Chapter1" },
            new GT.GroupTournamentDay { BonusCars = new List<string> { "street_sedan" }, BonusCarClass = "Chapter2" },
        },
        SettingsList = Enumerable.Range(1, 3).Select(g => new GT.GroupTournamentGroupsSettings
        {
            GroupNumber = g, BottomBoundary = 500 * (3 - g), EnterPrize = new GT.GroupTournamentPrize { PremiumMoney = g == 2 ? 25 : 0, IronCrates = g == 2 ? 1 : 0 }
        }).ToList(),
        WinnersPrizes = Enumerable.Range(1, 3).Select(g => new GT.GroupTournamentWinnersPrize { GroupNumber = g, PrizeByPlace = new List<GT.GroupTournamentPrize>() }).ToList(),
    };

    static T With<T>(T value, Action<T> change) { change?.Invoke(value); return value; }

    // The group tournament service: the player's state (league 3 of 3, 250 VP) and whatever a test adds.
    static HttpDouble TournamentServer(int vp = 250, List<GT.GroupTournamentUserReward> rewards = null, Action<GT.GroupTournamentCurrent> final = null) => new HttpDouble()
        .On<GT.GroupTournamentService.getState_args>("getState", a => new GT.GroupTournamentService.getState_result
        {
            Success = new GT.GetStateResponse
            {
                GroupTournamentCurrent = a.Request.PlayerId.Uuid == "uuid-7" ? With(RunningTournament(), final) : null,
                User = new GT.GroupTournamentUser { GroupNumber = 3, VictoryPoints = vp, CurrentPlace = 4 },
                UserList = new GT.GroupTournamentUserList(), RewardList = rewards,
            }
        });

    // The championship service, with nothing to grant and no big prize.
    static HttpDouble ChampionshipServer() => new HttpDouble()
        .On<ChampionshipService.bigPrize_args>("bigPrize", a => new ChampionshipService.bigPrize_result { Success = new BigPrizeStatusResponse() })
        .On<ChampionshipService.addResourceToPlayerCheck_args>("addResourceToPlayerCheck", a => new ChampionshipService.addResourceToPlayerCheck_result
        {
            Success = new AddResourceToPlayerCheckResponse { ContainsResource = false }
        })
        .On<ChampionshipService.status_args>("status", a => new ChampionshipService.status_result { Success = new ChampionshipStatusResponse() })
        .On<ChampionshipService.championshipTicketsStatus_args>("championshipTicketsStatus", a => new ChampionshipService.championshipTicketsStatus_result
        {
            Success = new ChampionshipTicketsStatusResponse { RequestResult = a.Request.PlayerId.Uuid == "uuid-7", TicketsCount = 4, NextTicketTTL = 60000 }
        });

    // The scene's online objects as the garage has them, pointed at the doubles: the group tournament
    // service and the leagues (3, top first), then the championship.
    static Championship OnlineWorld(HttpDouble gt, HttpDouble champ)
    {
        Create<GroupTournament>(g => g.productionAddr = gt.Url);
        Create<LeaguesManager>(l => l.leagues = new List<League> { new League { name = "Gold" }, new League { name = "Silver" }, new League { name = "Bronze" } });
        return Create<Championship>(c => c.productionAddr = champ.Url);
    }

    // Jobs 32, 33: with leagues on (the build's setting) the leagues manager loads the group tournament state
    // for the signed-in player (league, VP, day timers from the server's dates) and the championship asks
    // for the status, loads the prize-info XML it names, saves the season's rank thresholds to the profile and
    // asks for the player's tickets. The shipped rules screen then shows the days to come with their bonus cars;
    // a bonus car the player lacks is offered in the shop.
    [Fact]
    public void LeaguesAndChampionshipLoadTheirStateFromTheServers()
    {
        var settings = SignedIn();
        using (var gt = TournamentServer(final: t => t.Days.Add(new GT.GroupTournamentDay { BonusCars = new List<string> { "street_sedan" }, BonusCarClass = "Chapter1" })))
        using (var server = ChampionshipServer())
        {
            server.Files["/prizes.xml"] = "<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet><Table>" +
                "<Row><Cell><Data>URL1</Data></Cell><Cell><Data>http://127.0.0.1/p1.png</Data></Cell></Row>" +
                "<Row><Cell><Data>url2</Data></Cell><Cell><Data>http://127.0.0.1/p2.png</Data></Cell></Row>" +
                "<Row><Cell><Data>url3</Data></Cell><Cell><Data>http://127.0.0.1/p3.png</Data></Cell></Row></Table></Worksheet></Workbook>";
            var status = new ChampionshipStatus
            {
                Id = new byte[] { 7 }, Rank = 12, Participants = 200, Url = server.Url + "prizes.xml", ChampionshipEndsInSeconds = 86400,
                Prizes = new List<ChampionshipPrize> { new ChampionshipPrize { Rank = 1, RankInPercent = 1 }, new ChampionshipPrize { Rank = 2, RankInPercent = 10 } },
            };
            server.On<ChampionshipService.status_args>("status", a => new ChampionshipService.status_result
            {
                Success = new ChampionshipStatusResponse { Status = status, CurrentServerTime = 1700000000000L }
            });
            var champ = OnlineWorld(gt, server);
            var leagues = LeaguesManager.instance;

            Until(() => champ.TicketsCount == 4 && leagues.inited);
            Assert.Equal("Bronze", leagues.current.name);
            Assert.Equal("Silver", leagues.next.name);
            Assert.Equal(250, leagues.VpToNextLeague());
            Assert.True(champ.Connected);
            Assert.True(champ.Started);
            Assert.InRange(champ.DayEndsInSeconds, 28 * 3600 - 60, 28 * 3600);
            Assert.True(Championship.IsBonusCarToday("street_sedan"));
            Assert.Equal(12, champ.Status.Rank);
            Assert.Equal("http://127.0.0.1/p2.png", champ.Info.prizeUrl2);
            Assert.Equal(new[] { 1, 10 }, settings.profile.ProgressEvents.ChampResult.RankInPercentList);

            var controller = Controller();
            var rules = OnTv(() => controller.PushScreen<ChampionshipRulesScreen>());     // and on TV (job 66)
            var rule = TestGame.Get<List<ChampionshipRuleDay>>(rules, "ruleDaysList")[1].ruleList[1];          // the last day
            Assert.Equal("Street Sedan", TestGame.Get<List<UILabel>>(rule, "rowList")[0].text);
            Click(TestGame.Get<UIButton>(rule, "buyBtn"));
            Assert.True(controller.IsTop<ShopMenu>());
            Assert.Null(server.Error);
            Assert.Null(gt.Error);
        }
    }

    // ---------------------------------------------------------------- screens

    // The UI root's controller showing a base "Garage" screen (linked in the scene); the game's screens come from
    // their shipped prefabs.
    static ScreenController Controller()
    {
        var controller = TestGame.Ui("Garage");
        controller.PushScreen("Garage");
        return controller;
    }

    // ---------------------------------------------------------------- tickets, lottery (31, 35)

    // Job 35 (and 31's tickets): the lottery screen shows the league lottery the group tournament server
    // reports; buying the pack of ten tickets spends its premium price and sends addTicketsToPlayer(10), the
    // count going up at once. A ticket reply that fails sets the count to 0.
    [Fact]
    public void LotteryPackSpendsPremiumAndAddsTicketsOnTheServer()
    {
        var settings = SignedIn();
        var added = new List<int>();
        bool failTickets = false;
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            {
                gt.On<GT.GroupTournamentService.lottery_args>("lottery", a => new GT.GroupTournamentService.lottery_result
                {
                    Success = new GT.GroupTournamentLotteryResponse { Rank = 2, RaceCount = 5, RaceTotalCount = 100, WinChance = 0.05, RealCash = 1000 }
                });
                server.On<ChampionshipService.addTicketsToPlayer_args>("addTicketsToPlayer", a =>
                {
                    lock (added) added.Add(a.Request.TicketsToAdd);
                    return new ChampionshipService.addTicketsToPlayer_result { Success = new AddTicketsToPlayerResponse { RequestResult = !failTickets } };
                });
                Money.ResetBalance(0, 45, 0, 0);
                var champ = OnlineWorld(gt, server);
                var controller = Controller();
                Until(() => champ.TicketsCount == 4 && LeaguesManager.instance.inited);

                var screen = controller.PushScreen<GSLotteryInfoScreen>();
                Until(() => !TestGame.Get<GameObject>(screen, "loadingRoot").activeSelf);
                Assert.Equal("5.00%", TestGame.Get<UILabel>(screen, "chancePercentLabel").text);
                Assert.Equal("40", TestGame.Get<UILabel>(screen, "ticketPackPriceLabel").text);
                Assert.True(TestGame.Get<GameObject>(screen, "pretendRoot").activeSelf);         // place 2 in a league: a winner

                Click(TestGame.Get<UIButton>(screen, "ticketPackBuyButton"));
                Assert.Equal(5, settings.fund.premium, 3);
                Assert.Equal(14, champ.TicketsCount);
                Assert.False(screen.isCurrent);
                Until(() => { lock (added) return added.Count == 1; });
                Assert.Equal(10, added[0]);

                failTickets = true;
                controller.PushScreen<GSLotteryInfoScreen>();
                Click(TestGame.Get<UIButton>(screen, "ticket1BuyButton"));
                Assert.Equal(0, settings.fund.premium, 3);
                Until(() => champ.TicketsCount == 0);
                Assert.Equal(new[] { 10, 1 }, added);
                Assert.Null(server.Error);
            }
        }
    }

    // Job 31: an underground tournament needs a server ticket: with none, StartNewTournament starts nothing and
    // asks nothing of the servers; with one, the map's underground pin starts it: it spends the ticket
    // (enterChampionship, the server's count then kept), tells the group tournament a new stage began and opens the
    // tournament screen. The shipped tournament then plays through: its opponent is drawn for the starter car, its
    // race button opens the versus screen, a won round pays the round's money and prize card, whose boxes open once
    // shuffled, and the prize screen's button closes it.
    [Fact]
    public void UndergroundTournamentSpendsAServerTicketToStart()
    {
        var settings = SignedIn();
        settings.UpdateRating(settings.currentCar, Settings.TimeType.Basic, -1f, true, 0.02f);   // as the garage does
        Until(() => !settings.IsRatingUpdating);
        int tickets = 3;
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            server.On<ChampionshipService.championshipTicketsStatus_args>("championshipTicketsStatus", a => new ChampionshipService.championshipTicketsStatus_result
            {
                Success = new ChampionshipTicketsStatusResponse { RequestResult = true, TicketsCount = tickets, NextTicketTTL = 60000 }
            });
            server.On<ChampionshipService.enterChampionship_args>("enterChampionship", a => new ChampionshipService.enterChampionship_result
            {
                Success = new EnterChampionshipResponse { RequestResult = true, TicketsCount = --tickets, NextTicketTTL = 60000 }
            });
            gt.On<GT.GroupTournamentService.startNewStage_args>("startNewStage", a => new GT.GroupTournamentService.startNewStage_result
            {
                Success = new GT.GroupTournamentStartNewStageResponse()
            });
            var champ = OnlineWorld(gt, server);                            // no ticket until the server's answer
            var level = PlayerLoop.CreatePrefab("Underground_level").AddComponent<LevelData>();
            level.opponentData.Add(new LevelData.OpponentCar("opponent1", "street_sedan", "Rival"));
            var data = PlayerLoop.CreatePrefab("Underground_1").AddComponent<TournamentData>();
            data.tournamentLevel = level;

            Assert.Null(Tournament.StartNewTournament(data, null, false));
            Assert.Null(Tournament.current);
            PlayerLoop.Run(10);
            Assert.Equal(0, server.Count("enterChampionship"));
            Assert.Equal(0, gt.Count("startNewStage"));

            Until(() => champ.TicketsCount == 3 && LeaguesManager.instance.inited);
            var controller = RaceTheUndergroundPin(champ);
            Assert.True(controller.IsTop<UndergroundScreen>());
            Assert.NotNull(Tournament.current);
            Assert.Equal(2, champ.TicketsCount);
            Assert.Equal("Underground_1", Settings.Instance.profile.CurrentTournament.Tournament);
            var name = Tournament.current.driverNames[0].Split(' ');                          // from the shipped names
            Assert.Contains(name[0], InfoCarData.instance.driverNames.firstNames);
            Assert.Contains(name[1], InfoCarData.instance.driverNames.secondNames);
            Until(() => server.Count("enterChampionship") == 1 && gt.Count("startNewStage") == 1);
            Until(() => champ.TicketsCount == 2);

            var tournament = Tournament.current;
            var screen = (UndergroundScreen)controller.current;
            Until(() => tournament.opponentsRedy);
            Assert.Equal("STAGE 1/1", screen.stageLabel.text);
            Click(screen.raceButton);
            Assert.IsType<UndergroundVsScreen>(controller.current);

            tournament.SetCurrentResult(true, true);                        // the race won, as RaceStats records it
            controller.PushScreen<UndergroundScreen>(true, true);          // back in the garage
            PlayerLoop.Run(3);
            controller.PopScreen();                                         // the win popup
            controller.PopScreen();                                         // leaving collects the prize
            var prizes = Assert.IsType<UndergroundPrizeScreen>(controller.current);
            Assert.True(settings.fund.common > 900);
            Until(() => !prizes.shuffle);
            prizes.boxes.First(b => b.reward != null).SendMessage("OnClick");
            Assert.Equal(0, (int)prizes._prizeCardCount);
            Click(prizes.getButton);
            Assert.False(controller.ScreenInStack<UndergroundPrizeScreen>());
        }
    }

    // The first map page's underground pin pressed, past the championship's tutorial, and the map's race button
    // clicked, with the garage's level difficulty ranges, its info desk and the entry fee at hand.
    static ScreenController RaceTheUndergroundPin(Championship champ)
    {
        new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();   // the garage's level difficulty ranges
        Money.ResetBalance(0, 0, 0, 10000);                             // the entry fee, by the car's rating
        var controller = Controller();
        var map = controller.PushScreen<MapScreen>();
        PlayerLoop.Run(3);
        var pin = map.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.Tournament);
        champ.tournamentLevel = pin.levels;                             // the championship's tutorial passed
        InfoDesk();                                                     // the garage's info desk
        pin.SendMessage("OnClick");
        PlayerLoop.Step();
        Click(map.raceButton);
        return controller;
    }

    // Job 31: the map's pages follow the car classes from Youth, so past the tutorial the underground pin raced with
    // a Chapter2 car (the Mustang) starts the second page's tournament, whose round is of that class.
    [Fact]
    public void UndergroundTournamentOfAChapter2CarIsTheSecondMapPages()
    {
        var settings = SignedIn();
        settings.AddCar("ford_mustang_boss_302", 0);
        settings.profile.CurrentCar = "ford_mustang_boss_302";
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            var champ = OnlineWorld(gt, server);
            Until(() => champ.TicketsCount == 4 && LeaguesManager.instance.inited);
            var controller = RaceTheUndergroundPin(champ);
            Assert.True(controller.IsTop<UndergroundScreen>());
            Assert.Equal("Underground_2", Tournament.current.tournamentData.name);
            Assert.Equal(InfoCarData.CarClass.Chapter2, Tournament.current.tournamentData.tournamentLevel.carClass);
        }
    }

    // The game started again with the underground tournament the profile saved against one opponent (its round not
    // played yet, or lost: the game closed after the race): once the online world has loaded its state, the map
    // restores it, as at the garage's start.
    static ScreenController RestartedInTournament(Settings settings, HttpDouble gt, HttpDouble server, bool lost)
    {
        settings.profile.CurrentTournament = new NetworkModel.TournamentInfo("Underground_1", new List<NetworkModel.TournamentOpponent>
        {
            new NetworkModel.TournamentOpponent("compact_coupe", "Max Stone", lost, false, 17.5, 100, new BoosterData.BoostersContainer().AsSimple(), 1, 0.1, 0.2, 11)
        }, -1);
        var champ = OnlineWorld(gt, server);
        Until(() => LeaguesManager.instance.inited);
        new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();   // the garage's level difficulty ranges
        var controller = Controller();
        var map = controller.GetScreen<MapScreen>();
        champ.tournamentLevel = map.mapSelector.currentMap.GetPinByMode(MapPin.GameMode.Tournament).levels;   // its tutorial passed
        InfoDesk();                                                     // the garage's info desk
        controller.PushScreen<MapScreen>().RestoreTournment();
        return controller;
    }

    // Job 31: the versus screen's booster button opens the booster shop, which sells a booster for gold: the
    // tournament holds it and the profile keeps it. With too little gold for the next, the bank opens at its price,
    // nothing is charged and the click returns.
    [Fact]
    public void UndergroundBoosterIsBoughtWithGoldOrTheBankOpens()
    {
        var settings = SignedIn();
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            var controller = RestartedInTournament(settings, gt, server, lost: false);
            Click(Assert.IsType<UndergroundScreen>(controller.current).raceButton);
            var vs = Assert.IsType<UndergroundVsScreen>(controller.current);
            Money.ResetBalance(0, 10, 0, 0);
            PlayerLoop.Step();
            Click(vs.boosterButton);
            var shop = Assert.IsType<UndergroundBoosterScreen>(controller.current);
            Click(shop.cells[0].buyButton);
            Assert.True(Tournament.current.boosters.Contains(BoosterData.Type.Nitromethane));
            Assert.Equal((int)BoosterData.Type.Nitromethane, settings.profile.Boosters.Single().Id);
            Assert.Equal(0, settings.fund.premium, 3);

            Click(shop.cells.Single(c => c.boosterType == BoosterData.Type.StartInsurance).buyButton);
            Assert.True(controller.IsTop<GoToBank>());
            Assert.Equal("Booster_StartInsurance", BankScreen.Transition);
            Assert.False(Tournament.current.boosters.Contains(BoosterData.Type.StartInsurance));
            Assert.Single(settings.profile.Boosters);
            Assert.Equal(0, settings.fund.premium, 3);
        }
    }

    // Job 31: a tournament saved with a lost round is offered back for gold on the map as the game starts again;
    // paying restores it with the boosters bought before (the profile's), opens its screen and the round is to play
    // again. A booster that starts later than now was saved under a clock turned back and is dropped.
    [Fact]
    public void UndergroundTournamentIsRestoredWithItsBoostersAfterARestart()
    {
        var settings = SignedIn();
        var bought = new BoosterData.BoostersContainer();
        bought.Add(BoosterData.Type.Nitromethane, 600, 0, DateTime.UtcNow.AddMinutes(-1).Ticks);
        bought.Add(BoosterData.Type.StartInsurance, 600, 0, DateTime.UtcNow.AddMinutes(1).Ticks);
        settings.profile.Boosters = bought.AsNetwork();
        Money.ResetBalance(0, 10, 0, 0);
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            var controller = RestartedInTournament(settings, gt, server, lost: true);
            Click(Assert.IsType<RestoreFromInterupted>(controller.current).ok);
            Assert.Equal(0, settings.fund.premium, 3);
            Assert.True(controller.IsTop<UndergroundScreen>());
            Assert.Equal(Tournament.RoundState.NotPlayedYet, Tournament.GetRoundState(0));
            Assert.True(Tournament.current.boosters.Contains(BoosterData.Type.Nitromethane));
            Assert.False(Tournament.current.boosters.Contains(BoosterData.Type.StartInsurance));
        }
    }

    // Job 31 (check): in a final week open to the last winners only, the map refuses the underground
    // tournament to other players with the server's reason, before any ticket is spent.
    [Fact]
    public void FinalTournamentIsRefusedToPlayersNotAllowed()
    {
        SignedIn();
        using (var gt = TournamentServer(final: t => { t.Avaliable = false; t.AllowedPlayersOnly = true; t.PlayerIdAllowed = false; }))
        using (var server = ChampionshipServer())
        {
            OnlineWorld(gt, server);
            var controller = Controller();
            Until(() => LeaguesManager.instance.inited);
            new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();   // the garage's level difficulty ranges
            var map = controller.GetScreen<MapScreen>();                        // the shipped map screen, not shown

            map.StartTournament(false);
            var box = Assert.IsType<MsgBox>(controller.current);
            Assert.Equal("Идет финал!", box.title.text);
            Assert.Equal(LeaguesManager.instance.userNotAllowedMessage, box.label.text);
            PlayerLoop.Run(5);
            Assert.Equal(0, server.Count("enterChampionship"));
            Assert.Null(Tournament.current);
        }
    }

    // ---------------------------------------------------------------- dealer bonus (36)

    // Job 36: the abonent-ID screen sends the typed device code with the player's UUID to activateDeviceCode
    // and shows the server's verdict; an empty code is refused without asking. Only a success marks the
    // screen as done. The dealer prize is then granted once: the received flag closes its screen after.
    [Fact]
    public void DeviceCodeIsValidatedByTheServerAndTheDealerPrizeIsGrantedOnce()
    {
        var settings = SignedIn();
        var codes = new List<string>();
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            server.On<ChampionshipService.activateDeviceCode_args>("activateDeviceCode", a =>
            {
                lock (codes) codes.Add(a.Request.Code + "/" + a.Request.UserId);
                return new ChampionshipService.activateDeviceCode_result
                {
                    Success = new DeviceCodeActivationResponse { Result = a.Request.Code == "5551234" ? DeviceCodeActivationResult.SUCCESS : DeviceCodeActivationResult.CODE_ALLREADY_ACTIVATE }
                };
            });
            OnlineWorld(gt, server);
            var controller = Controller();
            var screen = controller.PushScreen<GSEnterAbonentIDScreen>();
            var input = TestGame.Get<UIInput>(screen, "idInput");

            screen.onSendClick();                                         // nothing typed
            Assert.True(TestGame.Get<GameObject>(screen, "errorStatusGO").activeSelf);
            input.value = "1112222";
            Click(TestGame.Get<UIButton>(screen, "againButton"));
            Until(() => TestGame.Get<GameObject>(screen, "alreadyActivatedStatusGO").activeSelf);
            Assert.False(settings.IsGameKitEnterDeviceIdScreenShowed);
            Assert.False(TestGame.Get<UIButton>(screen, "getPrizeButton").gameObject.activeSelf);
            input.value = "5551234";
            Click(TestGame.Get<UIButton>(screen, "againButton"));
            Until(() => TestGame.Get<GameObject>(screen, "okStatusGO").activeSelf);
            Assert.True(settings.IsGameKitEnterDeviceIdScreenShowed);
            Assert.True(TestGame.Get<UIButton>(screen, "getPrizeButton").gameObject.activeSelf);
            Assert.Equal(new[] { "1112222/uuid-7", "5551234/uuid-7" }, codes);

            double gold = settings.fund.premium;
            var prizeScreen = controller.PushScreen<GSDealerPrizeScreen>();
            Assert.Equal("x2", TestGame.Get<UILabel>(prizeScreen, "ironCratesLabel").text);
            Click(TestGame.Get<UIButton>(prizeScreen, "getBtn"));
            Assert.Equal(gold + 15, settings.fund.premium, 3);
            Assert.Equal(2, settings.profile.ProgressEvents.ChampResult.IronCrates);
            Assert.True(settings.profile.ProgressEvents.IsRecieveGSBonus);
            controller.PushScreen<GSDealerPrizeScreen>();                  // a second visit grants nothing
            Assert.False(prizeScreen.isCurrent);
            Assert.Equal("0", TestGame.Get<UILabel>(prizeScreen, "goldLabel").text);
            Assert.Equal(gold + 15, settings.fund.premium, 3);
        }
    }

    // ---------------------------------------------------------------- resources from the server (37)

    // Job 37: the championship polls addResourceToPlayerCheck while connected; granted gold and cash are
    // credited (and the new balance reported with sendBalanceInfo), then one screen per grant shows its
    // comment, the next after the player closes the first.
    [Fact]
    public void ResourcesGrantedByTheServerAreCreditedAndShown()
    {
        var settings = SignedIn();
        var balances = new List<com.selsario.analytics.BalanceInfo>();
        int checks = 0;
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            server.On<ChampionshipService.addResourceToPlayerCheck_args>("addResourceToPlayerCheck", a => new ChampionshipService.addResourceToPlayerCheck_result
            {
                Success = Interlocked.Increment(ref checks) > 1 ? new AddResourceToPlayerCheckResponse { ContainsResource = false } : new AddResourceToPlayerCheckResponse
                {
                    ContainsResource = true, CareerStatus = CareerStatus.NONE,
                    ResourceList = new List<AddingResource>
                    {
                        new AddingResource { ResourceType = ResourceType.HARD, Count = 5, Comment = "Gold from support" },
                        new AddingResource { ResourceType = ResourceType.SOFT, Count = 300, Comment = "Cash from support" },
                    }
                }
            });
            server.On<ChampionshipService.sendBalanceInfo_args>("sendBalanceInfo", a =>
            {
                lock (balances) balances.Add(a.Request.BalanceInfo);
                return new ChampionshipService.sendBalanceInfo_result { Success = new BalanceInfoResponse() };
            });
            var controller = Controller();
            double gold = settings.fund.premium, cash = settings.fund.common;
            OnlineWorld(gt, server);

            Until(() => controller.current is GSResourcesGettingScreen);
            var screen = (GSResourcesGettingScreen)controller.current;
            Assert.Equal(gold + 5, settings.fund.premium, 3);
            Assert.Equal(cash + 300, settings.fund.common, 3);
            Assert.Equal("Gold from support", TestGame.Get<UILabel>(screen, "_commentLabel").text);
            PlayerLoop.Step();
            screen.transform.Find("close").SendMessage("OnClick");
            Until(() => controller.current is GSResourcesGettingScreen);
            Assert.Equal("Cash from support", TestGame.Get<UILabel>(screen, "_commentLabel").text);
            Until(() => { lock (balances) return balances.Any(b => b.HardGain >= 5 && b.SoftGain >= 300); });
        }
    }

    // Job 37, career sync: a check whose answer names a story level (CareerStatus) moves the story progress there on
    // the shipped map: ahead of the player, the levels up to it are won, with their rewards, and the map is shown;
    // behind the player, the levels past it are taken back and the map goes back to its chapter's page.
    [Fact]
    public void CareerStatusFromTheServerMovesTheStoryProgress()
    {
        var settings = SignedIn();
        var gate = new object();
        CareerStatus? next = CareerStatus.CAREER1_3;
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            server.On<ChampionshipService.addResourceToPlayerCheck_args>("addResourceToPlayerCheck", a =>
            {
                lock (gate)
                {
                    var status = next;
                    next = null;
                    return new ChampionshipService.addResourceToPlayerCheck_result
                    {
                        Success = new AddResourceToPlayerCheckResponse { ContainsResource = status != null, CareerStatus = status ?? CareerStatus.NONE }
                    };
                }
            });
            double cash = settings.fund.common;
            OnlineWorld(gt, server);
            new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();            // the garage scene's levels
            var controller = Controller();
            var story = controller.GetScreen<MapScreen>().mapSelector.currentMap.GetPinByMode(MapPin.GameMode.Story).levels;
            Create<LevelDataContainer>(c => Set(c, "levelSequences", new[] { story }));

            Assert.True(Wait(() => controller.IsTop<MapScreen>()));
            var stats = settings.profile.Stats;
            Assert.True(stats["Career1_1"].IsWon && stats["Career1_2"].IsWon && stats["Career1_3"].IsWon);
            Assert.Null(story.LastAvailableLevel());                                        // the chapter done
            Assert.Equal(cash + 100 + 200 + 300, settings.fund.common, 3);

            lock (gate) next = CareerStatus.CAREER1_1;
            Assert.True(Wait(() => !stats.ContainsKey("Career1_2") && !stats.ContainsKey("Career1_3")));
            Assert.True(stats["Career1_1"].IsWon);
            Assert.Same(story.levelsSequence[1], story.LastAvailableLevel());
            Assert.Equal(1, settings.profile.CareerData.CurrentChapter.Chapter);
        }
    }

    // ---------------------------------------------------------------- jackpot (38)

    // A double of the jackpot service: raw TCP, binary Thrift, one call per connection.
    sealed class JackpotDouble : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        readonly Thread thread;
        public int Calls;
        volatile bool stopped;
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public JackpotDouble(Func<string, Jc.JackpotServiceInfoResponse> answer)
        {
            listener.Start();
            thread = new Thread(() =>
            {
                while (true)
                {
                    try
                    {
                        using (var client = listener.AcceptTcpClient())
                        {
                            var stream = client.GetStream();
                            var prot = new TBinaryProtocol(new TStreamTransport(stream, stream));
                            var msg = prot.ReadMessageBegin();
                            var args = new Jc.JackpotService.GetJackpotInfo_args();
                            args.Read(prot);
                            prot.ReadMessageEnd();
                            Interlocked.Increment(ref Calls);
                            prot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Reply, msg.SeqID));
                            new Jc.JackpotService.GetJackpotInfo_result { Success = answer(args.AccessToken) }.Write(prot);
                            prot.WriteMessageEnd();
                            prot.Transport.Flush();
                        }
                    }
                    catch (Exception) { if (stopped) return; }
                }
            }) { IsBackground = true };
            thread.Start();
        }

        public void Dispose() { stopped = true; listener.Stop(); thread.Join(2000); }
    }

    // Job 38: after login the jackpot helper asks the jackpot service with the session's access token and
    // shows a value growing from the start value, announcing each value; when it reaches the end value it is asked
    // for again. A failed answer reports false (the login then fails).
    [Fact]
    public void JackpotIsFetchedWithTheAccessTokenAndRefetchedAtItsEnd()
    {
        SignedIn();
        double start = 1000;
        using (var server = new JackpotDouble(token => new Jc.JackpotServiceInfoResponse
        {
            Result = token == "token-7" ? Jc.JackpotServiceResult.Success : Jc.JackpotServiceResult.Fail,
            JackpotStartValue = start, JackpotPerday = 240, JackpotEndValue = 5000,
        }))
        {
            Set(Resources.Load("JCServices/JcJackpotServiceSettings"), "productionServerPort", server.Port);
            Set(typeof(JcJackpotServiceManager), "serverAddress", null);    // as at start-up

            bool? ok = null;
            CoroutineStarter.StartCoroutine(JcJackpotServiceHelper.Init(r => ok = r));
            Until(() => ok != null);
            Assert.True(ok);
            Assert.InRange(JcJackpotServiceHelper.Jackpot, 1000m, 1001m);
            var announced = new List<decimal>();
            JcServiceContainer.GameObject.GetComponentInChildren<JcJackpotServiceHelper>().OnJackpot.AddListener(v => announced.Add(v));
            Until(() => announced.Count > 0);                               // a growing value, well short of the end
            Assert.InRange(announced[0], 1000m, 1001m);

            start = 5000;                                                   // the next answer starts at the end
            ok = null;
            CoroutineStarter.StartCoroutine(JcJackpotServiceHelper.Init(r => ok = r));
            Until(() => ok != null && announced.Count > 0 && server.Calls >= 3);   // announced, then asked again
            Assert.Equal(5000m, announced.Last());

            Set(JcServiceContainer.GameObject.GetComponentInChildren<JcLoginServiceWorker>(), "_accessToken", "expired");
            ok = null;
            CoroutineStarter.StartCoroutine(JcJackpotServiceHelper.Init(r => ok = r));
            Until(() => ok != null);
            Assert.False(ok);
        }
    }

    // ---------------------------------------------------------------- online ladder (39)

    static byte[] Compact(TBase s) => TMemoryBuffer.SerializeCompact(s);

    // A recorded run (gear changes) as OnlineLadderController keeps it: the start in 1st, then shifts up to 5th.
    static NetworkModel.RaceInfo Run() => new NetworkModel.RaceInfo(Enumerable.Range(1, 5)
        .Select(gear => new NetworkModel.RaceOpperation(gear, 0, 6000, 2)).ToList());

    static Ladder.RaceContextSigned LadderContext(long time, NetworkModel.Car car) => new Ladder.RaceContextSigned
    {
        RaceContext = Compact(new Ladder.RaceContext
        {
            Time = time,
            Opponents = new List<Ladder.Opponent>
            {
                new Ladder.Opponent
                {
                    Id = new byte[] { 9, 9 }, Rank = 16, DailyReward = 3, NextReward = 4,
                    RaceDetails = new Ladder.RaceDetails
                    {
                        RaceTimeInMillis = 11800,
                        Payload = Compact(new NetworkModel.OnlineOpponentInfo("Rival", car, Run(), "")),
                    }
                }
            }
        })
    };

    // Job 39: the ladder screen asks racePrepare for the player's day (rank, attempts, the opponents' recorded
    // runs) and shows it with a row per opponent, paying the collected daily reward once (rewards are given x5);
    // buying a pack of attempts spends its premium price and purchaseAttempts returns the new attempt count; new
    // opponents cost cash; a finished race is reported with raceEnd (time, defeated opponent, the player's car) and
    // pays 4 - place premium. In the race, OnlineLadderAI replays the rival's recorded run (four shifts).
    [Fact]
    public void LadderDayIsPreparedAttemptsBoughtAndRaceResultReported()
    {
        var settings = SignedIn();
        var now = Notifications.GetGlobalTime();
        Ladder.RaceEndRequest ended = null;
        int purchased = 0;
        var ladderServer = new HttpDouble()
            .On<Ladder.OnlineLadderService.racePrepare_args>("racePrepare", a => new Ladder.OnlineLadderService.racePrepare_result
            {
                Success = new Ladder.RacePrepareResponse
                {
                    RaceContextSigned = LadderContext(now * 1000 + 3600 * 1000, settings.currentCar),
                    Player = new Ladder.Player
                    {
                        Rank = a.Request.PlayerId.Uuid == "uuid-7" ? 17 : 0, AttemptsLeftThisDay = 0, DailyReward = 2, NextReward = 3, NextRewardRank = 10,
                        TimeDayStarted = now * 1000, CollectedDailyReward = new Ladder.CollectedDailyReward { Time = now, Reward = 4, Rank = 3 },
                    }
                }
            })
            .On<Ladder.OnlineLadderService.purchaseAttempts_args>("purchaseAttempts", a =>
            {
                purchased = a.Request.Attempts;
                return new Ladder.OnlineLadderService.purchaseAttempts_result
                {
                    Success = new Ladder.PurchaseAttemptsResponse
                    {
                        Player = new Ladder.Player { Rank = 17, AttemptsLeftThisDay = a.Request.Attempts, AttemptsPurchasesThisDay = 1 }
                    }
                };
            })
            .On<Ladder.OnlineLadderService.raceEnd_args>("raceEnd", a =>
            {
                ended = a.Request;
                return new Ladder.OnlineLadderService.raceEnd_result
                {
                    Success = new Ladder.RaceEndResponse
                    {
                        RaceContextSigned = LadderContext(now * 1000, settings.currentCar), Player = new Ladder.Player { Rank = 12, AttemptsLeftThisDay = 2, DailyReward = 6 }
                    }
                };
            });
        using (ladderServer)
        {
            {
                Money.ResetBalance(0, 50, 0, 1500);
                var ladder = Create<OnlineLadder>(l => l.productionAddr_ol = ladderServer.Url);
                var controller = Controller();
                var screen = controller.GetScreen<LadderInit>();

                screen.PrepareScreen();
                Until(() => controller.current is LadderDailyRewardScreen);
                var info = settings.profile.ProgressEvents.OnlineLadder;
                Assert.Equal(17, info.Selected.Player.Rank);
                Assert.Equal(10, info.Selected.Player.DailyReward);                   // x5
                Assert.Equal(15, info.Selected.Context.Opponents[0].DailyReward);
                Assert.Equal("20", ((LadderDailyRewardScreen)controller.current).reward.text);
                Assert.Equal(70, settings.fund.premium, 3);                           // the day's reward paid
                Assert.Equal("17", screen.place.text);
                Assert.Equal("Rival", screen.opponents[0].driverName.text);             // the rivals' rows
                Assert.Equal("16", screen.opponents[0].rank.text);
                Assert.False(screen.opponents[1].gameObject.activeSelf);
                Assert.False(screen.raceButton.gameObject.activeSelf);               // no attempts left
                Assert.Equal("45", screen.buyPackLabel.text);
                PlayerLoop.Step();
                controller.current.transform.Find("close").SendMessage("OnClick");

                Click(screen.buyPack);
                Assert.Equal(25, settings.fund.premium, 3);
                Until(() => purchased == 3 && info.Selected.Player.AttemptsLeftThisDay == 3);
                Until(() => controller.current == screen);
                Assert.True(screen.raceButton.gameObject.activeSelf);
                Assert.Equal("3", screen.attemptsLeftLabel.text);

                Click(screen.refresh);                                               // new opponents for 1000 cash
                Assert.Equal(500, settings.fund.common, 3);
                Until(() => ladderServer.Count("racePrepare") == 2 && info.Selected != null && controller.current == screen);
                Assert.Equal(25, settings.fund.premium, 3);                           // the day's reward is not paid twice

                var context = info.Selected.SignedContext;
                ladder.StartCoroutine(ladder.FinishRequest(1, new byte[] { 9, 9 }, 12.3456f, context, Run()));
                Until(() => !ladder.inFinishRequest && ended != null);
                Assert.Equal(12345, ended.RaceDetails.RaceTimeInMillis);
                Assert.Equal(new byte[] { 9, 9 }, ended.DefeatedOpponentId);
                Assert.Equal(context.RaceContext, ended.RaceContextSigned.RaceContext);
                Assert.Equal(settings.currentCar.Model, TMemoryBuffer.DeSerializeCompact<NetworkModel.OnlineOpponentInfo>(ended.RaceDetails.Payload).CarInfo.Model);
                Assert.Equal(28, settings.fund.premium, 3);                           // 4 - place 1
                Assert.Equal(12, info.Selected.Player.Rank);
                Assert.Null(ladderServer.Error);

                var exceptions = LoggedExceptions();                                 // the race, the rival replayed
                var over = DragRaceTests.Scene(settings, LevelData.StartType.Normal);
                DragRaceTests.Controller<OnlineLadderAI>(Race.Instance.stage.next.next, "opponent1", false);
                var rival = info.Selected.Context.Opponents[0].RaceDetails.Payload;
                var run = TMemoryBuffer.DeSerializeCompact<NetworkModel.OnlineOpponentInfo>(rival).RaceInfo;
                run.RegisterDependency("opponent1");                               // its record, for its driver
                DragRaceTests.Drive(over);
                Assert.True(over.stageActive);
                Assert.Empty(exceptions);
            }
        }
    }

    // ---------------------------------------------------------------- leagues (33)

    // Job 33: a player with the VP of the next league is asked to move up: declining keeps the league and asks
    // nothing; confirming sends moveToNextGroup, and the new league's entry reward is paid and shown. Without
    // enough VP nobody is asked; a move the server refuses keeps the league and pays nothing.
    [Fact]
    public void PlayerWithEnoughVpMovesToTheNextLeagueAndGetsItsEntryReward()
    {
        var settings = SignedIn();
        using (var gt = TournamentServer(vp: 650, final: t => t.SettingsList[0].EnterPrize = new GT.GroupTournamentPrize
        {
            PremiumMoney = 5, CommonMoney = 100, IronCrates = 1, PlatinumCrates = 2   // Gold's entry reward: all four
        }))
        using (var server = ChampionshipServer())
        {
            bool refuse = false;
            int moves = 0;
            gt.On<GT.GroupTournamentService.moveToNextGroup_args>("moveToNextGroup", a => new GT.GroupTournamentService.moveToNextGroup_result
            {
                Success = new GT.MoveToNextGroupResponse
                {
                    MoveResult = a.Request.PlayerId.Uuid == "uuid-7" && !refuse,      // to Silver, then to Gold
                    User = new GT.GroupTournamentUser { GroupNumber = refuse ? 1 : 2 - moves++, VictoryPoints = 650, CurrentPlace = 40 }, UserList = new GT.GroupTournamentUserList()
                }
            });
            OnlineWorld(gt, server);
            var controller = Controller();
            var leagues = LeaguesManager.instance;
            Until(() => leagues.inited);
            double gold = settings.fund.premium;
            int done = 0;

            leagues.CheckAndAskUserAboutNextLeague(() => done++);
            Until(() => controller.current is ConfirmMoveToNextLeagueScreen);
            var confirm = (ConfirmMoveToNextLeagueScreen)controller.current;
            Assert.Equal("Silver", TestGame.Get<UILeaguePrize>(confirm, "nextLeague").title.text);
            Click(TestGame.Get<UIButton>(confirm, "cancelButton"));
            Until(() => done == 1);
            Assert.Equal("Bronze", leagues.current.name);
            Assert.Equal(0, gt.Count("moveToNextGroup"));

            leagues.CheckAndAskUserAboutNextLeague(() => done++);
            Until(() => controller.current is ConfirmMoveToNextLeagueScreen);
            var reward = OnTv(() =>                                                     // on TV (job 66)
            {
                Click(TestGame.Get<UIButton>(confirm, "confirmButton"));
                Until(() => controller.current is LeagueEntryRewardScreen);
                return (LeagueEntryRewardScreen)controller.current;
            });
            Assert.Equal("Silver", leagues.current.name);
            Assert.Equal(gold + 25, settings.fund.premium, 3);
            Assert.Equal(1, settings.profile.ProgressEvents.ChampResult.IronCrates);
            Assert.True(reward.gold.activeSelf);
            Assert.False(reward.money.activeSelf);
            PlayerLoop.Step();
            reward.transform.Find("close").SendMessage("OnClick");
            Until(() => done == 2);

            leagues.CheckAndAskUserAboutNextLeague(() => done++);          // Gold needs 1000 VP
            Assert.Equal(3, done);
            Assert.False(controller.current is ConfirmMoveToNextLeagueScreen);
            Assert.Equal(1, gt.Count("moveToNextGroup"));

            Set(leagues, "user", new GT.GroupTournamentUser { GroupNumber = 2, VictoryPoints = 1000 });   // 1000 VP now
            refuse = true;
            leagues.CheckAndAskUserAboutNextLeague(() => done++);
            Until(() => controller.current is ConfirmMoveToNextLeagueScreen);
            Click(controller.current, "confirmButton");
            Until(() => done == 4);
            Assert.Equal("Silver", leagues.current.name);
            Assert.Equal(gold + 25, settings.fund.premium, 3);

            refuse = false;
            double cash = settings.fund.common;
            leagues.CheckAndAskUserAboutNextLeague(() => done++);
            Until(() => controller.current is ConfirmMoveToNextLeagueScreen);
            Click(controller.current, "confirmButton");
            Until(() => controller.current is LeagueEntryRewardScreen);          // four prizes on three places
            Assert.Equal("Gold", leagues.current.name);
            Assert.Equal(gold + 30, settings.fund.premium, 3);
            Assert.Equal(cash + 100, settings.fund.common, 3);
            Assert.Equal(2, settings.profile.ProgressEvents.ChampResult.PlatinumCrates);
            PlayerLoop.Step();
            controller.current.transform.Find("close").SendMessage("OnClick");
            Until(() => done == 5);
        }
    }

    // Job 33 (race): a race of the underground tournament, once its stats are saved at the race's end, is reported
    // with processRaceResult (tournament and day, the player's car, the opponent's rating, win); the league then
    // keeps the VP and place the server returns and tells its one-time listener.
    [Fact]
    public void UndergroundRaceIsReportedToTheGroupTournament()
    {
        var settings = SignedIn();
        GT.ProcessRaceResultRequest reported = null;
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            gt.On<GT.GroupTournamentService.startNewStage_args>("startNewStage", a => new GT.GroupTournamentService.startNewStage_result { Success = new GT.GroupTournamentStartNewStageResponse() });
            gt.On<GT.GroupTournamentService.processRaceResult_args>("processRaceResult", a =>
            {
                reported = a.Request;
                return new GT.GroupTournamentService.processRaceResult_result
                {
                    Success = new GT.ProcessRaceResultResponse { User = new GT.GroupTournamentUser { GroupNumber = 3, VictoryPoints = 290, CurrentPlace = 2 }, ScoreEearnedWithBonus = 40 }
                };
            });
            OnlineWorld(gt, server);
            var leagues = LeaguesManager.instance;
            Until(() => leagues.inited);
            settings.UpdateRating(settings.currentCar, Settings.TimeType.Basic, -1f, true, 0.02f);   // as the garage does
            Until(() => !settings.IsRatingUpdating);
            var data = ((GameObject)Resources.Load("Levels/map_1")).GetComponentInChildren<TournamentData>(true);   // the shipped one
            var tournament = Tournament.StartNewTournament(data, null, true);
            Until(() => tournament.opponentsRedy);
            var level = PlayerLoop.CreatePrefab("TournamentRound0").AddComponent<LevelData>();                 // the round raced
            level.opponentData.Add(new LevelData.OpponentCar("Rival", "street_sedan", "Rival") { RuntimeRating = 131.7f });
            level.winConditionals.Add(new SettingWinConditional());                                              // first place
            settings.levelData = level;
            GT.ProcessRaceResultResponse told = null;
            leagues.onRaceProcessed = r => told = r;

            foreach (var hidden in UnityEngine.Object.FindObjectsOfType<RaceLite>())
                UnityEngine.Object.DestroyImmediate(hidden.gameObject);                                       // the garage's rating race, gone with its scene
            RacingTests.PlayerWins();
            Assert.Equal(Tournament.RoundState.Won, Tournament.GetRoundState(0));
            Until(() => told != null);
            Assert.Equal("gt-1", reported.GroupTournamentId);
            Assert.Equal(1, reported.GroupTournamentDay);
            Assert.True(reported.IsRaceWin);
            Assert.Equal(131, reported.OpponentCarRating);
            Assert.Equal(settings.currentCar.Model, reported.CarId);
            Assert.Equal("uuid-7", reported.PlayerId.Uuid);
            Assert.Equal(290, leagues.currentVp);
            Assert.Equal(3, leagues.currentPlace);
            Assert.False(leagues.raceProcessing);
            Assert.Null(leagues.onRaceProcessed);
        }
    }

    // ---------------------------------------------------------------- leaderboard (34)

    // Job 34: the results table asks the group tournament for the player's row and the top rows, then shows
    // the player's league and place, the VP still needed for the next league and one row per leader with the
    // prize of its place (ranks count from 0); rows the server did not send are hidden.
    [Fact]
    public void LeaderboardShowsThePlayersPlaceAndTheLeaders()
    {
        SignedIn();
        using (var gt = TournamentServer(final: t => t.WinnersPrizes[2].PrizeByPlace = new List<GT.GroupTournamentPrize>
        {
            new GT.GroupTournamentPrize { PremiumMoney = 30 }, new GT.GroupTournamentPrize { PremiumMoney = 20 }   // Bronze's first two places
        }))
        using (var server = ChampionshipServer())
        {
            GT.GroupTournamentLeaderboardPlayerInfo Row(int rank, string nick, int vp) =>
                new GT.GroupTournamentLeaderboardPlayerInfo { Rank = rank, NickName = nick, VictoryPoints = vp, CarRank = 120, Boosters = new List<GT.BoosterType>() };
            gt.On<GT.GroupTournamentService.leaderboardPlayer_args>("leaderboardPlayer", a => new GT.GroupTournamentService.leaderboardPlayer_result
            {
                Success = new GT.GroupTournamentLeaderboardGetPlayerResponse { PlayerInfo = Row(a.Request.GroupTournamentId == "gt-1" ? 4 : 99, "Racer", 250) }
            });
            gt.On<GT.GroupTournamentService.leaderboard_args>("leaderboard", a => new GT.GroupTournamentService.leaderboard_result
            {
                Success = new GT.GroupTournamentLeaderboardResponse { PlayerInfoList = new[] { Row(0, "Leader", 900), Row(1, "Second", 700) }.Take(a.Request.Count).ToList() }
            });
            OnlineWorld(gt, server);
            var controller = Controller();
            Until(() => LeaguesManager.instance.inited);

            var screen = controller.PushScreen<GSResultTableScreen>();
            Until(() => !TestGame.Get<GameObject>(screen, "loadingRoot").activeSelf);
            Assert.Equal("Bronze", TestGame.Get<UILabel>(screen, "currentLeagueLabel").text);
            Assert.Equal("5", TestGame.Get<UILabel>(screen, "myPlaceLabel").text);
            Assert.EndsWith("250", TestGame.Get<UILabel>(screen, "nextLeagueVPLabel").text);
            Assert.False(TestGame.Get<UIButton>(screen, "enterIntoNextLeagueButton").gameObject.activeSelf);
            var items = TestGame.Get<GSResultTableItem[]>(screen, "items");
            Assert.Equal("Leader", TestGame.Get<UILabel>(items[0], "nickname").text);
            Assert.Equal("30", TestGame.Get<UILabel>(items[0], "goldLabel").text);
            Assert.Equal("700", TestGame.Get<UILabel>(items[1], "vpScore").text);
            Assert.Equal("20", TestGame.Get<UILabel>(items[1], "goldLabel").text);
            Assert.False(items[2].gameObject.activeSelf);
            Assert.Equal(3, gt.Calls.Count(c => c == "getState" || c == "leaderboard" || c == "leaderboardPlayer"));
        }
    }

    // Jobs 32, 39 (checks): a profile locked as modified gets no championship status and no ladder day; a
    // ladder player the server flags as a cheater is told so and gets no selection.
    [Fact]
    public void ModifiedProfilesAreRefusedTheOnlineModes()
    {
        var settings = SignedIn();
        bool cheater = false;
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        using (var ladderServer = new HttpDouble().On<Ladder.OnlineLadderService.racePrepare_args>("racePrepare", a =>
            new Ladder.OnlineLadderService.racePrepare_result
            {
                Success = new Ladder.RacePrepareResponse
                {
                    RaceContextSigned = LadderContext(Notifications.GetGlobalTime() * 1000, settings.currentCar),
                    Player = new Ladder.Player { Rank = 5, Cheater = cheater },
                }
            }))
        {
            {
                settings.profile.Account.ILocked = true;
                var champ = OnlineWorld(gt, server);
                Create<OnlineLadder>(l => l.productionAddr_ol = ladderServer.Url);
                var controller = Controller();
                var ladder = controller.GetScreen<LadderInit>();
                ladder.PrepareScreen();
                Until(() => LeaguesManager.instance.inited && !champ.Connecting);
                PlayerLoop.Run(20);
                Assert.Null(champ.Status);
                Assert.Equal(0, server.Count("status") + server.Count("championshipTicketsStatus"));
                Assert.Empty(ladderServer.Calls);

                settings.profile.Account.ILocked = false;
                cheater = true;
                ladder.PrepareScreen();
                Until(() => controller.current is MsgBox);
                Assert.Equal(ladder.modifiedSaveText, ((MsgBox)controller.current).label.text);
                Assert.Null(settings.profile.ProgressEvents.OnlineLadder.Selected);
                Assert.False(controller.ScreenInStack<LadderInit>());
            }
        }
    }

    // ---------------------------------------------------------------- prizes (32)

    // Job 32 (prizes): a finished tournament's reward from the server is shown once the state is loaded and
    // paid when the player closes the screen, then counts as collected (not shown or paid again); the start
    // bonuses checkExtraBonus reports are credited.
    [Fact]
    public void TournamentPrizeIsPaidOnceAndStartBonusesAreCredited()
    {
        var settings = SignedIn();
        var rewards = new List<GT.GroupTournamentUserReward>
        {
            new GT.GroupTournamentUserReward { GroupTournamentId = "gt-0", Prize = new GT.GroupTournamentPrize { PremiumMoney = 100, CommonMoney = 5000 } }
        };
        using (var gt = TournamentServer(rewards: rewards))
        using (var server = ChampionshipServer())
        {
            server.On<ChampionshipService.checkExtraBonus_args>("checkExtraBonus", a => new ChampionshipService.checkExtraBonus_result
            {
                Success = new GetExtraBonusOnStartResponse { BonusList = new List<ExtraBonus> { new ExtraBonus { Cash = 200, Gold = 2 }, new ExtraBonus { Cash = 0, Gold = 3 } } }
            });
            OnlineWorld(gt, server);
            var controller = Controller();
            Until(() => LeaguesManager.instance.inited);
            Assert.False(Championship.IsCollectedPrize);
            double gold = settings.fund.premium, cash = settings.fund.common;

            var screen = OnTv(() =>                                                     // on TV (job 66)
            {
                CoroutineStarter.StartCoroutine(ChampionshipPrizeManager.ShowChampPrizeScreenEnumerator());
                Until(() => controller.current is GSChampionshipEndScreen);
                return (GSChampionshipEndScreen)controller.current;
            });
            Assert.Equal(Money.ToStringPremium(100), TestGame.Get<UILabel>(screen, "champWinnerGoldLabel").text);
            PlayerLoop.Step();
            screen.transform.Find("close").SendMessage("OnClick");
            Assert.Equal(gold + 100, settings.fund.premium, 3);                  // only the premium part is paid
            Assert.Equal(cash, settings.fund.common, 3);
            Assert.True(Championship.IsCollectedPrize);
            Assert.Equal(new[] { "gt-0" }, settings.profile.ProgressEvents.ChampResult.TakeRewardsFromTournaments);

            bool ended = false;
            CoroutineStarter.StartCoroutine(Then(ChampionshipPrizeManager.ShowChampPrizeScreenEnumerator(), () => ended = true));
            Until(() => ended);
            Assert.False(controller.ScreenInStack<GSChampionshipEndScreen>());

            CoroutineStarter.StartCoroutine(ChampionshipPrizeManager.CheckExtraBonusEnumerator());
            Until(() => settings.fund.premium >= gold + 105);
            Assert.Equal(cash + 200, settings.fund.common, 3);
        }
    }
}
