using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Threading;
using com.selsario.services;
using Soomla.Store;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>Shared set-up for the tests: the game's resources, its store currencies and a new player.</summary>
public static class TestGame
{
    /// <summary>The engine stand-in finds the game's Resources folders from where the tests run; when they run
    /// outside the repository it is told where they are.</summary>
    public static void UseRepositoryResources([CallerFilePath] string testFile = "")
    {
        if (Environment.GetEnvironmentVariable("UNITY_STUB_RESOURCES") != null)
            return;
        var root = Path.GetDirectoryName(Path.GetDirectoryName(testFile));
        var folders = Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories)
            .Where(d => !d.Contains("/bin/") && !d.Contains("/obj/"));
        Environment.SetEnvironmentVariable("UNITY_STUB_RESOURCES", string.Join(Path.PathSeparator.ToString(), folders));
    }

    /// <summary>An empty world, the store's currencies and a new player with no saved profile; the singletons that
    /// refuse to come back once destroyed (as at quit) are allowed again, as at the program's start.</summary>
    public static Settings NewPlayer()
    {
        UseRepositoryResources();
        PlayerLoop.Reset();
        Set(typeof(Fame), "enable", true);
        Set(typeof(Championship), "_exit", false);
        SoomlaStore.Initialize(() => false, new ShopDescription.StoreAssetsImpl(new VirtualCurrencyPack[0], new VirtualGood[0]), Settings.DeviceId, null, null);
        if (Settings.WeakInstance != null)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance);
        File.Delete(Settings.ProfilePath);
        return Settings.Instance;
    }

    /// <summary>A new player (compact_coupe) with the given gas and no money, in an empty world with the levels'
    /// difficulty ranges and the race scene "drag_city" (the count of its loads is given).</summary>
    public static int[] NewPlayer(float gas)
    {
        var settings = NewPlayer();
        Championship.Instance.productionAddr = "http://127.0.0.1:9/championship";   // money spent is reported there
        Money.ResetBalance(0, 0, 0, 0);
        settings.profile.Inventory.Gas = gas;
        settings.SetTimeStamp();
        new GameObject("LevelDataCommon").AddComponent<LevelDataCommon>();
        var built = new int[1];
        SceneManager.sceneBuilders["drag_city"] = () => built[0]++;
        return built;
    }

    /// <summary>The game-server stand-in (stubs/Server) in this process on free ports of its own, its log kept; the
    /// shipped JCServices settings and the WebGL store settings the game loads point at it.</summary>
    public static StringWriter StartServers()
    {
        var probes = Enumerable.Range(0, GameServers.Server.DefaultPorts.Length).Select(_ => new TcpListener(IPAddress.Loopback, 0)).ToList();
        probes.ForEach(p => p.Start());
        var ports = probes.Select(p => ((IPEndPoint)p.LocalEndpoint).Port).ToArray();
        probes.ForEach(p => p.Stop());
        var log = new StringWriter();
        GameServers.Server.Log = log;
        GameServers.Server.Start(ports);
        ServerPorts = ports;
        var names = new[] { "JcLoginServiceSettings", "JcJackpotServiceSettings", "JcSaveServiceSettings" };
        for (int i = 0; i < names.Length; i++)
            Set(Resources.Load("JCServices/" + names[i]), "productionServerPort", ports[i]);
        foreach (var manager in new[] { typeof(JcJackpotServiceManagerAbstract), typeof(JcSaveServiceManagerAbstract) })
            Set(manager, "serverAddress", null);                    // they keep the first address they read
        Set(WebGlServerSettings.Instance, "productionAddr", GameServers.Server.HttpAddress + "/store");
        return log;
    }

    /// <summary>An HTTP address on 127.0.0.1 at a free port, with the path given.</summary>
    public static string LoopbackUrl(string path)
    {
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        var url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + path;
        probe.Stop();
        return url;
    }

    /// <summary>The ports of the stand-in that StartServers started: login, jackpot, save, support, analytics, HTTP.</summary>
    public static int[] ServerPorts;

    /// <summary>The stand-in started and the player signed up on it under the nickname, as the first start registers
    /// its account.</summary>
    public static void SignUp(string nick)
    {
        StartServers();
        var signedUp = LoginServiceResult.Fail;
        CoroutineStarter.StartCoroutine(JcConnectionHelper.Registration(nick, r => signedUp = r));
        Assert.True(Wait(() => signedUp == LoginServiceResult.Success));
    }

    /// <summary>Plays frames until the condition holds, giving the service threads real time (at most 10 s).</summary>
    public static bool Wait(Func<bool> condition, double seconds = 10)
    {
        var end = DateTime.Now.AddSeconds(seconds);
        while (!condition())
        {
            if (DateTime.Now > end) return false;
            PlayerLoop.Step();
            Thread.Sleep(1);
        }
        return true;
    }

    /// <summary>Wait, failing the test when the condition does not come (at most 15 s).</summary>
    public static void Until(Func<bool> condition) => Assert.True(Wait(condition, 15), "timed out");

    /// <summary>The coroutine, then the action when it ends.</summary>
    public static IEnumerator Then(IEnumerator routine, Action after)
    {
        yield return routine;
        after();
    }

    /// <summary>Sets a field as the inspector would, private ones and those of base classes included; a static one
    /// when the target is a type.</summary>
    public static void Set(object target, string field, object value)
    {
        var t = target as Type ?? target.GetType();
        FieldInfo f = null;
        for (; f == null && t != null; t = t.BaseType)
            f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        f.SetValue(f.IsStatic ? null : target, value);
    }

    /// <summary>Reads a field, private ones and those of base classes included.</summary>
    public static T Get<T>(object target, string field)
    {
        for (var t = target.GetType(); t != null; t = t.BaseType)
        {
            var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (f != null) return (T)f.GetValue(target);
        }
        throw new MissingFieldException(field);
    }

    /// <summary>The scene's UI root: a ScreenController that makes the game's screens from their shipped prefabs when
    /// first asked for (its prefab cache empty, as at the program's start), with a plain first screen linked in the
    /// scene when one is named.</summary>
    public static ScreenController Ui(string linkedScreen = null, string name = "UI")
    {
        ClearScreenCache();
        var ui = new GameObject(name);
        ui.SetActive(false);
        var controller = ui.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        Set(controller, "_preloadList", new List<string>());
        if (linkedScreen != null)
        {
            var first = PlayerLoop.CreatePrefab(linkedScreen);
            first.AddComponent<IScreen>();
            controller.linked_prefabs_screens.Add(first);
        }
        ui.SetActive(true);
        return controller;
    }

    /// <summary>A TV's focus frame and remote (made before the screens, so that its button is released before their
    /// input controllers update); the remote's presses: ^ v &lt; &gt; move the focus, * clicks, each followed by 0.3 s.</summary>
    public static Action<string> TvRemote()
    {
        new GameObject("TvOSControl").AddComponent<UIWidget>().gameObject.AddComponent<TvOSControl>();
        var remote = new GameObject("remote").AddComponent<Remote>();
        Input.SetJoysticks("Remote");
        return moves =>
        {
            foreach (var m in moves)
            {
                if (m == '*') remote.click = true;
                else Input.SetAxis(m == '<' || m == '>' ? "Horizontal" : "Vertical", m == '>' || m == '^' ? 1f : -1f);
                PlayerLoop.Step();
                Input.SetAxis("Horizontal", 0f);
                Input.SetAxis("Vertical", 0f);
                PlayerLoop.RunFor(0.3f);
            }
        };
    }

    /// <summary>What a TV player's remote misses on the screen opened on TV: the screen's name when it has no remote
    /// controller or one has no focus; else each shown button a click does something on that no remote reaches from
    /// its focus (moving by the buttons' places on the screen).</summary>
    public static List<string> TvMissed(IScreen screen)
    {
        var remotes = screen.GetComponents<TvOSInputController>();
        if (remotes.Length == 0 || remotes.Any(r => r.selected == null)) return new List<string> { screen.name };
        var get = typeof(TvOSInputController).GetMethod("Get", BindingFlags.Instance | BindingFlags.NonPublic);
        var reached = new HashSet<TvOSNavigation>(remotes.Select(r => r.selected));
        foreach (var r in remotes)
        {
            var todo = new Stack<TvOSNavigation>(new[] { r.selected });
            while (todo.Count > 0)
            {
                var at = todo.Pop();
                foreach (var d in new[] { Vector3.up, Vector3.down, Vector3.left, Vector3.right })
                    if (get.Invoke(r, new object[] { at, d }) is TvOSNavigation to && reached.Add(to)) todo.Push(to);
            }
        }
        var missed = new List<string>();
        foreach (var button in screen.GetComponentsInChildren<UIButton>())
        {
            var b = button.gameObject;
            if (NGUITools.IsVisibleWidget(b) && ScreenController.ScreenInput.GetInput(b) && (button.onClick.Count > 0 || b.GetComponents<MonoBehaviour>()
                .Any(c => c != button && !(c is UIToggle) && c.GetType().GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public) != null))
                && !reached.Any(n => n.transform.parent == button.transform)) missed.Add(screen.name + "/" + b.name);
        }
        return missed;
    }

    /// <summary>The screen that `open` shows, opened on TV (the platform tvOS while it opens and takes its focus, a TV's
    /// focus frame made); its remote misses nothing there (TvMissed).</summary>
    public static T OnTv<T>(Func<T> open) where T : IScreen
    {
        var platform = Application.platform;
        Application.platform = RuntimePlatform.tvOS;
        new GameObject("TvOSControl").AddComponent<UIWidget>().gameObject.AddComponent<TvOSControl>();
        try
        {
            var screen = open();
            PlayerLoop.RunFor(0.2f);
            Assert.Empty(TvMissed(screen));
            return screen;
        }
        finally { Application.platform = platform; }
    }

    sealed class Remote : MonoBehaviour
    {
        public bool click;
        void Update() { if (click) Input.SetKey(KeyCode.JoystickButton0, false); click = false; }
    }

    /// <summary>Empties the ScreenController's cache of screen prefabs, as at the program's start.</summary>
    public static void ClearScreenCache()
    {
        ((Dictionary<string, GameObject>)typeof(ScreenController).GetField("loaded", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null)).Clear();
    }

    /// <summary>The garage scene's main camera with its fader and the car shower, which the car shop leans on.</summary>
    public static void Showroom()
    {
        var camera = new GameObject("Main Camera");
        camera.tag = "MainCamera";
        camera.SetActive(false);
        camera.AddComponent<Camera>();
        Fill(camera.AddComponent<ScreenFade>());
        camera.SetActive(true);
        var shower = new GameObject("CarShower");
        shower.SetActive(false);
        Fill(shower.AddComponent<CarShowerTwoCars>());
        shower.SetActive(true);
    }

    /// <summary>The scene's info desk (money, back and bank buttons) as the inspector fills it, its back button's
    /// action popping the screen (which the upgrade and decal screens turn off); the bank's and the garage's screens
    /// lean on it.</summary>
    public static void InfoDesk()
    {
        var desk = new GameObject("CarInfoDesk");
        desk.SetActive(false);
        Fill(desk.AddComponent<CarInfoDesk>()).backButton.gameObject.AddComponent<ActionButton>().action = ActionButton.Action.PopScreen;
        desk.SetActive(true);
    }

    /// <summary>The split-screen race's stats as the race scene leaves them: the left player ("player") and the right
    /// ("player1"), each finished in the given time or crashed (null).</summary>
    public static void SplitRaceResult(float? left, float? right)
    {
        UnityEngine.Object.Destroy(RaceStats.Instance?.gameObject);
        var stats = new GameObject("RaceStats").AddComponent<RaceStats>();
        foreach (var (driver, time) in new[] { (Race.SplitPlayerNames[0], left), (Race.SplitPlayerNames[1], right) })
        {
            var go = new GameObject("compact_coupe");
            go.SetActive(false);
            var car = go.AddComponent<CarDragRace>();
            go.AddComponent<CarUpgradeData>();
            car.driverName = driver;
            var carStats = new RaceStats.CarStats(car) { crashed = time == null };
            Set(carStats, "_raceTime", time ?? 0f);
            stats.stats[car] = carStats;
        }
    }

    /// <summary>A new player who has signed in to the login service (its worker holds the session's UUID and is
    /// connected), as LoadingScreen leaves it before any online screen opens.</summary>
    public static Settings SignedIn()
    {
        var settings = NewPlayer();
        var worker = JcServiceContainer.GameObject.GetComponentInChildren<JcLoginServiceWorker>();
        Set(worker, "_userUUID", "uuid-7");
        Set(worker, "_accessToken", "token-7");
        Set(worker, "__userNickName", "Racer");
        Set(worker, "_isConnected", true);
        Set(typeof(JcLoginServiceWorker), "_isPing", true);
        Set(typeof(OnlineLadder), "_exit", false);      // a fresh run: the ladder of the last test is gone, not shutting down
        Tournament.ResetData();                         // and no tournament running
        return settings;
    }

    /// <summary>The Garage scene's GarageInitializer on the given UI root, with a plain start screen and car view; it
    /// starts the garage (job 15) as the scene starts.</summary>
    public static GarageInitializer GarageScene(ScreenController controller)
    {
        var garage = new GameObject("Garage");
        garage.SetActive(false);
        var init = garage.AddComponent<GarageInitializer>();
        init.screenController = controller;
        init.startScreen = new GameObject(ScreenController.GetName<GarageMenu>());
        init.carViewScreen = new GameObject("CarView");
        garage.SetActive(true);
        return init;
    }

    /// <summary>The Garage scene as it is once started (GarageInitializer.Init, job 15, is not run).</summary>
    public static GarageInitializer StartedGarage(ScreenController controller = null)
    {
        var garage = new GameObject("Garage");
        garage.SetActive(false);
        var init = garage.AddComponent<GarageInitializer>();
        init.enabled = false;
        init.screenController = controller;
        garage.SetActive(true);
        Set(init, "inited", true);
        return init;
    }

    /// <summary>The exceptions the game logs from now on; with <paramref name="thrownIn"/>, those thrown in it (the
    /// stack names it).</summary>
    public static List<string> LoggedExceptions(string thrownIn = "")
    {
        var exceptions = new List<string>();
        ApplicationEventDispatcher.OnLogError += (text, stack, type) => { if (type == LogType.Exception && stack.Contains(thrownIn)) exceptions.Add(text); };
        return exceptions;
    }

    /// <summary>The button's click, as NGUI sends it.</summary>
    public static void Click(Component button) => button.SendMessage("OnClick");

    /// <summary>The click on the screen's button of that field.</summary>
    public static void Click(Component screen, string button) => Click(Get<UIButton>(screen, button));

    /// <summary>The ConnectToServer scene as the inspector sets it up: its UI (a lazy ScreenController) and the
    /// connection manager with the Career prefab; it connects as it starts.</summary>
    public static GameObject BuildConnectScene()
    {
        var career = PlayerLoop.CreatePrefab("Career");
        Ui();
        var manager = new GameObject("ConnectToServer");
        manager.SetActive(false);
        Set(manager.AddComponent<GSServerConnectionSceneManager>(), "CareerPrefab", career);
        manager.SetActive(true);
        return manager;
    }

    /// <summary>Gives a scene object what the inspector gives it: every empty widget, object, component, settings
    /// asset and serialised class field (down to `depth` levels) gets a new one, made inactive and filled before it
    /// wakes, as the inspector's references would be.</summary>
    public static T Fill<T>(T target, int depth = 5, Dictionary<Type, Component> made = null) where T : class
    {
        var owner = target as Component;
        bool top = made == null;
        made = made ?? new Dictionary<Type, Component>();           // the screen's own parts, which nested parts refer to
        if (owner != null && top) made[owner.GetType()] = owner;
        var later = new List<object>();                              // filled once the screen's own parts exist
        for (var t = target.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(IScreen) && t != typeof(object); t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
            {
                if (f.IsInitOnly || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.GetCustomAttribute<NonSerializedAttribute>() != null)
                    continue;
                var ft = f.FieldType;
                var value = f.GetValue(target);
                if (value is UnityEngine.Object o ? o : value != null)
                {
                    if (depth > 0 && !(value is UnityEngine.Object) && ft.IsClass && ft.IsSerializable && ft.Assembly == typeof(Settings).Assembly)
                        Fill(value, depth - 1, made);
                    continue;
                }
                if (!top && !typeof(ToggleSelector).IsAssignableFrom(ft) && made.TryGetValue(ft, out var same))
                {
                    f.SetValue(target, same);
                    continue;
                }
                if (ft == typeof(GameObject) || (typeof(Component).IsAssignableFrom(ft) && !ft.IsAbstract && !typeof(IScreen).IsAssignableFrom(ft)))
                {
                    if (owner == null && depth <= 0) continue;
                    var go = new GameObject(f.Name);
                    go.SetActive(false);
                    if (owner != null) go.transform.parent = owner.transform;
                    object created = go;
                    if (ft == typeof(Transform)) created = go.transform;
                    else if (ft != typeof(GameObject)) created = go.AddComponent(ft);
                    f.SetValue(target, created);
                    if (top && created is Component part && ft.Assembly == typeof(Settings).Assembly && !made.ContainsKey(ft)) made[ft] = part;
                    if (created is Component c && depth > 0 && ft.Assembly == typeof(Settings).Assembly)
                    {
                        if (top) later.Add(c);
                        else Fill(c, depth - 1, made);
                    }
                    if (top) later.Add(go);
                    else go.SetActive(true);
                }
                else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))
                    f.SetValue(target, Activator.CreateInstance(ft));        // an empty list
                else if (typeof(ScriptableObject).IsAssignableFrom(ft) && !ft.IsAbstract)
                    f.SetValue(target, ScriptableObject.CreateInstance(ft));
                else if (depth > 0 && ft.IsClass && ft.IsSerializable && ft.Assembly == typeof(Settings).Assembly && ft.GetConstructor(Type.EmptyTypes) != null)
                {
                    var created = Activator.CreateInstance(ft);
                    f.SetValue(target, created);
                    Fill(created, depth - 1, made);
                }
            }
        foreach (var part in later)
        {
            if (part is GameObject go) go.SetActive(true);
            else Fill(part, depth - 1, made);
        }
        return target;
    }
}
