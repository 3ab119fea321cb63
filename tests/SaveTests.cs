using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using System.Xml.Serialization;
using com.selsario.services;
using NetworkModel;
using NetworkModel.Support;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Xunit;
using static TestGame;

/// <summary>Cloud save, support service and analytics jobs, against test doubles of the servers on 127.0.0.1.</summary>
public class SaveTests : IDisposable
{
    // ---------- server doubles ----------

    /// <summary>Accepts any number of connections on 127.0.0.1, each served on its own thread.</summary>
    sealed class Server
    {
        readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;
        public Action<Stream> Serve;
        public volatile Exception Error;

        public Server()
        {
            listener.Start();
            new System.Threading.Thread(() =>
            {
                while (true)
                {
                    var client = listener.AcceptTcpClient();
                    new System.Threading.Thread(() =>
                    {
                        using (client)
                            try { Serve(client.GetStream()); }
                            catch (Exception e) when (!(e is IOException || e is TTransportException)) { Error = e; }
                    }) { IsBackground = true }.Start();
                }
            }) { IsBackground = true }.Start();
        }
    }

    // The login and save services: Thrift RPC calls, binary protocol, answered until the client hangs up.
    class Cloud
    {
        public byte[] Data;                       // what PullSaveData returns (zlib of a binary GoogleSave)
        public SaveServiceResult PullResult = SaveServiceResult.Success;
        public readonly List<byte[]> Pushes = new List<byte[]>();

