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
using GT = com.cyrevex.dragracing.protocol.grouptournament;
using Thrift;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Xunit;

// Online competitive jobs (jobs.md section E) through the game's own code, against loopback doubles of its
// servers: HTTP + compact Thrift (championship, group tournament, ladder) and the raw-TCP jackpot service.
public class OnlineTests
{
    // A self-signed test certificate: the Jc service managers build an X509 from the key in their settings.
    const string Cert = "MIICAjCCAWugAwIBAgIUZaqq4CzUGk5g2UKfKwa5LtTjrVUwDQYJKoZIhvcNAQELBQAwEzERMA8GA1UEAwwIbG9vcGJhY2swHhcNMjYxMjEzMTExNTEyWhcNMzYxMjEwMTExNTEyWjATMREwDwYDVQQDDAhsb29wYmFjazCBnzANBgkqhkiG9w0BAQEFAAOBjQAwgYkCgYEAyQiMRa8lX2E5qcEd5fSQlGu4JF87imgk+zrpJgMdIM3BP4mCl0WPwE2B78X4H4bBhauFVBjbA0vBrFqhEIF1kW7FzffYWP+ywnS8oqLWLfv7GH2H47IIi11/DAJsBqURcr0L9jR1c6ww1Qyn1LFafLe6elFD2bRwjiLwJ5Givq8CAwEAAaNTMFEwHQYDVR0OBBYEFD8hX1UVeGfxGQP/7SUPZv5hP2i9MB8GA1UdIwQYMBaAFD8hX1UVeGfxGQP/7SUPZv5hP2i9MA8GA1UdEwEB/wQFMAMBAf8wDQYJKoZIhvcNAQELBQADgYEAXUSlo+5sq/hQSSr/xv2dKAJiDSq5CbZyadnujAyFL1jQv36Xa2I/uBCo3BKmbXXJNGVR18YsiSCxKaEZj9pnOBNZUOyJwyF5NStc1WGxO5QpodaKWb/JlaahLamabHPxHV97VpwPqYGoQ4wUenNSmN4AJa2QOdtlmBRbv/aEQpA=";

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
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port + "/";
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
                catch (Exception e) { Error = Error ?? e; ctx.Response.StatusCode = 500; }
                finally { ctx.Response.Close(); }
            }
        }

        public void Dispose() { listener.Stop(); thread.Join(2000); }
    }

    static void Set(object target, string field, object value)
    {
        for (var t = target is Type st ? st : target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) { f.SetValue(f.IsStatic ? null : target, value); return; }
        }
        throw new MissingFieldException(field);
    }

    // Steps the player loop in real time (the game's network calls run on threads) until cond holds.
    static void Until(Func<bool> cond, double seconds = 15)
    {
        var end = DateTime.UtcNow.AddSeconds(seconds);
        while (!cond())
        {
            Assert.True(DateTime.UtcNow < end, "timed out");
            PlayerLoop.Step();
            Thread.Sleep(2);
        }
    }

    // A new player who has signed in to the login service (its worker holds the session's UUID and is
    // connected), as LoadingScreen leaves it before any online screen opens.
    static Settings SignedIn()
    {
        var settings = TestGame.NewPlayer();
        Application.RegisterLogCallback((t, st, ty) => { if (ty == LogType.Exception) Console.Error.WriteLine(st); });
        var save = ScriptableObject.CreateInstance<JcSaveServiceSettings>();
        save.RSAB64PublicKey = Cert;
        Resources.Register("JCServices/JcSaveServiceSettings", save);
        Set(typeof(JcSaveServiceSettings), "_instance", save);
        var worker = JcServiceContainer.GameObject.GetComponentInChildren<JcLoginServiceWorker>();
        Set(worker, "_userUUID", "uuid-7");
        Set(worker, "__userNickName", "Racer");
        Set(worker, "_isConnected", true);
        Set(typeof(JcLoginServiceWorker), "_isPing", true);
        return settings;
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
        StartDate = JavaTime(DateTime.UtcNow.AddHours(-20)), EndDate = JavaTime(DateTime.UtcNow.AddDays(5)),   // day 2 ends in 4 h
        Days = new List<GT.GroupTournamentDay>
        {
            new GT.GroupTournamentDay { BonusCars = new List<string>(), BonusCarClass = "Chapter1" },
            new GT.GroupTournamentDay { BonusCars = new List<string> { "street_sedan" }, BonusCarClass = "Chapter2" },
        },
        SettingsList = Enumerable.Range(1, 3).Select(g => new GT.GroupTournamentGroupsSettings { GroupNumber = g, BottomBoundary = 300 * (3 - g) }).ToList(),
        WinnersPrizes = Enumerable.Range(1, 3).Select(g => new GT.GroupTournamentWinnersPrize { GroupNumber = g, PrizeByPlace = new List<GT.GroupTournamentPrize>() }).ToList(),
    };

    // The group tournament service: the player's state (league 3 of 3, 250 VP) and whatever a test adds.
    static HttpDouble TournamentServer(int vp = 250) => new HttpDouble()
        .On<GT.GroupTournamentService.getState_args>("getState", a => new GT.GroupTournamentService.getState_result
        {
            Success = new GT.GetStateResponse
            {
                GroupTournamentCurrent = a.Request.PlayerId.Uuid == "uuid-7" ? RunningTournament() : null,
                User = new GT.GroupTournamentUser { GroupNumber = 3, VictoryPoints = vp, CurrentPlace = 4 },
                UserList = new GT.GroupTournamentUserList(),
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
    // asks for the player's tickets.
    [Fact]
    public void LeaguesAndChampionshipLoadTheirStateFromTheServers()
    {
        var settings = SignedIn();
        using (var gt = TournamentServer())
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
            Assert.Equal(50, leagues.VpToNextLeague());
            Assert.True(champ.Connected);
            Assert.True(champ.Started);
            Assert.InRange(champ.DayEndsInSeconds, 4 * 3600 - 60, 4 * 3600);
            Assert.True(Championship.IsBonusCarToday("street_sedan"));
            Assert.Equal(12, champ.Status.Rank);
            Assert.Equal("http://127.0.0.1/p2.png", champ.Info.prizeUrl2);
            Assert.Equal(new[] { 1, 10 }, settings.profile.ProgressEvents.ChampResult.RankInPercentList);
            Assert.Null(server.Error);
            Assert.Null(gt.Error);
        }
    }

    // ---------------------------------------------------------------- screens

    // Gives a prefab's component what the inspector holds: every empty widget/object field (public or
    // [SerializeField]) gets a child object, and empty lists an empty list.
    static void Widgets(Component c)
    {
        for (var t = c.GetType(); t != typeof(IScreen) && t != typeof(MonoBehaviour); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null || f.GetValue(c) is object v && !(v is UnityEngine.Object o && !o))
                    continue;
                var ft = f.FieldType;
                if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) { f.SetValue(c, Activator.CreateInstance(ft)); continue; }
                if (ft != typeof(GameObject) && !(typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract)) continue;
                var go = PlayerLoop.CreatePrefab(f.Name);
                go.transform.parent = c.transform;
                f.SetValue(c, ft == typeof(GameObject) ? (object)go : ft == typeof(Transform) ? go.transform : go.AddComponent(ft));
            }
    }

    // A screen prefab named as the game's screen table names it.
    static GameObject ScreenPrefab<T>(Action<T> inspector = null, string name = null) where T : IScreen
    {
        var go = PlayerLoop.CreatePrefab(name ?? ScreenController.GetName<T>());
        var screen = go.AddComponent<T>();
        Widgets(screen);
        inspector?.Invoke(screen);
        return go;
    }

    // The UI root's controller with these screen prefabs, showing a base "Garage" screen.
    static ScreenController Controller(params GameObject[] prefabs)
    {
        var ui = new GameObject("UI");
        ui.SetActive(false);
        var controller = ui.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        controller.linked_prefabs_screens.Add(ScreenPrefab<IScreen>(name: "Garage"));
        controller.linked_prefabs_screens.AddRange(prefabs);
        ui.SetActive(true);
        controller.PushScreen("Garage");
        return controller;
    }

    static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(target);

    static void Click(UIButton button) => button.SendMessage("OnClick");

    // A balance table of UpgradeDataXml (not shipped) as the spreadsheet holds it: "Table,col..." then "row,value...".
    static Xml2Table.XmlTable<T> Table<T>(params string[] rows)
    {
        var xml = new StringBuilder("<Workbook xmlns=\"urn:schemas-microsoft-com:office:spreadsheet\"><Worksheet><Table>");
        foreach (var r in rows)
            xml.Append("<Row>").Append(string.Concat(r.Split(',').Select(c => "<Cell><Data>" + c + "</Data></Cell>"))).Append("</Row>");
        var data = Xml2Table.LoadXmlFromString(xml.Append("</Table></Worksheet></Workbook>").ToString());
        return Xml2Table.GetTable<T>(data, rows[0].Split(',')[0]);
    }

    // ---------------------------------------------------------------- tickets, lottery (31, 35)

    // Job 35 (and 31's tickets): the lottery screen shows the league lottery the group tournament server
    // reports; buying the pack of ten tickets spends its premium price and sends addTicketsToPlayer(10), the
    // count going up at once. A ticket reply that fails sets the count to 0.
    [Fact]
    public void LotteryPackSpendsPremiumAndAddsTicketsOnTheServer()
    {
        var settings = SignedIn();
        var oldBooster = UpgradeData2.boosterData; var oldShare = UpgradeData2.share; var oldParts = UpgradeData2.parts; var oldQuota = UpgradeData2.quota;
        var added = new List<int>();
        bool failTickets = false;
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            try
            {
                UpgradeData2.boosterData = Table<float>("BoosterData,PremiumPrice4Single,PremiumPrice", "TournamentTTVTicket,5,40");
                UpgradeData2.share = UpgradeData2.parts = UpgradeData2.quota = UpgradeData2.boosterData;   // tables present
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
                var controller = Controller(ScreenPrefab<GSLotteryInfoScreen>());
                Until(() => champ.TicketsCount == 4 && LeaguesManager.instance.inited);

                var screen = controller.PushScreen<GSLotteryInfoScreen>();
                Until(() => !Field<GameObject>(screen, "loadingRoot").activeSelf);
                Assert.Equal("5.00%", Field<UILabel>(screen, "chancePercentLabel").text);
                Assert.Equal("40", Field<UILabel>(screen, "ticketPackPriceLabel").text);
                Assert.True(Field<GameObject>(screen, "pretendRoot").activeSelf);         // place 2 in a league: a winner

                Click(Field<UIButton>(screen, "ticketPackBuyButton"));
                Assert.Equal(5, settings.fund.premium, 3);
                Assert.Equal(14, champ.TicketsCount);
                Assert.False(screen.isCurrent);
                Until(() => { lock (added) return added.Count == 1; });
                Assert.Equal(10, added[0]);

                failTickets = true;
                controller.PushScreen<GSLotteryInfoScreen>();
                Click(Field<UIButton>(screen, "ticket1BuyButton"));
                Assert.Equal(0, settings.fund.premium, 3);
                Until(() => champ.TicketsCount == 0);
                Assert.Equal(new[] { 10, 1 }, added);
                Assert.Null(server.Error);
            }
            finally
            {
                UpgradeData2.boosterData = oldBooster; UpgradeData2.share = oldShare; UpgradeData2.parts = oldParts; UpgradeData2.quota = oldQuota;
            }
        }
    }

    // Job 31: an underground tournament needs a server ticket: with none, StartNewTournament starts nothing
    // and asks nothing of the servers.
    [Fact]
    public void UndergroundTournamentWithoutTicketDoesNotStart()
    {
        SignedIn();
        using (var gt = TournamentServer())
        using (var server = ChampionshipServer())
        {
            server.On<ChampionshipService.championshipTicketsStatus_args>("championshipTicketsStatus", a => new ChampionshipService.championshipTicketsStatus_result
            {
                Success = new ChampionshipTicketsStatusResponse { RequestResult = true, TicketsCount = 0, NextTicketTTL = 60000 }
            });
            var champ = OnlineWorld(gt, server);
            Until(() => server.Count("championshipTicketsStatus") == 1 && LeaguesManager.instance.inited);
            var data = PlayerLoop.CreatePrefab("Underground_1").AddComponent<TournamentData>();

            Assert.Null(Tournament.StartNewTournament(data, null, false));
            Assert.Null(Tournament.current);
            PlayerLoop.Run(10);
            Assert.Equal(0, server.Count("enterChampionship"));
            Assert.Equal(0, gt.Count("startNewStage"));
        }
    }
}
