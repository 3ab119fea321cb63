using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using com.cyrevex.dragracing.protocol.championship;
using com.selsario.services;
using Soomla.Store;
using Soomla;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using static TestGame;

public class BootTests
{
    // ---------- set-up shared by these tests ----------

    // A new player in an empty world; the static state of the loading and connecting path (queue, flags, prefab
    // cache) is as at the program's start.
    static Settings NewGame()
    {
        AfterQuit();
        var settings = TestGame.NewPlayer();
        LoadingScreen.loadingQueue.Clear();
        LoadingScreen.onLoadFinish = null;
        typeof(LoadingScreen).GetProperty("loadingInProgress").SetValue(null, false);
        foreach (var flag in new[] { "_isTryConnectingToServer", "_forceLoadConnectToServerScreen" })
            typeof(LoadingScreen).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        foreach (var flag in new[] { "_showErrorDisconnectAsap", "_needShowingConfirmEmailScreen" })
            typeof(GSServerConnectionSceneManager).GetField(flag, BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, false);
        GSServerConnectionSceneManager.StopTrackDisconnect();
        ClearScreenCache();
        SceneManager.sceneBuilders.Clear();
        return settings;
    }

    // Job 1: the Intro scene's script moves on to the Start scene through the loading screen, which then goes away.
    [Fact]
    public void IntroLoadsStartSceneThroughLoadingScreen()
    {
        NewGame();
        int startBuilt = 0;
        SceneManager.sceneBuilders["Start"] = () => startBuilt++;

        new GameObject("Intro").AddComponent<Intro>();
        Assert.True(PlayerLoop.RunUntil(() => SceneManager.GetActiveScene().name == "Start" && !LoadingScreen.loadingInProgress, 300));
        PlayerLoop.Run(5);
        Assert.Equal(1, startBuilt);
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingScreen>());
    }

    // Job 1, asset-bundle builds: the boot loader asks for the Start scene's bundles; while one is missing it shows
    // the error with a Retry button; once the bundles are there, Retry loads them and the Start scene follows.
    [Fact]
    public void BundleBootRetriesUntilBundlesLoadThenStarts()
    {
        NewGame();
        var required = new[] { "resources_shared.bundle", "resources_common0.bundle", "scenes_common.bundle", "scenes_tutorial.bundle" };
        foreach (var bundle in required) File.Delete(Path.Combine(Application.streamingAssetsPath, bundle));
        new GameObject("AssetBundleLoader").AddComponent<AssetBundleLoader>();
        var boot = new GameObject("ODRLoader");
        boot.SetActive(false);
        var loader = TestGame.Fill(boot.AddComponent<ODRLoader>());
        boot.SetActive(true);
        int startBuilt = 0;
        SceneManager.sceneBuilders["Start"] = () => startBuilt++;

        PlayerLoop.Run(10);
        Assert.True(Get<GameObject>(loader, "errorRoot").activeSelf);
        Assert.Equal("Bundle not found: resources_shared.bundle", Get<UILabel>(loader, "msgTxt").text);
        Assert.Equal(0, startBuilt);

        foreach (var bundle in required) File.WriteAllBytes(Path.Combine(Application.streamingAssetsPath, bundle), new byte[] { 1 });
        Get<UIButton>(loader, "retryBtn").SendMessage("OnClick");
        PlayerLoop.Run(10);
        Assert.Equal(1, startBuilt);
        Assert.Equal("Start", SceneManager.GetActiveScene().name);
        Assert.Equal(1f, Get<UIProgressBar>(loader, "progressBar").value);
        Assert.True(AssetBundleLoader.instance.IsLoaded("scenes_tutorial.bundle"));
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
        new GameObject("camera").AddComponent<Camera>().transform.parent = comics.transform;   // a shown phrase turns on the camera's parts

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

    // Job 2, checks: loads asked for while one runs are queued behind it and done in order by the same loading
    // screen; a second loading screen starting meanwhile is refused.
    [Fact]
    public void LoadsAskedDuringALoadAreQueuedAndASecondScreenRefused()
    {
        NewGame();
        var loaded = new List<string>();
        foreach (var name in new[] { "Garage", "Drag1" }) SceneManager.sceneBuilders[name] = () => loaded.Add(name);

        ActionButton.LoadGarage();
        PlayerLoop.Step();
        ActionButton.LoadScene("Drag1");
        Assert.True(LoadingScreen.loadingInProgress);
        Assert.False(LoadingScreen.LoadingPermitted("second loading screen"));
        Assert.Single(UnityEngine.Object.FindObjectsOfType<LoadingScreen>());

        Assert.True(PlayerLoop.RunUntil(() => loaded.Count == 2 && !LoadingScreen.loadingInProgress, 600));
        PlayerLoop.Run(15);
        Assert.Equal(new[] { "Garage", "Drag1" }, loaded);
        Assert.Equal("Drag1", SceneManager.GetActiveScene().name);
        Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingScreen>());
    }


    static T Find<T>(Component root, string name) where T : Component
    {
        foreach (var c in root.GetComponentsInChildren<T>(true)) if (c.name == name) return c;
        return null;
    }

    // ---------- the Jc services (login, jackpot, save) on one loopback double ----------

    // Answers each binary-protocol call on any number of connections with answer(name, protocol) (which reads the
    // call's args and returns the result struct, or throws to hang up) and records the call names in order.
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
                    TBase result;
                    try { result = answer(msg.Name, prot); } catch (Exception) { return; } // hangs up
                    prot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Reply, msg.SeqID));
                    result.Write(prot);
                    prot.WriteMessageEnd();
                    prot.Transport.Flush();
                }
            }
        }

        public string[] CallsSoFar() { lock (Calls) return Calls.ToArray(); }

        // Ping threads stop and the connection closes before the double goes; the server time the logins set is
        // forgotten (the next program run starts on the device clock).
        public void Dispose()
        {
            JcLoginServiceWorker.LogOut();
            listener.Stop();
            typeof(UnbiasedTime).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        }
    }

    static T Args<T>(TProtocol prot) where T : TBase, new()
    {
        var args = new T();
        args.Read(prot);
        prot.ReadMessageEnd();
        return args;
    }

    // The shipped JCServices settings point at the double; the player has no stored login (first start).
    static void UseServices(Services services)
    {
        foreach (var name in new[] { "JcLoginServiceSettings", "JcJackpotServiceSettings", "JcSaveServiceSettings" })
            Set(Resources.Load("JCServices/" + name), "productionServerPort", services.Port);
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

    // Job 3: on the first start there is no account: the generated temporary login is refused, so the game registers
    // it (salted password hash, client version), keeps the access token and UUID, pings, gets the jackpot with the
    // token, pulls the cloud save (empty, so the local profile is pushed) and activates the Career.
    [Fact]
    public void FirstStartCreatesTemporaryAccountAndConnects()
    {
        NewGame();
        LoginService.Registration_args registration = null;
        string jackpotToken = null;
        using (var services = new Services((call, prot) =>
        {
            switch (call)
            {
                case "Login":
                    Args<LoginService.Login_args>(prot);
                    return new LoginService.Login_result { Success = new LoginServiceResponse(LoginServiceResult.NotCorrectUserNameOrPassword, true) };
                case "Registration":
                    registration = Args<LoginService.Registration_args>(prot);
                    return new LoginService.Registration_result { Success = new LoginServiceResponse(LoginServiceResult.Success, true) { AccessToken = "t", UUID = "u" } };
                case "GetJackpotInfo":
                    jackpotToken = Args<JackpotService.GetJackpotInfo_args>(prot).AccessToken;
                    return new JackpotService.GetJackpotInfo_result { Success = new JackpotServiceInfoResponse { Result = JackpotServiceResult.Success, JackpotStartValue = 1000, JackpotPerday = 240, JackpotEndValue = 5000 } };
            }
            return AnswerJackpotAndSave(call, prot);
        }))
        {
            UseServices(services);
            var manager = BuildConnectScene().GetComponent<GSServerConnectionSceneManager>();
            Assert.True(Wait(() => Get<GameObject>(manager, "_careerGameObject")?.activeSelf == true));
            Assert.True(Wait(() => services.CallsSoFar().Contains("PingV2")), "pinged");

            Assert.Equal(new[] { "Login", "Registration", "GetJackpotInfo", "PullSaveData", "PushSaveData" }, services.CallsSoFar().Where(c => c != "PingV2"));
            var login = JcConnectionHelper.JcLogin;
            Assert.EndsWith("@fake.nns", login.Login);
            Assert.Equal(login.Login, KeyValueStorage.GetValue("JcConnectionHelper.Login"));
            Assert.Equal((login.Login, JcConnectionHelper.ComputeHash(login.Password), JcLoginServiceSettings.ProductionClientVersion),
                (registration.UserName, registration.PasswordHash, registration.ClientVersion));
            Assert.Equal(("t", "u"), (jackpotToken, JcConnectionHelper.JcUUID));
            Assert.True(JcConnectionHelper.IsConnected(), "connected");
        }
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

    // Job 4: the keep-alive ping runs on the login connection. When the server drops it, the player in the garage gets
    // the disconnect screen, whose Retry reloads ConnectToServer and logs in again; a later ping answered BANNED
    // disconnects again and shows the ban screen with the server's reason.
    [Fact]
    public void LostPingOffersReconnectAndBannedPingShowsBan()
    {
        NewGame();
        int pings = 0;
        var login = LoginAnswers(new LoginServiceResponse(LoginServiceResult.Success, true) { AccessToken = "t", UUID = "u" });
        using (var services = new Services((call, prot) =>
        {
            if (call != "PingV2") return login(call, prot);
            Args<LoginService.PingV2_args>(prot);
            if (++pings == 2) throw new System.IO.IOException("server gone");
            return new LoginService.PingV2_result { Success = new PingResponse(pings == 1 ? PingResult.SUCCESS : PingResult.BANNED) { BanInfo = new BanInfo { BanDescription = "cheating" } } };
        }))
        {
            UseServices(services);
            var banned = Type.GetType("GSBannedScreen, Assembly-CSharp");
            int connectScenes = 0;
            SceneManager.sceneBuilders["ConnectToServer"] = () => { connectScenes++; BuildConnectScene(); };
            SceneManager.sceneBuilders["Garage"] = () => Ui();
            var manager = BuildConnectScene().GetComponent<GSServerConnectionSceneManager>();
            Assert.True(Wait(() => Get<GameObject>(manager, "_careerGameObject")?.activeSelf == true));
            SceneManager.LoadScene("Garage");

            Assert.True(Wait(() => ScreenController.instance.current is GSDisconnectScreen));
            Assert.False(JcConnectionHelper.IsConnected());
            PlayerLoop.Step();
            Get<UIButton>(ScreenController.instance.current, "buttonRetry").SendMessage("OnClick");
            Assert.True(Wait(() => connectScenes == 1 && JcConnectionHelper.IsConnected()));
            Assert.Equal("ConnectToServer", SceneManager.GetActiveScene().name);
            Assert.Equal(2, services.CallsSoFar().Count(c => c == "Login"));

            Assert.True(Wait(() => ScreenController.instance.current?.GetType() == banned));
            Assert.False(JcConnectionHelper.IsConnected());
            Assert.Equal("cheating", JcConnectionHelper.BanInfo.BanDescription);
        }
    }

    // Jobs 3 and 30: with the login server not listening, the start's login fails and shows the connection error;
    // the clock stays on the device's time (the failed answer carries no server time), so the stored gas keeps its
    // amount.
    [Fact]
    public void FailedLoginKeepsTheClockAndTheStoredGas()
    {
        var settings = NewGame();
        settings.profile.Inventory.Gas = 5;
        settings.SetTimeStamp();
        var gas = InfoCarData.instance.gasData.GetAmountInt();
        using (var services = new Services(null))
            UseServices(services);                                   // the port it listened on is closed again
        BuildConnectScene();
        Assert.True(Wait(() => ScreenController.instance.current is GSConnectionErrorScreen));
        Assert.InRange(UnbiasedTime.Instance.Now(), DateTime.Now.AddMinutes(-1), DateTime.Now.AddMinutes(1));
        Assert.Equal(gas, InfoCarData.instance.gasData.GetAmountInt());
    }

    // Presses a key in the frame after it is asked, before the screens' scripts update (it is made before them).
    sealed class Keyboard : MonoBehaviour
    {
        public KeyCode? press;
        void Update() { if (press != null) Input.SetKey(press.Value, true); press = null; }
    }

    // A screen prefab whose back button (with its collider) pops the screen and answers the Escape key.
    static void BackScreenPrefab(string name)
    {
        var prefab = PlayerLoop.CreatePrefab(name);
        prefab.AddComponent<IScreen>();
        var back = new GameObject("back");
        back.transform.parent = prefab.transform;
        back.AddComponent<BoxCollider>();
        back.AddComponent<ActionButton>().action = ActionButton.Action.PopScreen;
        back.AddComponent<BackButton>().button = back.AddComponent<UIButton>();
        Resources.Register(name, prefab);
    }

    static ActionButton Button(ActionButton.Action action, string argument = null)
    {
        var button = new GameObject(action.ToString()).AddComponent<ActionButton>();
        button.action = action;
        button.actionArgument = argument;
        return button;
    }

    // Job 14: action buttons push a screen (hiding the one below), push a popup over it (which stays visible but
    // takes the input), pop, and replace the top screen; Escape clicks the back button of the screen that has the
    // input only; a URL opens on press; quit stops the player.
    [Fact]
    public void ActionButtonsAndBackKeyWorkTheScreenStack()
    {
        NewGame();
        var keyboard = new GameObject("keyboard").AddComponent<Keyboard>();
        foreach (var name in new[] { "Main", "Shop", "Popup", "Options" }) BackScreenPrefab(name);
        var ui = Ui();
        PlayerLoop.Step();
        ui.SelectScreen("Main");
        var push = Button(ActionButton.Action.PushScreen, "Shop");
        var popup = Button(ActionButton.Action.PushPopup, "Popup");
        var replace = Button(ActionButton.Action.PopAndPushScreen, "Options");
        var url = Button(ActionButton.Action.OpenURL, "https://links.example/more-games");
        var quit = Button(ActionButton.Action.ApplicationQuit);
        PlayerLoop.Step();
        Func<string, bool> visible = name => ui.GetScreenByName(name).gameObject.activeSelf;

        push.SendMessage("OnClick");
        popup.SendMessage("OnClick");
        Assert.Equal(new[] { "Main", "Shop", "Popup" }, Stack(ui));
        Assert.False(visible("Main"));
        Assert.True(visible("Shop") && visible("Popup"));
        PlayerLoop.Step();

        keyboard.press = KeyCode.Escape;
        PlayerLoop.Step();
        Assert.Equal(new[] { "Main", "Shop" }, Stack(ui));
        Assert.False(visible("Popup"));

        replace.SendMessage("OnClick");
        Assert.Equal(new[] { "Main", "Options" }, Stack(ui));
        PlayerLoop.Step();
        keyboard.press = KeyCode.Escape;
        PlayerLoop.Step();
        Assert.Equal(new[] { "Main" }, Stack(ui));
        Assert.True(visible("Main"));

        int opened = Application.openedURLs.Count;
        url.SendMessage("OnClick");
        Assert.Equal(opened, Application.openedURLs.Count);
        url.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
        Assert.Equal("https://links.example/more-games", Assert.Single(Application.openedURLs.Skip(opened)));
        try
        {
            quit.SendMessage("OnClick");
            Assert.True(PlayerLoop.quitRequested);
        }
        finally { AfterQuit(); }
    }

    // A quit leaves Settings refusing to make a new instance; the next run of the program starts without that.
    static void AfterQuit() => typeof(Settings).GetProperty("Exiting").SetValue(null, false);

    static string[] Stack(ScreenController ui)
    {
        var stack = Get<List<IScreen>>(ui, "screenStack");
        return stack.Select(s => s.name).ToArray();
    }

    // The player connected with a temporary account is in the garage (after the Career loaded it).
    static void ConnectAndGoToGarage(Services services)
    {
        UseServices(services);
        SceneManager.sceneBuilders["ConnectToServer"] = () => BuildConnectScene();
        SceneManager.sceneBuilders["Garage"] = () => Ui();
        var manager = BuildConnectScene().GetComponent<GSServerConnectionSceneManager>();
        Assert.True(Wait(() => Get<GameObject>(manager, "_careerGameObject")?.activeSelf == true));
        SceneManager.LoadScene("Garage");
        PlayerLoop.Step();
    }

    // Job 5: from the options, the player confirms the warning and signs in with an email account; the game logs in
    // with it, keeps it as the stored login and reloads ConnectToServer, which connects with that account.
    [Fact]
    public void SwitchAccountSignsInWithEmailAndReconnects()
    {
        NewGame();
        var logins = new List<string>();
        using (var services = new Services((call, prot) =>
        {
            if (call != "Login") return AnswerJackpotAndSave(call, prot);
            var args = Args<LoginService.Login_args>(prot);
            lock (logins) logins.Add(args.UserName);
            bool known = args.UserName.EndsWith("@fake.nns") || args.UserName == "racer@example.com" && args.PasswordHash == JcConnectionHelper.ComputeHash("secret1");
            return new LoginService.Login_result { Success = new LoginServiceResponse(known ? LoginServiceResult.Success : LoginServiceResult.NotCorrectUserNameOrPassword, true) { AccessToken = "t-" + args.UserName, UUID = "u-" + args.UserName } };
        }))
        {
            ConnectAndGoToGarage(services);
            var options = ScreenController.instance.PushScreen<GSOptionsScreen>();
            PlayerLoop.Step();
            Assert.Equal("ВРЕМЕННЫЙ", Get<UILabel>(options, "AccountNameLabel").text);   // the account tab names the temporary account

            options.OnButtonAccountChangeClick();
            PlayerLoop.Step();
            Click(Assert.IsType<DialogBox>(ScreenController.instance.current), "_doneButton");
            var change = Assert.IsType<GSChangeAccountScreen>(ScreenController.instance.current);
            Assert.Equal(GSChangeAccountScreenMode.ChangeAccount, GSChangeAccountScreen.currentMode);
            Get<UIInput>(change, "EmailInputField").value = "racer@example.com";
            Get<UIInput>(change, "PasswordInputField").value = "secret1";
            Click(change, "ButtonDone");

            Assert.True(Wait(() => SceneManager.GetActiveScene().name == "ConnectToServer" && JcConnectionHelper.IsConnected() && !LoadingScreen.loadingInProgress));
            Assert.Equal("racer@example.com", KeyValueStorage.GetValue("JcConnectionHelper.Login"));
            Assert.Equal(new[] { "racer@example.com", "racer@example.com" }, logins.Skip(1));
            Assert.Equal("u-racer@example.com", JcConnectionHelper.JcUUID);
        }
    }

    // The championship server double: Thrift compact calls posted over HTTP to 127.0.0.1, answered like Services.
    sealed class ChampionshipServer : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        public readonly string Url;

        public ChampionshipServer(Func<string, TProtocol, TBase> answer)
        {
            Url = LoopbackUrl("/championship/");
            http.Prefixes.Add(Url);
            http.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext context;
                    try { context = http.GetContext(); } catch (Exception) { return; }
                    var output = new MemoryStream();
                    var prot = new TCompactProtocol(new TStreamTransport(context.Request.InputStream, output));
                    try
                    {
                        var msg = prot.ReadMessageBegin();
                        var result = answer(msg.Name, prot);
                        prot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Reply, msg.SeqID));
                        result.Write(prot);
                        prot.WriteMessageEnd();
                        context.Response.OutputStream.Write(output.ToArray(), 0, (int)output.Length);
                    }
                    catch (Exception) { context.Response.Abort(); } // hangs up (also when the double closed meanwhile)
                    context.Response.Close();
                }
            }) { IsBackground = true }.Start();
        }

        public void Dispose() => http.Close();
    }

    // Job 6: the player creates an email account: the email is reserved, a new account is registered under a fresh
    // temporary login, the championship server is asked to mail the confirmation, the reservation is released and the
    // game reconnects showing the confirm-mail screen (the email, and a button that opens its mail site); when a ping
    // reports the email confirmed, the game switches to the email login and shows that registration is complete.
    [Fact]
    public void NewEmailAccountIsConfirmedThroughPing()
    {
        NewGame();
        var calls = new List<TBase>();
        bool confirmed = false, rejected = true;
        using (var champ = new ChampionshipServer((call, prot) =>
        {
            if (call != "sendLoginToConfirm") throw new NotSupportedException(call);
            var args = Args<ChampionshipService.sendLoginToConfirm_args>(prot);
            lock (calls) calls.Add(args.Request);
            return new ChampionshipService.sendLoginToConfirm_result { Success = new SendLoginToConfirmResponse { Result = SendLoginToConfirmResult.SUCCESS } };
        }))
        using (var services = new Services((call, prot) =>
        {
            TBase args = null;
            switch (call)
            {
                case "Login": args = Args<LoginService.Login_args>(prot); break;
                case "Registration": args = Args<LoginService.Registration_args>(prot); break;
                case "ReserveUserName": args = Args<LoginService.ReserveUserName_args>(prot); break;
                case "ReleaseUserName": args = Args<LoginService.ReleaseUserName_args>(prot); break;
                case "PingV2":
                    Args<LoginService.PingV2_args>(prot);
                    return new LoginService.PingV2_result { Success = confirmed ? new PingResponse(PingResult.USE_CONFIRM_LOGIN) { ConfirmedLogin = "racer@example.com", ConfirmedNickName = "Racer" } : new PingResponse(PingResult.SUCCESS) };
                default: return AnswerJackpotAndSave(call, prot);
            }
            lock (calls) calls.Add(args);
            var response = new LoginServiceResponse(call == "Registration" && rejected ? LoginServiceResult.Fail : LoginServiceResult.Success, false) { AccessToken = "t", UUID = "u" };
            var result = (TBase)Activator.CreateInstance(typeof(LoginService).GetNestedType(call + "_result"));
            result.GetType().GetProperty("Success").SetValue(result, response);
            return result;
        }))
        {
            ConnectAndGoToGarage(services);
            var firstLogin = JcConnectionHelper.JcLogin.Login;
            new GameObject("Championship").AddComponent<Championship>().productionAddr = champ.Url;
            GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.CreateNewAccount);
            var screen = ScreenController.instance.PushScreen<GSChangeAccountScreen>();
            Get<UIInput>(screen, "EmailInputField").value = "racer@example.com";
            Get<UIInput>(screen, "NickNameInputField").value = "Racer";
            Get<UIInput>(screen, "PasswordInputField").value = "secret12";
            Get<UIInput>(screen, "PasswordConfirmInputField").value = "secret12";
            Click(screen, "ButtonDone");                                 // the server refuses the registration
            Assert.True(Wait(() => calls.Count(c => c is LoginService.Registration_args) == 1));
            Assert.True(Wait(() => JcConnectionHelper.JcLogin.Login == firstLogin));   // the account in use is kept
            rejected = false;
            lock (calls) calls.Clear();
            Click(screen, "ButtonDone");

            Assert.True(Wait(() => ScreenController.instance?.current is GSConfirmMailScreen));
            var mailScreen = ScreenController.instance.current;
            Assert.Equal("racer@example.com", mailScreen.transform.Find("email").GetComponent<UILabel>().text);
            mailScreen.transform.Find("openMail").SendMessage("OnClick");
            Assert.Equal("http://www.example.com", Application.openedURLs.Last());
            var hash = JcConnectionHelper.ComputeHash("secret12");
            TBase[] sent;
            lock (calls) sent = calls.ToArray();
            var reserve = Assert.IsType<LoginService.ReserveUserName_args>(sent[0]);
            Assert.Equal(("racer@example.com", hash), (reserve.UserName, reserve.PasswordHash));
            var registration = Assert.IsType<LoginService.Registration_args>(sent[1]);
            Assert.EndsWith("@fake.nns", registration.UserName);
            Assert.NotEqual(firstLogin, registration.UserName);
            Assert.Equal("Racer", registration.NickName);
            var mail = Assert.IsType<SendLoginToConfirmRequest>(sent[2]);
            Assert.Equal((registration.UserName, "racer@example.com", hash, "Racer"), (mail.TempLogin, mail.Login, mail.LoginPassHash, mail.UserName));
            Assert.Equal("racer@example.com", Assert.IsType<LoginService.ReleaseUserName_args>(sent[3]).UserName);
            Assert.Equal(registration.UserName, Assert.IsType<LoginService.Login_args>(sent[4]).UserName);
            Assert.Equal("racer@example.com", JcConnectionHelper.JcLogin.GetLastAddedLoginToCofirm());

            confirmed = true;
            Assert.True(Wait(() => ScreenController.instance.current is GSRegistrationCompleteScreen));
            Assert.False(ScreenController.instance.ScreenInStack<GSConfirmMailScreen>());
            Assert.Equal("racer@example.com", KeyValueStorage.GetValue("JcConnectionHelper.Login"));
            Assert.Equal("secret12", KeyValueStorage.GetValue("JcConnectionHelper.Pass"));
        }
    }

    // Job 5, checks: a wrong password leaves the player on the screen with the error; Cancel logs the previous
    // account back in and closes the screen only if the server's last save is the one this game uploaded (same MD5);
    // otherwise ConnectToServer reloads.
    [Fact]
    public void CancelledSwitchKeepsAccountOnlyIfServerSaveIsOurs()
    {
        NewGame();
        string serverMd5 = null;
        using (var services = new Services((call, prot) =>
        {
            switch (call)
            {
                case "Login":
                    var args = Args<LoginService.Login_args>(prot);
                    var ok = args.UserName.EndsWith("@fake.nns") ? LoginServiceResult.Success : LoginServiceResult.NotCorrectUserNameOrPassword;
                    return new LoginService.Login_result { Success = new LoginServiceResponse(ok, true) { AccessToken = "t", UUID = "u" } };
                case "GetMD5LastSave":
                    Args<SaveService.GetMD5LastSave_args>(prot);
                    return new SaveService.GetMD5LastSave_result { Success = new GetMD5Response { Result = SaveServiceResult.Success, MD5 = serverMd5 } };
            }
            return AnswerJackpotAndSave(call, prot);
        }))
        {
            ConnectAndGoToGarage(services);
            int reloads = 0;
            SceneManager.sceneBuilders["ConnectToServer"] = () => { reloads++; BuildConnectScene(); };
            foreach (var ours in new[] { true, false })
            {
                serverMd5 = ours ? GSGroupSaveUploader.SubmitedMD5Cache : "another device's save";
                GSChangeAccountScreen.Setup(GSChangeAccountScreenMode.ChangeAccount);
                var screen = ScreenController.instance.PushScreen<GSChangeAccountScreen>();
                PlayerLoop.Step();
                Get<UIInput>(screen, "EmailInputField").value = "racer@example.com";
                Get<UIInput>(screen, "PasswordInputField").value = "wrong1";
                var warning = Get<UILabel>(screen, "WarningLabel");
                Assert.False(warning.gameObject.activeSelf);
                Click(screen, "ButtonDone");
                Assert.True(Wait(() => warning.gameObject.activeSelf));
                Assert.Equal("INCORRECT EMAIL ADDRESS OR PASSWORD", warning.text);
                Assert.False(JcConnectionHelper.IsConnected());

                Click(screen, "ButtonCancel");
                Assert.True(Wait(() => services.CallsSoFar().Count(c => c == "GetMD5LastSave") == (ours ? 1 : 2)), "md5 " + ours);
                Assert.True(Wait(() => ours ? !ScreenController.instance.ScreenInStack<GSChangeAccountScreen>() : reloads == 1 && JcConnectionHelper.IsConnected()), "closed " + ours);
                Assert.Equal(ours ? "Garage" : "ConnectToServer", SceneManager.GetActiveScene().name);
            }
        }
    }

    // ---------- the operator's decisions, typed into the game-server stand-in ----------

    // Lines typed into the stand-in, read as it reads its standard input.
    static void TypeIn(params string[] lines) => GameServers.Operator.Read(new StringReader(string.Join("\n", lines)));

    // The scene object the stand-in's support address is set in (SessionInfo), in the inspector.
    static void SceneObjects()
    {
        var session = new GameObject("SessionInfo");
        session.SetActive(false);
        Set(session.AddComponent<SessionInfo>(), "serviceAddr", "127.0.0.1");
        Set(session.GetComponent<SessionInfo>(), "servicePort", ServerPorts[3]);
        session.SetActive(true);
    }

    // The game started against the stand-in: ConnectToServer (with SessionInfo) connects, then the player is in the
    // garage.
    static void StartGame()
    {
        SceneManager.sceneBuilders["Garage"] = () =>
        {
            var ui = Ui();
            SceneObjects();
            ui.SelectScreen(ScreenController.GetName<GarageMenu>());
        };
        var manager = BuildConnectScene().GetComponent<GSServerConnectionSceneManager>();
        SceneObjects();
        Assert.True(Wait(() => Get<GameObject>(manager, "_careerGameObject")?.activeSelf == true), "connected");
        SceneManager.LoadScene("Garage");
        PlayerLoop.Step();
    }

    // The player quits and starts the game again: the program's statics as at its start; the saved profile and the
    // stored login are kept.
    static void Quit()
    {
        Settings.Instance.SaveProfile();
        var profile = File.ReadAllBytes(Settings.ProfilePath);
        JcLoginServiceWorker.LogOut();
        NewGame();
        File.WriteAllBytes(Settings.ProfilePath, profile);
        UnityEngine.Object.DestroyImmediate(Settings.WeakInstance);          // the next Settings reads the saved profile
        JcConnectionHelper.InGamePopup = null;
        typeof(GiftManager).GetField("gift", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        typeof(UnbiasedTime).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        Tournament.ResetData();
    }

    // Job 3, as the operator decides: once the player's login is banned, the next start's login shows the ban screen
    // with the reason; once the lowest client version accepted is above the game's, a start gets the update message,
    // whose button opens the market.
    [Fact]
    public void OperatorBansALoginAndRefusesOldClients()
    {
        NewGame();
        StartServers();
        var banned = Type.GetType("GSBannedScreen, Assembly-CSharp");
        StartGame();
        var login = JcConnectionHelper.JcLogin.Login;

        TypeIn("ban " + login + " cheating in races");
        Quit();
        BuildConnectScene();
        Assert.True(Wait(() => ScreenController.instance.current?.GetType() == banned), "banned at login");
        Assert.Equal("cheating in races", Get<UILabel>(ScreenController.instance.current, "_banReasonLabel").text);
        Assert.False(JcConnectionHelper.IsConnected());

        TypeIn("version " + (JcLoginServiceSettings.ProductionClientVersion + 1));
        Quit();
        var scene = BuildConnectScene();
        Set(scene.GetComponent<GSServerConnectionSceneManager>(), "ClientVersionExpiredMsg", "Please update the game");
        Assert.True(Wait(() => ScreenController.instance.current is MsgBox && !LoadingScreen.loadingInProgress));
        Assert.Equal("Please update the game", ((MsgBox)ScreenController.instance.current).label.text);
        ((MsgBox)ScreenController.instance.current).button.SendMessage("OnClick");
        Assert.Equal("market://details?id=" + Application.identifier, Application.openedURLs.Last());
        Assert.False(JcConnectionHelper.IsConnected());
    }

    // Job 7, as the operator decides: a popup queued for the player's login comes with the next start's login
    // (GSMessageOnLogin) and holds the game until the player closes it. (The gift a login brings: MiscTests.)
    [Fact]
    public void OperatorsPopupAndGiftComeWithTheNextLogin()
    {
        NewGame();
        StartServers();
        StartGame();
        TypeIn("popup " + JcConnectionHelper.JcLogin.Login + " News|Double cash this weekend");
        Quit();

        var manager = BuildConnectScene().GetComponent<GSServerConnectionSceneManager>();
        Assert.True(Wait(() => ScreenController.instance.current is GSMessageOnLogin));
        PlayerLoop.Step();
        Assert.Equal("News", Get<UILabel>(ScreenController.instance.current, "_headerLabel").text);
        Assert.Equal("Double cash this weekend", Get<UILabel>(ScreenController.instance.current, "_bodyLabel").text);
        Assert.False(Get<GameObject>(manager, "_careerGameObject").activeSelf);
        ScreenController.instance.current.transform.Find("close").SendMessage("OnClick");
        Assert.True(Wait(() => Get<GameObject>(manager, "_careerGameObject").activeSelf));
    }

    // Job 53 against the stand-in: the WebGL store's loader gets the stand-in's payment page for the product and the
    // player; the pay popup refuses an empty e-mail, then opens the page with the e-mail as the customer's contact.
    [Fact]
    public void WebStoreOpensTheStandInsPaymentPage()
    {
        NewGame();
        StartServers();
        StartGame();
        var loader = new WebGlStoreLoader();
        SoomlaStoreWebGlLoaderResultBase<string> page = null;
        loader.GetStoreUrl("com.game.gold100", "p5", r => page = r);
        Assert.True(Wait(() => page != null));
        Assert.Null(page.ErrorMessage);
        Assert.Equal(GameServers.Server.HttpAddress + "/pay?product=com.game.gold100&player=" + JcConnectionHelper.JcUUID, page.Data);

        loader.OpenUrl(page.Data);
        var popup = Assert.IsType<ConfirmPayScreen>(ScreenController.instance.current);
        Get<UIInput>(popup, "_email").value = "";
        Get<UIButton>(popup, "_confirmButton").SendMessage("OnClick");
        Assert.True(Get<UILabel>(popup, "_errorLabel").enabled);
        Assert.Equal("Пожалуйста, введите ваш e-mail", Get<UILabel>(popup, "_errorLabel").text);
        Assert.Same(popup, ScreenController.instance.current);
        Get<UIInput>(popup, "_email").value = "racer@mail.example";
        Get<UIButton>(popup, "_confirmButton").SendMessage("OnClick");
        Assert.Equal(page.Data + "&customerContact=racer@mail.example", Application.openedURLs.Last());
        Assert.NotSame(popup, ScreenController.instance.current);
    }
}
