using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using com.cyrevex.dragracing.protocol.championship;
using Thrift.Protocol;
using Thrift.Transport;
using UnityEngine;
using Xunit;
using static TestGame;

// Account screens left from job 6 (password restore, account activation), decal placement (job 47) and the local
// push notifications (job 62), through the game's own code.
public class AccountAndDecalTests
{
    // The championship service on 127.0.0.1: compact Thrift calls posted over HTTP; passwordRestore answered with the
    // next queued result, any other call with an unknown-method exception.
    sealed class ChampionshipDouble : IDisposable
    {
        readonly HttpListener http = new HttpListener();
        public readonly string Url;
        public readonly Queue<PasswordRestoreResult> Answers = new Queue<PasswordRestoreResult>();
        public readonly List<string> Emails = new List<string>();

        public ChampionshipDouble()
        {
            Url = LoopbackUrl("/");
            http.Prefixes.Add(Url);
            http.Start();
            new Thread(() =>
            {
                while (true)
                {
                    HttpListenerContext ctx;
                    try { ctx = http.GetContext(); } catch (Exception) { return; }
                    try
                    {
                        var input = new MemoryStream();
                        ctx.Request.InputStream.CopyTo(input);
                        input.Position = 0;
                        var output = new MemoryStream();
                        var iprot = new TCompactProtocol(new TStreamTransport(input, null));
                        var oprot = new TCompactProtocol(new TStreamTransport(null, output));
                        var msg = iprot.ReadMessageBegin();
                        if (msg.Name == "passwordRestore")
                        {
                            var args = new ChampionshipService.passwordRestore_args();
                            args.Read(iprot);
                            PasswordRestoreResult answer;
                            lock (Emails) { Emails.Add(args.Request.Email); answer = Answers.Dequeue(); }
                            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Reply, msg.SeqID));
                            new ChampionshipService.passwordRestore_result { Success = new PasswordRestoreResponse { Result = answer } }.Write(oprot);
                        }
                        else
                        {
                            oprot.WriteMessageBegin(new TMessage(msg.Name, TMessageType.Exception, msg.SeqID));
                            new Thrift.TApplicationException(Thrift.TApplicationException.ExceptionType.UnknownMethod, msg.Name).Write(oprot);
                        }
                        oprot.WriteMessageEnd();
                        ctx.Response.ContentLength64 = output.Length;
                        ctx.Response.OutputStream.Write(output.ToArray(), 0, (int)output.Length);
                    }
                    catch (Exception) { }
                    try { ctx.Response.Close(); } catch (Exception) { }
                }
            }) { IsBackground = true }.Start();
        }

        public int Count { get { lock (Emails) return Emails.Count; } }
        public void Dispose() => http.Close();
    }

    // Job 6, restore a password: a malformed email is refused on the screen without a call; a server error or "no such
    // user" sends the player back to the form with that warning; success shows the message with the email filled in.
    [Fact]
    public void PasswordRestoreAsksChampionshipServer()
    {
        TestGame.NewPlayer();
        using (var server = new ChampionshipDouble())
        {
            Set(typeof(Championship), "_instance", null);
            new GameObject("Championship").AddComponent<Championship>().productionAddr = server.Url;
            var ui = Ui();
            var screen = ui.PushScreen<GSRestorePasswordScreen>();
            PlayerLoop.Step();
            var email = Get<UIInput>(screen, "_emailInput");
            var warning = Get<UILabel>(screen, "_warningLabel");
            email.value = "racer-at-example";
            Click(screen, "_buttonRestore");
            Assert.Equal("Incorrect e-mail", warning.text);

            server.Answers.Enqueue(PasswordRestoreResult.ERROR);
            server.Answers.Enqueue(PasswordRestoreResult.USER_IS_NOT_EXISTS);
            server.Answers.Enqueue(PasswordRestoreResult.SUCCESS);
            email.value = "racer@example.com";
            Click(screen, "_buttonRestore");
            Assert.True(Get<GameObject>(screen, "_loadingContainer").activeSelf);
            Assert.True(Wait(() => warning.text == "Error, try again later"));
            Click(screen, "_buttonRestore");
            Assert.True(Wait(() => warning.text == "No player with this e-mail"));
            Assert.True(Get<GameObject>(screen, "_restoreContainer").activeSelf);

            Click(screen, "_buttonRestore");
            Assert.True(Wait(() => Get<GameObject>(screen, "_successContainer").activeSelf));
            Assert.Equal("A new password is sent to racer@example.com", Get<UILabel>(screen, "_successLabel").text);
            Assert.False(Get<GameObject>(screen, "_restoreContainer").activeSelf);
            Assert.Equal(new[] { "racer@example.com", "racer@example.com", "racer@example.com" }, server.Emails);
        }
    }

    // Job 6, account activation prompt: on a temporary login it shows the common text (the bank text when the bank is
    // in the stack) and "create" opens the account screen in tie mode; on an email login it closes itself and skips.
    [Fact]
    public void AccountActivatePromptsOnlyTemporaryLogins()
    {
        TestGame.NewPlayer();
        var login = JcConnectionHelper.JcLogin.Login;
        try
        {
            var ui = Ui();
            JcConnectionHelper.JcLogin.Login = "player1" + JcLogin.FakeLoginPostfix;
            var screen = ui.PushScreen<GSAccountActivateScreen>();
            PlayerLoop.Step();
            Assert.Same(screen, ui.current);
            Assert.True(Get<UILabel>(screen, "commonLabel").gameObject.activeSelf);
            Assert.False(Get<UILabel>(screen, "bankLabel").gameObject.activeSelf);

            Click(screen, "createBtn");
            PlayerLoop.Step();
            Assert.IsType<GSChangeAccountScreen>(ui.current);
            Assert.Equal(GSChangeAccountScreenMode.TiedAccount, GSChangeAccountScreen.currentMode);
            ui.PopScreen(2);
            PlayerLoop.Step();

            JcConnectionHelper.JcLogin.Login = "racer@example.com";
            int skipped = 0;
            screen.OnSkip += () => skipped++;
            ui.PushScreen<GSAccountActivateScreen>();
            PlayerLoop.Step();
            Assert.Equal(1, skipped);
            Assert.False(ui.ScreenInStack<GSAccountActivateScreen>());
        }
        finally { JcConnectionHelper.JcLogin.Login = login; }
    }

    // Job 62: once the start event is reached, the events processed at start schedule the daily-race notification
    // on the device from the day's timer (ResetDailyRace: three new races, ends in a day); a gas refill 5 min away is
    // scheduled an hour away, and a refill under a minute away cancels it.
    [Fact]
    public void NotificationsScheduleDailyRaceAndGasRefill()
    {
        var settings = TestGame.NewPlayer();
        Set(typeof(Notifications), "_instance", null);
        settings.profile.ProgressEvents.Tutorial[(int)GameEvents.Event.TutorialRace7Win] = 1;
        var notifications = new GameObject("Notifications").AddComponent<Notifications>();

        NotificationEventsRunner.Process();
        PlayerLoop.Step();
        var before = DateTime.UtcNow.Ticks;
        NotificationEventsRunner.ResetDailyRace();                    // in play, as the map's daily pin does
        var daily = settings.profile.ProgressEvents.DailyRace;
        Assert.Equal(3, daily.Elements.Count(e => !e.Played));
        Assert.InRange(daily.LastDailyRaceEnd - before, TimeSpan.FromHours(24).Ticks, TimeSpan.FromHours(24.1).Ticks);
        PlayerLoop.RunFor(10.5f);
        var slots = Get<Array>(notifications, "iosNotifications");
        object Scheduled(int slot) => Get<object>(slots.GetValue(slot), "notification");
        int dailySlot = slots.Cast<object>().ToList().FindIndex(s => Get<string>(s, "name") == "DailyRace");
        int gasSlot = slots.Cast<object>().ToList().FindIndex(s => Get<string>(s, "name") == "gas");
        Assert.NotNull(Scheduled(dailySlot));
        Assert.Null(Scheduled(gasSlot));
        var device = AlarmService.Scheduled;
        Assert.Equal((notifications.notificationTitle, notifications.dailyRaceText, notifications.dailyRaceIcon),
            (device["DailyRace"].title, device["DailyRace"].text, device["DailyRace"].icon));
        Assert.InRange(device["DailyRace"].delay, 86000, 86400);
        Assert.False(device.ContainsKey("gas"));

        Notifications.RefillIn(300);
        Assert.Equal(3600f, Get<float>(slots.GetValue(gasSlot), "timeLeft"));
        PlayerLoop.RunFor(10.5f);
        Assert.NotNull(Scheduled(gasSlot));
        Assert.InRange(device["gas"].delay, 3580, 3600);

        Notifications.RefillIn(30);
        PlayerLoop.RunFor(10.5f);
        Assert.Null(Scheduled(gasSlot));
        Assert.NotNull(Scheduled(dailySlot));
        Assert.Equal(new[] { "DailyRace" }, device.Keys);
    }

    // ---------- job 47: decals ----------

    static void Touch(params (int id, float x, float y, TouchPhase phase)[] touches)
    {
        Input.SetTouches(touches.Select(t => new UnityEngine.Touch { fingerId = t.id, position = new Vector2(t.x, t.y), phase = t.phase }).ToArray());
        PlayerLoop.Step();
        Input.SetTouches();
    }

    // The garage with the player's current car on show (its sides' decal planes facing the camera) and the decal
    // editor open on the car's left side; the decal catalogue is the shipped DecalLibrary (a stripes pack, a logos pack).
    static (Settings, CarDecalLayers, ScreenController, CustomizationDecalsScreen) OpenDecalEditor(int gold, int limit)
    {
        var settings = ShopTests.NewPlayer();
        Money.ResetBalance(0, gold, 0, 0);
        var shower = ShopTests.ShowCurrentCar(settings);
        var plane = new CarPaint.PlaneDesc { origin = new Vector3(-2, -2, 10), axisX = new Vector3(4, 0, 0), axisY = new Vector3(0, 4, 0) };
        Set(shower.carVisual.carPaint, "_planes", new[] { plane, plane, plane });
        var ui = ShopTests.Garage();
        var editor = ui.GetScreen<CustomizationDecalsScreen>();
        editor.LIMIT_DECALS_PER_SIDE = limit;                              // the decals a side takes in this test
        ui.PushScreen(editor);
        PlayerLoop.Run(5);
        return (settings, shower.carVisual.settings.GetDecalSetById(Settings.customPresetId), ui, editor);
    }

    // The "add decal" popup: a pack from the categories, then its first decal.
    static void Pick(ScreenController ui, string pack)
    {
        var select = ui.PushPopup<DecalSelestionScreen>();
        PlayerLoop.Run(3);
        Get<DecalSetList>(select, "categories").grid.transform.Find(pack).SendMessage("OnClick");
        PlayerLoop.Run(2);
        select.decalIcons[0].SendMessage("OnClick");
        PlayerLoop.Run(5);
    }

    // Job 47: the player picks a stripe from the catalogue for the car's left side, pinches it to twice the size
    // turned a quarter, drags it along the car, mirrors the side onto the right, adds a logo and puts it under the
    // stripe, clears the left side and pays: the car's custom decal layers follow each step, and the profile's
    // DecalLayers keep the right side's stripe with its position, angle, scale and mirroring.
    [Fact]
    public void DecalsArePlacedOnTheCarAndSaved()
    {
        var (settings, layers, ui, editor) = OpenDecalEditor(40, 10);
        List<CarDecalDesc> Side(int view) => layers.GetLayersForView(view);
        Pick(ui, "Pack1_stripes");
        Assert.Same(editor, ui.current);
        var stripe = Assert.Single(Side(CarDecalLayers.LEFT));
        Assert.Equal(("Pack1_stripes", "stripe", 0.5f, 0f, 1f), (stripe.packId, stripe.decalId, stripe.x, stripe.angle, stripe.scale));

        Touch((0, 600, 300, TouchPhase.Began), (1, 700, 300, TouchPhase.Began));
        Touch((0, 600, 300, TouchPhase.Stationary), (1, 600, 500, TouchPhase.Moved));
        Touch((0, 600, 500, TouchPhase.Ended), (1, 600, 500, TouchPhase.Ended));
        Assert.Equal(2f, stripe.scale, 3);
        Assert.Equal(90f, stripe.angle, 3);

        UICamera.lastHit = new RaycastHit { collider = editor.decalsList.Placer.tapZone.GetComponent<Collider>() };
        Touch((0, 640, 360, TouchPhase.Began));
        Touch((0, 700, 360, TouchPhase.Moved));
        Touch((0, 700, 360, TouchPhase.Ended));
        Assert.True(stripe.x > 0.5f, "dragged right: " + stripe.x);
        Assert.Equal(0.5f, stripe.y, 3);
        var movedX = stripe.x;

        editor.mirrorButton.SendMessage("OnClick");
        PlayerLoop.RunFor(2f);
        var mirrored = Assert.Single(Side(CarDecalLayers.RIGHT));
        Assert.Equal((1 - movedX, 270f, true), (mirrored.x, mirrored.angle, mirrored.flipped));

        Pick(ui, "Pack2_Logos");
        Assert.Equal(new[] { "stripe", "logo" }, Side(CarDecalLayers.LEFT).Select(d => d.decalId));
        PlayerLoop.Run(2);
        editor.buttonDownInLayer.SendMessage("OnClick");
        PlayerLoop.Run(2);
        Assert.Equal(new[] { "logo", "stripe" }, Side(CarDecalLayers.LEFT).Select(d => d.decalId));

        editor.clearButton.SendMessage("OnClick");
        PlayerLoop.Run(2);
        Assert.Empty(Side(CarDecalLayers.LEFT));

        editor.buyButton.SendMessage("OnClick");
        Assert.Equal(36, settings.fund.premium);
        var saved = settings.currentCar.CustomDecals;
        Assert.Empty(saved.LeftLayer);
        var right = Assert.Single(saved.RightLayer);
        Assert.Equal(((short)11, (short)(270 * 90), (short)2000, (short)((1 - movedX) * 1000), (short)500, true),
            (right.ShortDecalId, right.Angle, right.Scale, right.X, right.Y, right.Flipped));
        Assert.Equal(Settings.customPresetId, settings.currentCar.PaintId);
    }

    // Job 47, rules: a logo keeps its orientation when mirrored (only x and angle are reflected); a side at its decal
    // limit takes no duplicate; decals the gold can't pay for open the bank and nothing is saved. Back in the editor,
    // the back button asks with the exit popup: its ok stays in the editor, its exit leaves it without the decals.
    [Fact]
    public void DecalRulesLimitMirrorAndPayment()
    {
        var (settings, layers, ui, editor) = OpenDecalEditor(3, 1);
        Pick(ui, "Pack2_Logos");
        var logo = Assert.Single(layers.GetLayersForView(CarDecalLayers.LEFT));
        logo.angle = 30f;
        editor.buttonDuplicate.SendMessage("OnClick");
        PlayerLoop.Run(2);
        Assert.Single(layers.GetLayersForView(CarDecalLayers.LEFT));

        editor.mirrorButton.SendMessage("OnClick");
        PlayerLoop.RunFor(2f);
        var mirrored = Assert.Single(layers.GetLayersForView(CarDecalLayers.RIGHT));
        Assert.Equal((0.5f, 330f, false), (mirrored.x, mirrored.angle, mirrored.flipped));

        editor.buyButton.SendMessage("OnClick");
        PlayerLoop.Step();
        Assert.IsType<GoToBank>(ui.current);
        Assert.Equal(3, settings.fund.premium);
        Assert.Null(settings.currentCar.CustomDecals);

        ui.PopScreenTo<CustomizationDecalsScreen>();
        CarInfoDesk.Instance.backButton.SendMessage("OnClick");
        PlayerLoop.Step();
        Assert.Equal("Customisation_exit_popup", ui.currentScreen);
        ui.current.transform.Find("ok").SendMessage("OnClick");
        Assert.Same(editor, ui.current);
        PlayerLoop.Step();
        CarInfoDesk.Instance.backButton.SendMessage("OnClick");
        ui.current.transform.Find("exit").SendMessage("OnClick");
        Assert.True(ui.IsTop<GarageMenu>());
        Assert.Empty(layers.GetLayersForView(CarDecalLayers.LEFT));
        Assert.Equal(3, settings.fund.premium);
        Assert.Null(settings.currentCar.CustomDecals);
    }
}