        public void Serve(Stream stream)
        {
            var prot = new TBinaryProtocol(new TStreamTransport(stream, stream));
            while (true)
            {
                TMessage msg;
                try { msg = prot.ReadMessageBegin(); } catch (Exception) { return; }
                TBase result;
                switch (msg.Name)
                {
                    case "Login":
                        new LoginService.Login_args().Read(prot);
                        result = new LoginService.Login_result { Success = new LoginServiceResponse(LoginServiceResult.Success, true) { AccessToken = "token-1", UUID = "uuid-1", NickName = "Racer", ServerTimeStamp = 1700000000000L } };
                        break;
                    case "PingV2":
                        new LoginService.PingV2_args().Read(prot);
                        result = new LoginService.PingV2_result { Success = new PingResponse(PingResult.SUCCESS) };
                        break;
                    case "PullSaveData":
                        var pull = new SaveService.PullSaveData_args();
                        pull.Read(prot);
                        var response = new PullSaveResponse { Result = pull.AccessToken == "token-1" ? PullResult : SaveServiceResult.Fail };
                        if (Data != null) response.SaveData = Data;
                        result = new SaveService.PullSaveData_result { Success = response };
                        break;
                    case "PushSaveData":
                        var push = new SaveService.PushSaveData_args();
                        push.Read(prot);
                        lock (Pushes) Pushes.Add(push.SaveData);
                        Data = push.SaveData;
                        result = new SaveService.PushSaveData_result { Success = push.AccessToken == "token-1" ? SaveServiceResult.Success : SaveServiceResult.Fail };
                        break;
                    default:
                        throw new InvalidOperationException("unexpected call " + msg.Name);
                }
                prot.ReadMessageEnd();
                prot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Reply, msg.SeqID));
                result.Write(prot);
                prot.WriteMessageEnd();
                prot.Transport.Flush();
            }
        }
    }

    // The support service: one 4-byte big-endian framed compact MessageWrap in, one framed compact answer out.
    static Action<Stream> Support(Func<MessageWrap, TBase> answer) => stream =>
    {
        var request = new MessageWrap();
        request.Read(new TCompactProtocol(new TStreamTransport(new MemoryStream(ReadFrame(stream)), null)));
        var body = new MemoryStream();
        answer(request).Write(new TCompactProtocol(new TStreamTransport(null, body)));
        var len = body.Length;
        stream.Write(new[] { (byte)(len >> 24), (byte)(len >> 16), (byte)(len >> 8), (byte)len }, 0, 4);
        stream.Write(body.ToArray(), 0, (int)len);
    };

    static byte[] ReadFrame(Stream s)
    {
        var head = ReadExact(s, 4);
        return ReadExact(s, (head[0] << 24) | (head[1] << 16) | (head[2] << 8) | head[3]);
    }

    static byte[] ReadExact(Stream s, int n)
    {
        var buf = new byte[n];
        for (int read = 0, r; read < n; read += r)
            if ((r = s.Read(buf, read, n - read)) == 0) throw new IOException("closed");
        return buf;
    }

    // The address caches of the game's service code are static, so all tests share these servers.
    static readonly Server saveServer = new Server();
    static readonly Server supportServer = new Server();
    // The support server stand-in's key pair; the game ships the public half as its `public_rsa` resource.
    static readonly RSACryptoServiceProvider supportKey = SupportKey();

    // ---------- set-up ----------

    /// <summary>Leaves an empty world for the next test: no cached service address, and the Championship that
    /// spending and earning created gone (its OnDestroy marks the game as exiting, which NewPlayer undoes).</summary>
    public void Dispose()
    {
        PlayerLoop.Reset();
        Set(typeof(JcSaveServiceManagerAbstract), "serverAddress", null);
        Set(typeof(SupportRequest), "tcpRequest", null);
    }

    /// <summary>The shipped Jc*ServiceSettings assets, pointed at the save server double.</summary>
    static Cloud UseCloud()
    {
        var cloud = new Cloud();
        saveServer.Error = null;
        saveServer.Serve = cloud.Serve;
        foreach (var name in new[] { "JcLoginServiceSettings", "JcSaveServiceSettings" })
            Set(Resources.Load("JCServices/" + name), "productionServerPort", saveServer.Port);
        Set(typeof(JcSaveServiceManagerAbstract), "serverAddress", null);
        return cloud;
    }

    /// <summary>Logs in through the login worker, as the ConnectToServer scene does before the save is pulled.</summary>
    static void SignIn()
    {
        LoginServiceResult? result = null;
        CoroutineStarter.StartCoroutine(JcLoginServiceWorker.Login("player@example", "secret", r => result = r));
        Assert.True(Wait(() => result != null));
        Assert.Equal(LoginServiceResult.Success, result);
        Assert.True(JcLoginServiceWorker.IsConnected);
    }

    /// <summary>The scene's SessionInfo (service address in its inspector fields).</summary>
    static void UseSupport(Func<MessageWrap, TBase> answer)
    {
        supportServer.Error = null;
        supportServer.Serve = Support(answer);
        var session = new GameObject("SessionInfo").AddComponent<SessionInfo>();
        Set(session, "serviceAddr", "127.0.0.1");
        Set(session, "servicePort", supportServer.Port);
        Set(typeof(SupportRequest), "tcpRequest", null);
    }

    static RSACryptoServiceProvider SupportKey([CallerFilePath] string testFile = "")
    {
        var rsa = new RSACryptoServiceProvider();
        using (var xml = File.OpenRead(Path.Combine(Path.GetDirectoryName(testFile), "../stubs/Server/private_rsa.xml")))
            rsa.ImportParameters((RSAParameters)new XmlSerializer(typeof(RSAParameters)).Deserialize(xml));
        return rsa;
    }

    // zlib (RFC 1950) written and read with the framework's deflate, apart from the game's ZipUtil.
    static byte[] Zlib(byte[] data)
    {
        var ms = new MemoryStream();
        ms.WriteByte(0x78); ms.WriteByte(0x9C);
        using (var d = new DeflateStream(ms, CompressionMode.Compress, true)) d.Write(data, 0, data.Length);
        uint a = 1, b = 0;
        foreach (var x in data) { a = (a + x) % 65521; b = (b + a) % 65521; }
        uint sum = (b << 16) | a;
        ms.Write(new[] { (byte)(sum >> 24), (byte)(sum >> 16), (byte)(sum >> 8), (byte)sum }, 0, 4);
        return ms.ToArray();
    }

    static byte[] Unzlib(byte[] z)
    {
        Assert.Equal(0x78, z[0]);
        var output = new MemoryStream();
        using (var d = new DeflateStream(new MemoryStream(z, 2, z.Length - 6), CompressionMode.Decompress)) d.CopyTo(output);
        return output.ToArray();
    }

    static T Clone<T>(T value) where T : TBase, new() => TMemoryBuffer.DeSerialize<T>(TMemoryBuffer.Serialize(value));

    static void Play(IEnumerator routine)
    {
        bool done = false;
        CoroutineStarter.StartCoroutine(Then(routine, () => done = true));
        Assert.True(Wait(() => done));
    }

    static Profile SavedProfile() => TMemoryBuffer.DeSerialize<Profile>(File.ReadAllBytes(Settings.ProfilePath));

    // ---------- job 8: cloud save over the save service ----------

    // After login, InitSaveData pulls the cloud save (zlib of a binary GoogleSave) and it replaces the
    // local profile and balances; SaveToCloud then pushes the profile back, and the MD5 of what was sent
    // is kept in PlayerPrefs for the account switch check.
    [Fact]
    public void CloudSaveReplacesProfileOnConnectAndIsPushedBack()
    {
        var settings = NewPlayer();
        var cloud = UseCloud();
        settings.AddCar("street_sedan", 2);
        var cloudProfile = Clone(settings.profile);
        cloudProfile.CurrentCar = "street_sedan";
        cloudProfile.Account.CurrencyConversion = 1;
        settings.profile.Cars.RemoveAll(c => c.Model == "street_sedan");
        cloud.Data = Zlib(TMemoryBuffer.Serialize(new GoogleSave { DeviceId = "other-device", Profile = cloudProfile, PremiumMoney = 7, PremiumMoney_bought = 3, CommonMoney = 1000, CommonMoney_bought = 500 }));
        GSGroupSaveUploader.allowPush = false;
        try
        {
            SignIn();
            Play(GSGroupSaveManager.InitSaveData());

            var profile = Settings.Instance.profile;
            Assert.True(Settings.Instance.HasCar("street_sedan"));
            Assert.Equal("street_sedan", Settings.Instance.currentCar.Model);
            Assert.Equal(10, Settings.Instance.fund.premium);
            Assert.Equal(1500, Settings.Instance.fund.common);
            Assert.True(profile.Account.ConnectToGooglePlus);
            Assert.True(SavedProfile().Cars.Any(c => c.Model == "street_sedan"));
            Assert.Empty(cloud.Pushes);   // a save that came from the cloud is not sent back at once

            Money.ResetBalance(3, 7, 500, 4000);
            Play(GSGroupSaveManager.SaveToCloud(false));

            var sent = Assert.Single(cloud.Pushes);
            var save = TMemoryBuffer.DeSerialize<GoogleSave>(Unzlib(sent));
            Assert.Equal(4000, save.CommonMoney);
            Assert.Equal(500, save.CommonMoney_bought);
            Assert.Equal(Settings.DeviceId, save.DeviceId);
            Assert.Contains(save.Profile.Cars, c => c.Model == "street_sedan");
            using (var md5 = MD5.Create())
                Assert.Equal(Convert.ToBase64String(md5.ComputeHash(sent)), PlayerPrefs.GetString("GameKitSocial_lastSaveMD5"));
        }
        finally { JcLoginServiceWorker.Disconnect(); }
        Assert.Null(saveServer.Error);
    }

    // An empty cloud gets the local profile at once; a failed pull blocks every push (allowPush), so an
    // empty profile cannot overwrite a cloud save not yet seen; a cloud profile not yet converted gets
    // its premium money scaled by 10 once; with an unsupported save nothing is replaced.
    [Fact]
    public void CloudSaveRules()
    {
        var settings = NewPlayer();
        var cloud = UseCloud();
        try
        {
            SignIn();
            GSGroupSaveUploader.allowPush = false;
            Play(GSGroupSaveManager.InitSaveData());
            var first = TMemoryBuffer.DeSerialize<GoogleSave>(Unzlib(Assert.Single(cloud.Pushes)));
            Assert.Equal(settings.profile.Version.UniqSaveId, first.Profile.Version.UniqSaveId);

            GSGroupSaveUploader.allowPush = false;
            cloud.PullResult = SaveServiceResult.Fail;
            Play(GSGroupSaveManager.InitSaveData());
            Play(GSGroupSaveManager.SaveToCloud(true));
            Assert.Single(cloud.Pushes);

            var old = Clone(settings.profile);
            old.Account.CurrencyConversion = 0;
            old.CurrentCar = "not-converted";
            Play(SocialBase.CheckAndSetProfileForceStatic(new GoogleSave { DeviceId = "d", Profile = old, PremiumMoney = 25, PremiumMoney_bought = 2, CommonMoney = 300, CommonMoney_bought = 0 }, false));
            Assert.Equal(270, Settings.Instance.fund.premium);
            Assert.Equal(300, Settings.Instance.fund.common);
            Assert.Equal(1, Settings.Instance.profile.Account.CurrencyConversion);

            Settings.SetUnsupportedSave();
            var newer = Clone(settings.profile);
            newer.CurrentCar = "from-newer-build";
            Play(SocialBase.CheckAndSetProfileForceStatic(new GoogleSave { DeviceId = "d", Profile = newer, PremiumMoney = 1 }, false));
            Assert.Equal("not-converted", Settings.Instance.profile.CurrentCar);
            Assert.Equal(270, Settings.Instance.fund.premium);
        }
        finally
        {
            typeof(Settings).GetProperty("UnsupportedSave").SetValue(null, false);
            JcLoginServiceWorker.Disconnect();
        }
        Assert.Null(saveServer.Error);
    }

    // A profile this build makes reads as converted: 50 gold pushed from one device is pulled on another with 50 gold.
    [Fact]
    public void PushedGoldIsPulledUnscaledOnAnotherDevice()
    {
        NewPlayer();
        var cloud = UseCloud();
        try
        {
            SignIn();
            Money.ResetBalance(0, 50, 0, 0);
            Play(GSGroupSaveManager.InitSaveData());   // the cloud is empty: the profile is pushed
            Assert.Single(cloud.Pushes);

            NewPlayer();                                // the other device: a new profile, no gold
            Money.ResetBalance(0, 0, 0, 0);
            SignIn();
            Play(GSGroupSaveManager.InitSaveData());
            Assert.Equal(50, Settings.Instance.fund.premium);
        }
        finally { JcLoginServiceWorker.Disconnect(); }
        Assert.Null(saveServer.Error);
    }

    // ---------- job 9: Google Play saved games ----------

    /// <summary>The garage's UI root: a lazy ScreenController on a first screen (linked in the scene); the game's
    /// screens come from their shipped prefabs.</summary>
    static ScreenController Screens()
    {
        var controller = TestGame.Ui("GarageMenu");
        controller.SelectScreen("GarageMenu");
        return controller;
    }

    static GoogleSave PlayGamesSave(byte[] write = null)
    {
        var client = GooglePlayGames.PlayGamesPlatform.Instance.SavedGame;
        byte[] read = null;
        client.OpenWithAutomaticConflictResolution(Settings.saveName, GooglePlayGames.BasicApi.DataSource.ReadNetworkOnly,
            GooglePlayGames.BasicApi.SavedGame.ConflictResolutionStrategy.UseLongestPlaytime, (status, meta) =>
            {
                if (write != null) client.CommitUpdate(meta, new GooglePlayGames.BasicApi.SavedGame.SavedGameMetadataUpdate.Builder().Build(), write, (s, m) => { });
                else client.ReadBinaryData(meta, (s, data) => read = data);
            });
        return read == null ? null : TMemoryBuffer.DeSerialize<GoogleSave>(read);
    }

    // Linking Play Games finds a cloud save from another device: the conflict dialog asks which to keep
    // (each answer asks for a confirmation, whose "no" goes back to the question); keeping the device's
    // save writes it over the cloud one, and the link is saved in the profile.
    [Fact]
    public void PlayGamesConflictDialogKeepsDeviceSave()
    {
        var settings = NewPlayer();
        GooglePlayGames.PlayGamesPlatform.InitializeInstance(new GooglePlayGames.BasicApi.PlayGamesClientConfiguration.Builder().EnableSavedGames().Build());
        GooglePlayGames.PlayGamesPlatform.Instance.Authenticate(ok => { }, true);   // signed in on the other device
        var other = Clone(settings.profile);
        other.Version.UniqSaveId = "other-profile";
        PlayGamesSave(TMemoryBuffer.Serialize(new GoogleSave { DeviceId = "other-device", Profile = other, PremiumMoney = 99 }));

        var screens = Screens();
        StartedGarage();

        var social = new GameObject("Social");
        social.AddComponent<GooglePlay>();
        social.AddComponent<SocialHelper>().AssociateWithGameNetwork();
        Assert.True(Wait(() => screens.current is SaveDataConflictScreen));
        var shown = (SaveDataConflictScreen)screens.current;
        // Only the shown dialog's yes and no buttons are on screen.
        void OnlyShownButtons() => Assert.All(new[] { shown.saveConflictQuestion, shown.saveFromCloud, shown.saveFromDevice }, g =>
            Assert.Equal(new[] { g.state == shown.state, g.state == shown.state }, new[] { g.yes.gameObject.activeInHierarchy, g.no.gameObject.activeInHierarchy }));
        Assert.True(shown.saveConflictQuestion.group.activeSelf);
        OnlyShownButtons();
        Click(shown.saveConflictQuestion.no);
        Assert.Equal(SaveDataConflictScreen.State.ConfirmationOverwrite, shown.state);
        Assert.True(shown.saveFromDevice.group.activeSelf);
        Assert.False(shown.saveConflictQuestion.group.activeSelf);
        OnlyShownButtons();
        Click(shown.saveFromDevice.no);
        Assert.Equal(SaveDataConflictScreen.State.Question, shown.state);
        Click(shown.saveConflictQuestion.no);
        Click(shown.saveFromDevice.yes);
        Assert.True(Wait(() => !SocialHelper.instance.busy));

        Assert.IsNotType<SaveDataConflictScreen>(screens.current);
        var cloud = PlayGamesSave();
        Assert.Equal(Settings.DeviceId, cloud.DeviceId);
        Assert.Equal(settings.profile.Version.UniqSaveId, cloud.Profile.Version.UniqSaveId);
        Assert.Equal(settings.profile.Version.UniqSaveId, Settings.Instance.profile.Version.UniqSaveId);
        Assert.True(SavedProfile().Account.ConnectToGooglePlus);
    }

    // ---------- job 10: local profile versions ----------

    // A profile saved by a newer build is kept untouched on disk and the garage keeps asking for an
    // update (the dialog comes back each time it is closed); one from an older build raises the
    // legacy warning.
    [Fact]
    public void ProfileFromNewerBuildIsKeptAndUpdateIsAsked()
    {
        var settings = NewPlayer();
        var newer = Clone(settings.profile);
        newer.Version.SaverVersion = Settings.saverVersion + 1;
        var bytes = TMemoryBuffer.Serialize(newer);
        File.WriteAllBytes(Settings.ProfilePath, bytes);
        UnityEngine.Object.DestroyImmediate(settings);
        try
        {
            settings = Settings.Instance;
            Assert.True(Settings.UnsupportedSave);
            Money.ResetBalance(0, 5, 0, 5);
            settings.SaveProfile();
            Assert.Equal(bytes, File.ReadAllBytes(Settings.ProfilePath));

            var screens = Screens();
            screens.StartCoroutine(GarageInitializer.CheckUnsupportedSave(screens));
            Assert.True(Wait(() => screens.current is CongratDialog));
            Assert.Equal("ATTENTION!", ((CongratDialog)screens.current).title.text);
            Assert.Contains("update", ((CongratDialog)screens.current).label.text);
            screens.PopScreen();
            PlayerLoop.Run(3);
            Assert.IsType<CongratDialog>(screens.current);
        }
        finally { typeof(Settings).GetProperty("UnsupportedSave").SetValue(null, false); }

        var older = Clone(settings.profile);
        older.Version.SaverVersion = 1;
        older.Version.UnsupportedOldBuildWarning = false;
        File.WriteAllBytes(Settings.ProfilePath, TMemoryBuffer.Serialize(older));
        UnityEngine.Object.DestroyImmediate(settings);
        Assert.True(Settings.Instance.ShowLeagcyWarning);
        Assert.False(Settings.UnsupportedSave);
    }

    // ---------- job 11: support ticket and its answer ----------

    // The support button sends the profile with the RSA-encrypted online id; the service's ticket id
    // is saved and shown on the button, which stays disabled until its timeout passes.
    [Fact]
    public void SupportButtonSendsTicketAndShowsItsCode()
    {
        var settings = NewPlayer();
        MessageWrap received = null;
        UseSupport(m => { received = m; return new SupportRequestAnswer { Uid = "T-42" }; });

        TestGame.Ui();
        var button = ScreenController.instance.PushScreen<GSOptionsScreen>().GetComponentInChildren<SupportRequestButton>();
        PlayerLoop.Step();
        var request = Get<UIButton>(button, "request");
        var code = Get<UILabel>(button, "supportCode");
        var codeRoot = Get<GameObject>(button, "supportCodeRoot");
        Assert.False(codeRoot.activeSelf);
        Assert.True(request.enabled);

        request.SendMessage("OnClick");
        Assert.True(Wait(() => settings.profile.ServiceData.RequestId != null));

        Assert.Equal(ServiceOpp.SupportRequest, received.Opp);
        Assert.Equal(1, received.Env);
        Assert.Equal(settings.profile.Version.OnlineUid, supportKey.Decrypt(received.Uid, false));
        var sentSave = TMemoryBuffer.DeSerializeCompact<GoogleSave>(received.Profile.Save);
        Assert.Equal(settings.profile.Version.UniqSaveId, sentSave.Profile.Version.UniqSaveId);
        Assert.Equal("T-42", settings.profile.ServiceData.RequestId);
        Assert.Equal("T-42", SavedProfile().ServiceData.RequestId);
        Assert.Equal("T-42", code.text);
        Assert.True(codeRoot.activeSelf);
        Assert.False(request.enabled);
        Assert.Null(supportServer.Error);
    }

    // With a ticket open, CheckForSolution sends a fresh AES session key under the service's RSA key;
    // the answer's Solution, AES-encrypted under it, is kept until the garage asks (CheckSolution),
    // and a forced one is applied: money deltas, the lock flag, the ticket closed. One not forced is
    // shown in the confirmation popup with its message and applied on OK. A solution for another
    // ticket is dropped with the stored id. The connection at the game's start asks for the solution.
    [Fact]
    public void SupportSolutionIsDecryptedAndApplied()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 10, 0, 1000);
        string solutionFor = "T-42";
        bool forced = true;
        UseSupport(m =>
        {
            Assert.Equal(ServiceOpp.SolutionCheck, m.Opp);
            var solution = new Solution
            {
                RequestUid = solutionFor, Forced = forced, Message = "Refund",
                Actions = new List<SolutionAction> { new SolutionAction { PremiumDelta = 5 }, new SolutionAction { CommonDelta = -100 }, new SolutionAction { ILocked = true } }
            };
            var body = new MemoryStream();
            solution.Write(new TCompactProtocol(new TStreamTransport(null, body)));
            using (var aes = new AesCryptoServiceProvider())
            using (var enc = aes.CreateEncryptor(supportKey.Decrypt(m.Session.Key, false), m.Session.IV))
                return new SupportRequestAnswer { Uid = m.RequestUid, Solution = enc.TransformFinalBlock(body.ToArray(), 0, (int)body.Length) };
        });

        settings.profile.ServiceData.RequestId = "T-42";
        SupportRequest.CheckForSolution();
        Assert.True(Wait(() => { SupportRequest.CheckSolution(); return settings.profile.ServiceData.RequestId == null; }));
        Assert.Equal(15, settings.fund.premium);
        Assert.Equal(900, settings.fund.common);
        Assert.True(settings.profile.Account.ILocked);
        Assert.True(SavedProfile().Account.ILocked);

        var screens = Screens();
        forced = false;
        settings.profile.ServiceData.RequestId = "T-42";
        settings.profile.Account.ILocked = false;
        SupportRequest.CheckForSolution();
        Assert.True(Wait(() => SupportRequest.CheckSolution()));
        var shown = Assert.IsType<ConfirmSolutionScreen>(screens.current);
        Assert.Equal("Refund", TestGame.Get<UILabel>(shown, "message").text);
        Assert.Equal(15, settings.fund.premium);
        Click(TestGame.Get<UIButton>(shown, "ok"));
        Assert.Equal(20, settings.fund.premium);
        Assert.Null(settings.profile.ServiceData.RequestId);
        Assert.IsNotType<ConfirmSolutionScreen>(screens.current);

        settings.profile.ServiceData.RequestId = "T-43";
        settings.profile.Account.ILocked = false;
        SupportRequest.CheckForSolution();
        Assert.True(Wait(() => settings.profile.ServiceData.RequestId == null));
        Assert.False(SupportRequest.CheckSolution());
        Assert.Equal(20, settings.fund.premium);
        Assert.False(settings.profile.Account.ILocked);

        solutionFor = settings.profile.ServiceData.RequestId = "T-44";   // the connection asks once the cloud save is pulled
        forced = true;
        StartServers();
        BuildConnectScene();
        Assert.True(Wait(() => { SupportRequest.CheckSolution(); return settings.profile.ServiceData.RequestId == null; }, 15));
        Assert.Equal(25, settings.fund.premium);
        Assert.Null(supportServer.Error);
    }

    // ---------- job 12: automatic anti-cheat report ----------

    // A profile within the limits is not reported; one with more than 2,000,000 common money is sent
    // as a StatusCheck and flagged (ProfileCheck) once the service answers; a flagged one is not sent again.
    [Fact]
    public void ProfileOverLimitsIsReportedOnce()
    {
        var settings = NewPlayer();
        int requests = 0;
        MessageWrap received = null;
        UseSupport(m => { requests++; received = m; return new SupportRequestAnswer { Uid = "S-1" }; });

        SupportRequest.ValidateProfile();
        PlayerLoop.Run(5);
        System.Threading.Thread.Sleep(100);
        Assert.Equal(0, requests);

        Money.ResetBalance(0, 0, 0, 2000001);
        SupportRequest.ValidateProfile();
        Assert.True(Wait(() => settings.profile.ServiceData.ProfileCheck));
        Assert.Equal(ServiceOpp.StatusCheck, received.Opp);
        Assert.Equal(1, received.Env);
        Assert.Equal(2000001, TMemoryBuffer.DeSerializeCompact<GoogleSave>(received.Profile.Save).CommonMoney);
        Assert.True(SavedProfile().ServiceData.ProfileCheck);

        SupportRequest.ValidateProfile();
        PlayerLoop.Run(5);
        System.Threading.Thread.Sleep(100);
        Assert.Equal(1, requests);
        Assert.Null(supportServer.Error);
    }

    // ---------- job 13: advertising id and purchase counters ----------

    // Each purchase counts in its slot (the list grows as needed, a count stops at 255), and the
    // counters are marked for a new submission and saved.
    [Fact]
    public void PurchaseCountersGrowAndSaturate()
    {
        var settings = NewPlayer();
        var service = settings.profile.ServiceData;
        service.AdIdRegistred = true;
        AdvertisingInfo.UpdateInfo(2);
        AdvertisingInfo.UpdateInfo(2);
        AdvertisingInfo.UpdateInfo(0);
        Assert.Equal(new byte[] { 1, 0, 2 }, service.AdInfo.Purchases);
        Assert.False(service.AdIdRegistred);
        Assert.Equal(new byte[] { 1, 0, 2 }, SavedProfile().ServiceData.AdInfo.Purchases);

        service.AdInfo.Purchases[0] = 255;
        AdvertisingInfo.UpdateInfo(4);
        AdvertisingInfo.UpdateInfo(0);
        Assert.Equal(new byte[] { 255, 0, 2, 0, 1 }, service.AdInfo.Purchases);
    }

    // ---------- job 63: analytics ----------

    // JAnalytics is not started here (its Start opens the connection to the analytics server);
    // the events it builds while offline are kept in the profile: money events in a list, other events
    // only the last one, each with the player's id, event number and parameters; LevelStats is not kept.
    [Fact]
    public void AnalyticsEventsAreKeptInProfileWhileOffline()
    {
        var settings = NewPlayer();
        var go = new GameObject("JAnalytics");
        go.SetActive(false);
        var analytics = go.AddComponent<JAnalytics>();
        typeof(JAnalytics).GetProperty("Instance").SetValue(null, analytics);
        try
        {
            var storage = settings.profile.Analytics;
            JAnalytics.SendEvent(GameEvents.Event.SpendGold, "item", "50");
            JAnalytics.SendEvent(GameEvents.Event.TutorialDialog1);
            JAnalytics.SendEvent(GameEvents.Event.AccountCreate, "email");
            JAnalytics.SendEvent(GameEvents.Event.LevelStats, "Level", "x");

            var spend = Assert.Single(storage.MonetizationAction);
            Assert.Equal((int)GameEvents.Event.SpendGold, spend.Action);
            Assert.Equal(new[] { "item", "50" }, spend.Params);
            Assert.Equal(settings.profile.Version.StrId, spend.StrId);
            Assert.False(string.IsNullOrEmpty(spend.StrId));
            Assert.Equal((int)GameEvents.Event.AccountCreate, storage.LastAction.Action);
            Assert.Equal(new[] { "email" }, storage.LastAction.Params);
        }
        finally { typeof(JAnalytics).GetProperty("Instance").SetValue(null, null); }
    }

    // GameEvents counts what the game pushes in the profile and hands each event it counts, with its parameters, to
    // analytics: a tutorial step (a scene's PushEvent, on Awake and again by hand) once, kept as the last tutorial step;
    // InfoEvents' hardware info once per profile, however many times it starts, which reaches the analytics server
    // (the stand-in) with the device's values; its level stats (events from 50 up) for every level played. A spend of
    // bought gold sends the profile with the bought gold left at once.
    [Fact]
    public void PushedEventsAreCountedInTheProfile()
    {
        var settings = NewPlayer();
        StartServers();
        Set(Resources.Load("JCServices/JcLoginServiceSettings"), "analyticsServerPort", ServerPorts[4]);
        new GameObject("JAnalytics").AddComponent<JAnalytics>();              // the scene's analytics object
        var counts = settings.profile.ProgressEvents.Tutorial;
        var step = new GameObject("BankTip");
        step.SetActive(false);
        var push = step.AddComponent<PushEvent>();
        push.onAwake = true;
        push.tutorEvent = GameEvents.Event.TutorialBankScreenOpen;
        step.SetActive(true);
        push.Push();
        Assert.Equal(1, counts[(int)GameEvents.Event.TutorialBankScreenOpen]);
        Assert.Equal((int)GameEvents.Event.TutorialBankScreenOpen, settings.profile.ProgressEvents.LastTutorEvent);

        for (int start = 0; start < 2; start++)
        {
            var info = new GameObject("InfoEvents").AddComponent<InfoEvents>();
            PlayerLoop.Run(2);
            InfoEvents.LevelLoadStart("drag_city");
            InfoEvents.LevelStarted();
            PlayerLoop.Run(7);
            InfoEvents.LevelLoadStart("Garage");                    // sends the stats of the level played
            UnityEngine.Object.DestroyImmediate(info.gameObject);
        }
        Assert.Equal(1, counts[(int)GameEvents.Event.HardwareInfo]);
        Assert.Equal(2, counts[(int)GameEvents.Event.LevelStats]);
        Assert.Equal((int)GameEvents.Event.TutorialBankScreenOpen, settings.profile.ProgressEvents.LastTutorEvent);

        var received = GameServers.Analytics.Received;
        Func<com.selsario.analytics.UserAction> hardwareInfo = () => { lock (received) return received.Select(m => m.Action).FirstOrDefault(a => a?.Action == (int)GameEvents.Event.HardwareInfo); };
        Assert.True(Wait(() => hardwareInfo() != null));
        var hardware = hardwareInfo();
        Assert.Equal(new[] { "Device", SystemInfo.graphicsDeviceName, "SystemMemorySize", SystemInfo.systemMemorySize.ToString(),
            "GraphicsMemorySize", SystemInfo.graphicsMemorySize.ToString() }, hardware.Params);
        Assert.Equal(settings.profile.Version.StrId, hardware.StrId);

        Money.ResetBalance(8, 0, 0, 0);                                        // gold bought in the store
        Assert.True(new Money(0, 5).SpendIt(Money.SpendType.Booster));
        Assert.True(Wait(() => { lock (received) return received.Any(m => m.Profile?.Premium?.Bought == 3); }), "profile after a paid spend");
    }
}
