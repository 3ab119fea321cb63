using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using com.selsario.services;
using Soomla;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests
{
    // ---------- set-up shared by these tests ----------

    // A new player in an empty world; the loading path's static state (queue, flag, prefab cache) starts empty,
    // as at the program's start.
    static Settings NewGame()
    {
        var settings = TestGame.NewPlayer();
        LoadingScreen.loadingQueue.Clear();
        LoadingScreen.onLoadFinish = null;
        typeof(LoadingScreen).GetProperty("loadingInProgress").SetValue(null, false);
        ((Dictionary<string, GameObject>)typeof(ScreenController).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
        SceneManager.sceneBuilders.Clear();
        return settings;
    }

    // The "LoadingScreen2" prefab as the inspector sets it: a LoadingScreen with its "loading" widget.
    static void RegisterLoadingScreenPrefab()
    {
        var prefab = PlayerLoop.CreatePrefab("LoadingScreen2");
        var screen = prefab.AddComponent<LoadingScreen>();
        var loading = new GameObject("loading").AddComponent<UIWidget>();
        loading.transform.parent = prefab.transform;
        Set(screen, "loading", loading);
        Resources.Register("LoadingScreen2", prefab);
    }

    static void Set(object target, string field, object value)
    {
        var t = target.GetType();
        FieldInfo f = null;
        for (; f == null && t != null; t = t.BaseType) f = t.GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static);
        f.SetValue(target, value);
    }

    // Job 1: the Intro scene's script moves on to the Start scene through the loading screen, which then goes away.
    [Fact]
    public void IntroLoadsStartSceneThroughLoadingScreen()
    {
        NewGame();
        RegisterLoadingScreenPrefab();
        int startBuilt = 0;
        SceneManager.sceneBuilders["Start"] = () => startBuilt++;

        new GameObject("Intro").AddComponent<Intro>();
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Start" && !LoadingScreen.loadingInProgress, 300));
        PlayerLoop.Run(5);
        Assert.Equal(1, startBuilt);
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingScreen>());
    }

    // Job 2: a race button loads the level's scene under its comics screen; activation is held until the race button
    // is pressed, then the level's scene is shown and the screen goes away.
    [Fact]
    public void RaceButtonLoadsLevelUnderComicsUntilRacePressed()
    {
        var settings = NewGame();
        var comics = PlayerLoop.CreatePrefab("Comics");
        var screen = comics.AddComponent<LoadingScreen>();
        var loading = new GameObject("loading").AddComponent<UIWidget>();
        loading.transform.parent = comics.transform;
        var race = new GameObject("race").AddComponent<UIButton>();
        race.transform.parent = comics.transform;
        new GameObject("label").AddComponent<UILabel>().transform.parent = race.transform;
        var raceLabel = new GameObject("raceLabel").AddComponent<UILabel>();
        raceLabel.transform.parent = comics.transform;
        Set(screen, "loading", loading);
        Set(screen, "raceBtn", race);
        Set(screen, "raceLabel", raceLabel);

        var level = new GameObject("level_1").AddComponent<LevelData>();
        level.sceneName = "Drag1";
        level.raceTitle = "FIRST RACE";
        level.comics.screen = comics;
        level.comics.phrases.Add(new LevelData.Comics.Phrase { person = LevelData.Comics.PersonList.DaFly, text = "Go!" });
        settings.levelData = level;
        int built = 0;
        SceneManager.sceneBuilders["Drag1"] = () => built++;

        var button = new GameObject("RaceButton").AddComponent<ActionButton>();
        button.action = ActionButton.Action.LoadRace;
        PlayerLoop.Step();
        button.SendMessage("OnClick");

        PlayerLoop.Run(60);
        var shown = UnityEngine.Object.FindObjectOfType<LoadingScreen>();
        Assert.NotNull(shown);
        Assert.Equal("FIRST RACE", Find<UILabel>(shown, "raceLabel").text);
        var shownRace = Find<UIButton>(shown, "race");
        Assert.True(shownRace.gameObject.activeSelf);
        Assert.Equal("RACE", shownRace.GetComponentInChildren<UILabel>().text);
        Assert.Equal(0, built);
        Assert.True(LoadingScreen.loadingInProgress);

        shownRace.SendMessage("OnClick");
        Assert.True(PlayerLoop.RunUntil(() => !LoadingScreen.loadingInProgress, 60));
        PlayerLoop.Step();
        Assert.Equal("Drag1", SceneManager.GetActiveScene().name);
        Assert.Equal(1, built);
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingScreen>());
    }

    static T Get<T>(object target, string field) => (T)target.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(target);

    static T Find<T>(Component root, string name) where T : Component
    {
        foreach (var c in root.GetComponentsInChildren<T>(true)) if (c.name == name) return c;
        return null;
    }

    // ---------- the Jc services (login, jackpot, save) on one loopback double ----------

    // A self-signed certificate made for these tests: the services' settings must hold a base64 X.509 certificate.
    const string Certificate = "MIIBbjCCARWgAwIBAgIUUTzFyLqkt/lhTMzvnwd5xoywmiEwCgYIKoZIzj0EAwIwDDEKMAgGA1UEAwwBbDAgFw0yNjEyMTMxMTE2MDNaGA8yMTI2MTExOTExMTYwM1owDDEKMAgGA1UEAwwBbDBZMBMGByqGSM49AgEGCCqGSM49AwEHA0IABPvBC7eunHmY34HTM9uZSBhH2cZ4dcOQB3e2d4ADtpOELo3IhUrzvYdGQzNWjbVgawI7+XLQmGSIxSZeTVlxfmajUzBRMB0GA1UdDgQWBBTOgV2L1Nvbw31YxXw8z/xOn+IoazAfBgNVHSMEGDAWgBTOgV2L1Nvbw31YxXw8z/xOn+IoazAPBgNVHRMBAf8EBTADAQH/MAoGCCqGSM49BAMCA0cAMEQCIBqhv+RRupWLaDD9s+muCLAPQQoKxB0eHUDnsJXxsHsfAiAX4JXKdHNRhekf96x3+P+tYIz1o+Obz7wh1rDzUvKdnA==";

    // Answers each binary-protocol call on any number of connections with answer(name, protocol) (which reads the
    // call's args and returns the result struct) and records the call names in order.
    sealed class Services : IDisposable
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public readonly List<string> Calls = new List<string>();
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        public Services(Func<string, TProtocol, TBase> answer)
        {
            listener.Start();
            new Thread(() =>
            {
                while (true)
                {
                    TcpClient client;
                    try { client = listener.AcceptTcpClient(); } catch (Exception) { return; }
                    new Thread(() => Serve(client, answer)) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }

        void Serve(TcpClient client, Func<string, TProtocol, TBase> answer)
        {
            using (client)
            {
                var prot = new TBinaryProtocol(new TStreamTransport(client.GetStream(), client.GetStream()));
                while (true)
                {
                    TMessage msg;
                    try { msg = prot.ReadMessageBegin(); } catch (Exception) { return; }
                    lock (Calls) Calls.Add(msg.Name);
                    var result = answer(msg.Name, prot);
                    prot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Reply, msg.SeqID));
                    result.Write(prot);
                    prot.WriteMessageEnd();
                    prot.Transport.Flush();
                }
            }
        }

        public string[] CallsSoFar() { lock (Calls) return Calls.ToArray(); }

        // Ping threads stop and the connection closes before the double goes.
        public void Dispose() { JcLoginServiceWorker.LogOut(); listener.Stop(); }
    }

    // Plays frames until the condition holds, giving the service threads real time (at most 10 s).
    static bool Wait(Func<bool> condition)
    {
        var end = DateTime.Now.AddSeconds(10);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            PlayerLoop.Step();
            Thread.Sleep(1);
        }
        return true;
    }

    static T Args<T>(TProtocol prot) where T : TBase, new()
    {
        var args = new T();
        args.Read(prot);
        prot.ReadMessageEnd();
        return args;
    }

    // The JCServices settings assets point at the double; the player has no stored login (first start).
    static void UseServices(Services services)
    {
        foreach (var type in new[] { typeof(JcLoginServiceSettings), typeof(JcJackpotServiceSettings), typeof(JcSaveServiceSettings) })
        {
            var asset = ScriptableObject.CreateInstance(type);
            Set(asset, "productionServerUrl", "127.0.0.1");
            Set(asset, "productionServerPort", services.Port);
            type.GetField("RSAB64PublicKey")?.SetValue(asset, Certificate);
            Resources.Register("JCServices/" + type.Name, asset);
            type.GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
        Set(Resources.Load("JCServices/JcLoginServiceSettings"), "productionClientVersion", 42);
        // The managers keep the first address they read.
        foreach (var type in new[] { typeof(JcJackpotServiceManagerAbstract), typeof(JcSaveServiceManagerAbstract) })
            type.GetField("serverAddress", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        foreach (var key in new[] { "JcConnectionHelper.Login", "JcConnectionHelper.Pass", "JcConnectionHelper.LoginWithPassToConfirm" })
            KeyValueStorage.DeleteKeyValue(key);
        typeof(JcConnectionHelper).GetField("_jcLogin", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        JcConnectionHelper.InGamePopup = null;
    }

    // The jackpot and save calls of the start-up, answered with success and an empty cloud save.
    static TBase AnswerJackpotAndSave(string call, TProtocol prot)
    {
        switch (call)
        {
            case "GetJackpotInfo":
                Args<JackpotService.GetJackpotInfo_args>(prot);
                return new JackpotService.GetJackpotInfo_result { Success = new JackpotServiceInfoResponse { Result = JackpotServiceResult.Success, JackpotStartValue = 1000, JackpotPerday = 240, JackpotEndValue = 5000 } };
            case "PullSaveData":
                Args<SaveService.PullSaveData_args>(prot);
                return new SaveService.PullSaveData_result { Success = new PullSaveResponse { Result = SaveServiceResult.Success } };
            case "PushSaveData":
                Args<SaveService.PushSaveData_args>(prot);
                return new SaveService.PushSaveData_result { Success = SaveServiceResult.Success };
            case "PingV2":
                Args<LoginService.PingV2_args>(prot);
                return new LoginService.PingV2_result { Success = new PingResponse(PingResult.SUCCESS) };
        }
        throw new InvalidOperationException("unexpected call " + call);
    }

    // The ConnectToServer scene as the inspector sets it up: its UI (a lazy ScreenController) and the connection
    // manager with the Career prefab.
    static GameObject BuildConnectScene()
    {
        RegisterLoadingScreenPrefab();
        var career = PlayerLoop.CreatePrefab("Career");
        var ui = new GameObject("UI");
        ui.SetActive(false);
        var controller = ui.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        Set(controller, "_preloadList", new List<string>());
        ui.SetActive(true);
        var manager = new GameObject("ConnectToServer");
        manager.SetActive(false);
        Set(manager.AddComponent<GSServerConnectionSceneManager>(), "CareerPrefab", career);
        manager.SetActive(true);
        return manager;
    }

    // Job 3: on the first start there is no account: the generated temporary login is refused, so the game registers
    // it (salted password hash, client version, a nickname), keeps the access token and UUID, gets the jackpot, pulls
    // the cloud save (empty, so the local profile is pushed) and activates the Career.
    [Fact]
    public void FirstStartCreatesTemporaryAccountAndConnects()
    {
        NewGame();
        LoginService.Registration_args registered = null;
        string refusedLogin = null;
        using (var services = new Services((call, prot) =>
        {
            switch (call)
            {
                case "Login":
                    refusedLogin = Args<LoginService.Login_args>(prot).UserName;
                    return new LoginService.Login_result { Success = new LoginServiceResponse(LoginServiceResult.NotCorrectUserNameOrPassword, false) };
                case "Registration":
                    registered = Args<LoginService.Registration_args>(prot);
                    return new LoginService.Registration_result { Success = new LoginServiceResponse(LoginServiceResult.Success, false) { AccessToken = "token-7", UUID = "uuid-7", NickName = registered.NickName, ServerTimeStamp = 1700000000000L } };
            }
            return AnswerJackpotAndSave(call, prot);
        }))
        {
            UseServices(services);
            var scene = BuildConnectScene();
            var manager = scene.GetComponent<GSServerConnectionSceneManager>();
            Assert.True(Wait(() => Get<GameObject>(manager, "_careerGameObject")?.activeSelf == true));

            Assert.Equal(new[] { "Login", "Registration", "GetJackpotInfo", "PullSaveData", "PushSaveData" }, services.CallsSoFar().Where(c => c != "PingV2"));
            var login = JcConnectionHelper.JcLogin;
            Assert.EndsWith("@fake.nns", refusedLogin);
            Assert.Equal(refusedLogin, registered.UserName);
            Assert.Equal(JcConnectionHelper.ComputeHash(login.Password), registered.PasswordHash);
            Assert.Equal(42, registered.ClientVersion);
            Assert.Equal(refusedLogin, KeyValueStorage.GetValue("JcConnectionHelper.Login"));
            Assert.Equal("token-7", JcLoginServiceWorker.GetAccessToken());
            Assert.Equal("uuid-7", JcConnectionHelper.JcUUID);
            Assert.True(JcConnectionHelper.IsConnected(), "connected");
        }
    }

    // A screen prefab registered under its name, with every serialized widget/object field set to a child of the
    // prefab as the inspector sets them.
    static Component ScreenPrefab(Type type, string name)
    {
        var prefab = PlayerLoop.CreatePrefab(name);
        var screen = prefab.AddComponent(type);
        for (var t = type; t != typeof(IScreen); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly))
            {
                bool serialized = (f.IsPublic || f.IsDefined(typeof(SerializeField), false)) && !f.IsNotSerialized;
                bool widget = f.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(f.FieldType) && !f.FieldType.IsAbstract;
                if (!serialized || !widget || f.GetValue(screen) as UnityEngine.Object) continue;
                var child = new GameObject(f.Name);
                child.transform.parent = prefab.transform;
                f.SetValue(screen, f.FieldType == typeof(GameObject) ? (object)child : child.AddComponent(f.FieldType));
            }
        Resources.Register(name, prefab);
        return screen;
    }

    static Func<string, TProtocol, TBase> LoginAnswers(LoginServiceResponse response)
    {
        return (call, prot) =>
        {
            if (call != "Login") return AnswerJackpotAndSave(call, prot);
            Args<LoginService.Login_args>(prot);
            return new LoginService.Login_result { Success = response };
        };
    }

    // Job 7: a login answer carrying an in-game popup shows it (GSMessageOnLogin) once loading is over; the Career
    // starts only after the player closes it.
    [Fact]
    public void LoginMessageIsShownBeforeTheGameGoesOn()
    {
        NewGame();
        var popup = new InGamePopup { Header = "News", Body = "Double cash this weekend", Android = true };
        using (var services = new Services(LoginAnswers(new LoginServiceResponse(LoginServiceResult.Success, true) { AccessToken = "t", UUID = "u", InGamePopup = popup })))
        {
            UseServices(services);
            ScreenPrefab(typeof(GSMessageOnLogin), "TRICOLOR_message_on_login");
            var manager = BuildConnectScene().GetComponent<GSServerConnectionSceneManager>();
            Assert.True(Wait(() => ScreenController.instance.current is GSMessageOnLogin));
            PlayerLoop.Step();
            var shown = ScreenController.instance.current;
            Assert.Equal("News", Get<UILabel>(shown, "_headerLabel").text);
            Assert.Equal("Double cash this weekend", Get<UILabel>(shown, "_bodyLabel").text);
            PlayerLoop.Run(10);
            var career = Get<GameObject>(manager, "_careerGameObject");
            Assert.False(career.activeSelf);

            ScreenController.instance.PopScreen();
            Assert.True(Wait(() => career.activeSelf));
        }
    }

    // Job 3, refusals: a banned account gets the ban screen with the reason; an outdated client gets the update
    // message; neither goes on to the save or the Career.
    [Fact]
    public void BannedOrOutdatedLoginStopsWithItsScreen()
    {
        var banned = new LoginServiceResponse(LoginServiceResult.BANNED, true) { BanInfo = new BanInfo { BanDescription = "cheating", BanTerm = -1 } };
        var outdated = new LoginServiceResponse(LoginServiceResult.VersionExpired, false);
        foreach (var response in new[] { banned, outdated })
        {
            NewGame();
            using (var services = new Services(LoginAnswers(response)))
            {
                UseServices(services);
                var bannedScreen = ScreenPrefab(Type.GetType("GSBannedScreen, Assembly-CSharp"), "TRICOLOR_banned_popup");
                ScreenPrefab(typeof(MsgBox), "WarningPopup");
                var scene = BuildConnectScene();
                Set(scene.GetComponent<GSServerConnectionSceneManager>(), "ClientVersionExpiredMsg", "Please update the game");
                Assert.True(Wait(() => ScreenController.instance.current != null && !LoadingScreen.loadingInProgress));
                PlayerLoop.Run(10);

                var shown = ScreenController.instance.current;
                if (response == banned)
                {
                    Assert.Equal(bannedScreen.GetType(), shown.GetType());
                    Assert.Equal("cheating", Get<UILabel>(shown, "_banReasonLabel").text);
                }
                else
                    Assert.Equal("Please update the game", Assert.IsType<MsgBox>(shown).label.text);
                Assert.Equal(new[] { "Login" }, services.CallsSoFar());
                Assert.False(JcConnectionHelper.IsConnected());
            }
        }
    }

    // Job 4: the keep-alive ping runs on the login connection; when it answers BANNED in the garage, the player is
    // disconnected and gets the disconnect and ban screens; Retry reloads ConnectToServer, which logs in again.
    [Fact]
    public void BannedPingDisconnectsAndRetryConnectsAgain()
    {
        NewGame();
        int pings = 0;
        var login = LoginAnswers(new LoginServiceResponse(LoginServiceResult.Success, true) { AccessToken = "t", UUID = "u" });
        using (var services = new Services((call, prot) =>
        {
            if (call != "PingV2") return login(call, prot);
            Args<LoginService.PingV2_args>(prot);
            return new LoginService.PingV2_result { Success = new PingResponse(++pings == 1 ? PingResult.SUCCESS : PingResult.BANNED) { BanInfo = new BanInfo { BanDescription = "cheating" } } };
        }))
        {
            UseServices(services);
            var disconnect = (GSDisconnectScreen)ScreenPrefab(typeof(GSDisconnectScreen), "TRICOLOR_disconect_popup");
            ScreenPrefab(Type.GetType("GSBannedScreen, Assembly-CSharp"), "TRICOLOR_banned_popup");
            int connectScenes = 0;
            SceneManager.sceneBuilders["ConnectToServer"] = () => { connectScenes++; BuildConnectScene(); };
            SceneManager.sceneBuilders["Garage"] = () => new GameObject("UI").AddComponent<ScreenController>().lazyInitialization = true;
            BuildConnectScene();
            Assert.True(Wait(() => JcConnectionHelper.IsConnected() && !LoadingScreen.loadingInProgress));
            SceneManager.LoadScene("Garage");

            Assert.True(Wait(() => ScreenController.instance?.current?.GetType().Name == "GSBannedScreen"));
            Assert.False(JcConnectionHelper.IsConnected());
            Assert.True(ScreenController.instance.ScreenInStack<GSDisconnectScreen>());
            Assert.Equal("cheating", JcConnectionHelper.BanInfo.BanDescription);

            var retry = Get<UIButton>(ScreenController.instance.GetScreen<GSDisconnectScreen>(), "buttonRetry");
            retry.SendMessage("OnClick");
            Assert.True(Wait(() => connectScenes == 1 && JcConnectionHelper.IsConnected()));
            Assert.Equal("ConnectToServer", SceneManager.GetActiveScene().name);
            Assert.Equal(2, services.CallsSoFar().Count(c => c == "Login"));
        }
    }
}
