using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Net;
using System.Threading;
using com.cyrevex.dragracing.protocol.store;
using Soomla;
using Soomla.Store;
using Thrift.Protocol;
using UnityEngine;
using Xunit;
using static TestGame;

// The car economy and the store (jobs.md sections F and G) through the game's own code. The billing stand-in
// answers unpaid: a market purchase completes only when the test itself sets it there (SetTestPurchase, with the
// receipt the market hands on); the store's market-purchase event then runs the game's purchase check.
public class ShopTests
{
    /// <summary>A new player with empty balances and no pending store records.</summary>
    internal static Settings NewPlayer()
    {
        var settings = TestGame.NewPlayer();
        KeyValueStorage.DeleteKeyValue("INTERNAL_PURCHASES");
        return settings;
    }

    /// <summary>The garage scene's objects the shop screens lean on: the main camera with its fader, the car
    /// shower, the info desk, and the garage screen on top.</summary>
    internal static ScreenController Garage()
    {
        Showroom();
        InfoDesk();
        var controller = Ui();
        controller.PushScreen<GarageMenu>();
        return controller;
    }

    // ---------------------------------------------------------------- store (G)

    static MoneyPack goldPack;
    static ShopProduct offerProduct;

    /// <summary>The scene's ShopDescription with the bank's packs (the gold one: 100 gold for 1.99) and one product (an
    /// offer, 4.99): it sets up the store and its purchase check once per run, as the first scene does; later tests
    /// give its catalogue to the store again.</summary>
    static MoneyPack Store()
    {
        if (ShopDescription.IsInited())
        {
            SoomlaStore.Initialize(() => false, ShopDescription.StoreAssets, Settings.DeviceId, null, null);
        }
        else
        {
            var packs = Resources.Load<GameObject>("Bank").GetComponentsInChildren<MoneyPack>(true).ToList();
            goldPack = packs.Find(p => p.currencyType == Money.Type.Premium);
            var productGo = PlayerLoop.CreatePrefab("offer_1");
            Resources.Register("ShopTests/offer_1", productGo);
            offerProduct = productGo.AddComponent<ShopProduct>();
            offerProduct.packName = "offer_1";
            offerProduct.defaultPrice = 4.99f;
            offerProduct.uniqItemId = 9;
            Set(offerProduct, "productMarketId_gamekit", "com.game.offer1");
            var go = new GameObject("Shop");
            go.SetActive(false);
            var shop = go.AddComponent<ShopDescription>();
            Set(shop, "moneyPacks", packs);
            Set(shop, "products", new List<ShopProduct> { offerProduct });
            Set(shop, "specialMoneyProducts", new List<ShopProduct>());
            go.SetActive(true);
        }
        foreach (var id in new[] { "currency_premium_unchecked", "currency_common_unchecked", "com.game.offer1", "com.game.offer1_unchecked" })
            StoreInfo.GetItemByItemId(id).ResetBalance(0);
        Money.ResetBalance(0, 10, 0, 500);
        return goldPack;
    }

    /// <summary>Runs frames until the condition holds or 10 s have passed (the purchase check runs on a thread).</summary>
    static void RunUntil(Func<bool> condition)
    {
        var clock = System.Diagnostics.Stopwatch.StartNew();
        while (!condition() && clock.ElapsedMilliseconds < 10000)
        {
            PlayerLoop.Step();
            System.Threading.Thread.Sleep(1);
        }
    }

    /// <summary>The purchases recorded for checking (KeyValueStorage INTERNAL_PURCHASES, ids joined by ';').</summary>
    static string Pending() => KeyValueStorage.GetValue("INTERNAL_PURCHASES") ?? "";

    /// <summary>What the billing hands the store's market-purchase callback with a paid order.</summary>
    static Dictionary<string, string> Receipt() => new Dictionary<string, string>
    {
        ["orderId"] = "GPA.1", ["originalJson"] = "{\"productId\":\"com.game.gold100\"}", ["signature"] = "c2ln",
    };

    // Job 51: the player buys the gold pack. Unpaid at the billing nothing is credited and no listener hears of it;
    // paid (the test's own call), the market callback runs the purchase check, which moves the pack's 100 gold from
    // the unchecked currency into the bought one: the fund grows, the listener is told, the payment is recorded and
    // no purchase is left pending.
    [Fact]
    public void GoldPackIsCreditedOnlyAfterAPaidPurchasePassesTheCheck()
    {
        var settings = NewPlayer();
        var pack = Store();
        var item = pack.GetItem();
        int heard = 0;

        Assert.True(ShopDescription.Purchase(item, "p1", vg => heard++, (id, reason) => { }));
        PlayerLoop.Run(5);
        Assert.Equal(10, settings.UpdateAndGetFund().premium);
        Assert.Equal(0, StoreInfo.GetItemByItemId("currency_premium_unchecked").GetBalance());
        Assert.Equal(0, heard);

        SoomlaStore.SetTestPurchase("com.game.gold100", Receipt());
        Assert.True(ShopDescription.Purchase(item, "p2", vg => heard++, (id, reason) => { }));
        Assert.Equal(10, settings.UpdateAndGetFund().premium);     // paid, not yet checked
        RunUntil(() => heard > 0 && Pending() == "");

        Assert.Equal(1, heard);
        Assert.Equal(110, settings.UpdateAndGetFund().premium);
        Assert.Equal(100, StoreInfo.GetItemByItemId("currency_premium10_bought").GetBalance());
        Assert.Equal(0, StoreInfo.GetItemByItemId("currency_premium_unchecked").GetBalance());
        Assert.Empty(Pending());
        Assert.Equal(1, settings.profile.Analytics.PaymentBase.Pay_number);
        Assert.Equal(1, settings.profile.ProgressEvents.PurchaseNumber);
        Assert.Equal(100, settings.profile.Analytics.ExtProfile.Total_premium.Bought);
    }

    // Job 51, the check's guards: a market callback without the order's JSON and signature is not checked and
    // credits nothing; a pack whose unchecked currency doesn't hold the amount (a replayed or forged callback)
    // is refused by ConsumeInternal.
    [Fact]
    public void PurchaseWithoutReceiptOrPaymentIsNotCredited()
    {
        var settings = NewPlayer();
        var item = Store().GetItem();

        ShopDescription.OnMarketPurchase(item, "p", new Dictionary<string, string> { ["orderId"] = "GPA.2" });
        PlayerLoop.Run(20);
        Assert.Empty(Pending());
        Assert.Equal(10, settings.UpdateAndGetFund().premium);

        ShopDescription.OnMarketPurchase(item, "p", Receipt());    // nothing was paid at the billing
        Assert.NotEmpty(Pending());
        RunUntil(() => Pending() == "");
        Assert.Equal(10, settings.UpdateAndGetFund().premium);
        Assert.Empty(Pending());
    }

    // Job 51 in the bank: the gold pack's button of the bank opened from the garage starts its purchase; the billing
    // refuses it (unpaid: nothing credited) and the store's cancel ends the button's wait at once (its loading icon
    // goes, not after the 10 s timeout), so the next tap buys: paid, it is credited. The bank's close button leads back.
    [Fact]
    public void RefusedPurchaseUnlocksTheBankAtOnce()
    {
        var settings = NewPlayer();
        Store();
        var controller = Garage();
        controller.ShowBank(ScreenController.Transition2Bank.ShopCommon, Money.Type.Premium);
        Assert.True(controller.IsTop<BankScreen>());
        var button = controller.GetScreen<BankScreen>().GetComponentsInChildren<MoneyPackButton>()
            .Single(b => b.MoneyPack.currencyType == Money.Type.Premium);
        var loading = button.transform.parent.Find("icon_loading").gameObject;

        button.SendMessage("OnClick");
        Assert.True(loading.activeSelf);
        PlayerLoop.Run(2);
        Assert.False(loading.activeSelf);
        Assert.Equal(10, settings.UpdateAndGetFund().premium);

        SoomlaStore.SetTestPurchase("com.game.gold100", Receipt());
        button.SendMessage("OnClick");
        RunUntil(() => settings.UpdateAndGetFund().premium == 110 && Pending() == "");
        Assert.Equal(110, settings.UpdateAndGetFund().premium);
        Assert.False(loading.activeSelf);
        controller.GetScreen<BankScreen>().transform.Find("close").SendMessage("OnClick");
        Assert.True(controller.IsTop<GarageMenu>());
    }

    /// <summary>A loopback double of the game's store and log servers (StoreService, JSON Thrift over HTTP): it keeps
    /// each call's request by method name and answers what `answer` gives for the method.</summary>
    sealed class StoreServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();
        public readonly string Address;
        public readonly List<(string method, object request)> Calls = new List<(string, object)>();

        public StoreServer(Func<string, object> answer)
        {
            Address = LoopbackUrl("/store/");
            listener.Prefixes.Add(Address);
            listener.Start();
            new Thread(() =>
            {
                try { while (true) Answer(listener.GetContext(), answer); }
                catch (HttpListenerException) { }
                catch (ObjectDisposedException) { }
            }) { IsBackground = true }.Start();
        }

        void Answer(HttpListenerContext context, Func<string, object> answer)
        {
            var body = new System.IO.MemoryStream();
            context.Request.InputStream.CopyTo(body);
            var input = new TJSONProtocol(new Thrift.Transport.TMemoryBuffer(body.ToArray()));
            var call = input.ReadMessageBegin();
            var args = (TBase)Activator.CreateInstance(typeof(StoreService).GetNestedType(call.Name + "_args"));
            args.Read(input);
            input.ReadMessageEnd();
            lock (Calls) Calls.Add((call.Name, args.GetType().GetProperty("Request").GetValue(args)));
            var result = (TBase)Activator.CreateInstance(typeof(StoreService).GetNestedType(call.Name + "_result"));
            result.GetType().GetProperty("Success").SetValue(result, answer(call.Name));
            var output = new Thrift.Transport.TMemoryBuffer();
            var reply = new TJSONProtocol(output);
            reply.WriteMessageBegin(new TMessage(call.Name, TMessageType.Reply, call.SeqID));
            result.Write(reply);
            reply.WriteMessageEnd();
            var bytes = output.GetBuffer();
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }

        public List<T> Requests<T>(string method)
        {
            lock (Calls) return Calls.Where(c => c.method == method).Select(c => (T)c.request).ToList();
        }

        public void Dispose() => listener.Stop();
    }

    // Job 51 on Android: the store's loader polls the store server for purchases to collect once the player is signed
    // in. A paid purchase goes through the store's validation events: the game has the store server validate the
    // order (androidValidate: the player, the purchase JSON, the order id), which makes the loader poll again at once,
    // and logs the purchase with the log server (logGooglePlayPurchase: the product and its purchase token); the
    // game's own check credits it.
    [Fact]
    public void PaidAndroidPurchaseIsValidatedAndLoggedWithTheServers()
    {
        var platform = Application.platform;
        try
        {
            Application.platform = RuntimePlatform.Android;
            var settings = NewPlayer();
            SignedIn("uuid-7");
            using (var server = new StoreServer(method =>
                method == "androidValidate" ? new AndroidValidateResponse { EncryptResult = "ok" }
                : method == "logGooglePlayPurchase" ? new LogGooglePlayPurchaseResponse { Result = LogPurchaseResult.SUCCESS }
                : (object)new StoreGetAllPurchasesResponse { Status = StoreStatus.SUCCESS, ItemsStoreInfoList = new List<StorePurchasedItem>() }))
            {
                Set(WebGlServerSettings.Instance, "productionAddr", server.Address);
                Set(WebGlServerSettings.Instance, "delaySecondsByTypeList", new List<WebGlDelaySecondsByType>
                {
                    new WebGlDelaySecondsByType { delayType = SoomlaStoreWebGlLoaderCircleUpdateDelay.Fast, seconds = 600 },
                });
                Set(LogStoreSettings.Instance, "productionAddr", server.Address);
                var item = Store().GetItem();
                var sleepEnd = typeof(AndroidStoreLoader).GetField("_sleepEndTime", BindingFlags.NonPublic | BindingFlags.Static);
                RunUntil(() => server.Requests<StoreGetAllPurchasesRequest>("storeGetAllPurchases").Count == 1
                    && (float)sleepEnd.GetValue(null) > Time.unscaledTime);            // its answer taken, the loader waits
                Assert.Equal("uuid-7", server.Requests<StoreGetAllPurchasesRequest>("storeGetAllPurchases")[0].UserUUID);

                var receipt = Receipt();
                receipt["purchaseToken"] = "token-1";
                SoomlaStore.SetTestPurchase("com.game.gold100", receipt);
                ShopDescription.Purchase(item, "p7", null, null);
                RunUntil(() => server.Calls.Count >= 4 && settings.UpdateAndGetFund().premium == 110);

                var validate = Assert.Single(server.Requests<AndroidValidateRequest>("androidValidate"));
                Assert.Equal("uuid-7", validate.UserUUID);
                Assert.Equal("{\"productId\":\"com.game.gold100\"}", validate.EncriptContent);
                Assert.Equal("GPA.1", validate.OrderId);
                var log = Assert.Single(server.Requests<LogGooglePlayPurchaseRequest>("logGooglePlayPurchase"));
                Assert.Equal("uuid-7", log.Uuid);
                Assert.Equal("com.game.gold100", log.ProductId);
                Assert.Equal("token-1", log.PurchaseToken);
                Assert.Equal(2, server.Requests<StoreGetAllPurchasesRequest>("storeGetAllPurchases").Count);
                Assert.Equal(110, settings.UpdateAndGetFund().premium);
            }
        }
        finally { Application.platform = platform; }
    }

    // Job 52: a purchase paid at the billing (the test's own call) whose check the app stopped before stays recorded
    // (INTERNAL_PURCHASES), as does one whose payment never came; the next start's garage (GarageInitializer, through
    // ShopDescription.OnLoaded) checks them: the paid one is credited, the unpaid one dropped without crediting.
    [Fact]
    public void PendingPurchaseIsCheckedAndCreditedOnNextStart()
    {
        NewPlayer();
        var item = Store().GetItem();
        SoomlaStore.SetTestPurchase("com.game.gold100", Receipt());
        ShopDescription.Purchase(item, "p3", null, null);
        PlayerLoop.Step();                                          // paid: recorded, its check starts
        PurchaseCheck.AddInternal("{\"productId\":\"com.game.gold100\"}", "c2ln", item.ID, "p4");   // never paid
        Assert.Equal(2, Pending().Split(';').Length);
        PlayerLoop.Reset();                                         // the app stops before the check ends

        GarageScene(Ui());
        RunUntil(() => Pending() == "");

        Assert.Empty(Pending());
        Assert.Equal(110, Settings.Instance.UpdateAndGetFund().premium);
        Assert.Equal(0, StoreInfo.GetItemByItemId("currency_premium_unchecked").GetBalance());
    }

    // Job 54: the scene's offer manager holds a poor-man offer (a Race Engine card, a turbo and 5000 for 4.99) and a
    // car lure, both for the won level_1_3. The poor-man offer, started for the current car, is on a day later: the
    // garage's offer button shows it and opens its popup once by itself (price, saving, cards), whose later button
    // closes it. From the button again, its purchase unpaid at the billing grants nothing, and the store's cancel ends
    // its purchase window at once; paid (the test's own call) and checked, the offer's product is consumed and the
    // offer is applied and accepted. The lure, started next, opens its own popup, whose get button buys it.
    [Fact]
    public void OfferIsGrantedOnlyWhenItsPurchaseIsPaidAndChecked()
    {
        var settings = NewPlayer();
        Store();
        var managerGo = new GameObject("OfferManager");
        managerGo.SetActive(false);
        var manager = managerGo.AddComponent<OfferManager>();
        manager.poorManOfferContainer = new GameObject("offers").AddComponent<PoorManOfferContainer>();
        manager.offerUpgradeCarLure = new GameObject("lures").AddComponent<OfferUpgradeCar>();
        var mission = new GameObject("level_1_3").AddComponent<LevelData>();
        mission.carClass = InfoCarData.CarClass.Chapter1;
        mission.transform.parent = new GameObject("chapter_1").transform;
        settings.profile.Stats[mission.name] = new NetworkModel.LevelStats { LevelName = mission.name, IsWon = true };
        T Offer<T>(Component container) where T : MonoBehaviour
        {
            var go = new GameObject(typeof(T).Name);
            go.transform.parent = container.transform;
            var o = go.AddComponent<T>();
            foreach (var (field, value) in new (string, object)[] { ("mission", mission), ("product", offerProduct), ("addMoney", new Money(5000, 0)),
                ("commonMoney", UnityEngine.Object.FindObjectOfType<ShopDescription>()), ("premiumMoney", UnityEngine.Object.FindObjectOfType<ShopDescription>()),
                ("blackMarketPacks", Resources.Load<GameObject>("black_market").GetComponentInChildren<BlackMarketPacks>(true)) })
                Set(o, field, value);
            var mods = Get<UpgradeData2.UpgradeList>(o, "modsList");
            mods.SetUpgrade(UpgradeData2.UpgradeCategory.Engine, UpgradeData2.UpgradeGrade.Race, 0);
            mods.turboCharged = true;
            return o;
        }
        var offer = Offer<PoorManOffer>(manager.poorManOfferContainer);
        var lure = Offer<OfferUpgradeCarLure>(manager.offerUpgradeCarLure);
        lure.timeLimitation = 3600;
        managerGo.SetActive(true);
        PlayerLoop.Step();
        offer.StartOffer();
        UnbiasedTime.Instance.SetServerTime(DateTime.Now.AddDays(1).AddMinutes(1));

        var controller = Garage();
        var popup = Assert.IsType<PoorManOfferPopup>(controller.current);
        Assert.Equal("4.99 ", popup.priceRealLbl.text);
        Assert.Equal("x1", popup.upgradeNum.text);
        Assert.NotEmpty(popup.savingLbl.text);
        PlayerLoop.Step();
        popup.laterButton.SendMessage("OnClick");
        Assert.True(controller.IsTop<GarageMenu>());
        var button = controller.current.GetComponentInChildren<OfferButton>().button;
        Assert.True(button.gameObject.activeSelf);

        button.SendMessage("OnClick");
        Assert.Same(popup, controller.current);
        popup.getButton.SendMessage("OnClick");
        Assert.True(offer.WaitPurchase());
        Assert.True(controller.IsTop<GarageMenu>());
        PlayerLoop.Run(5);
        Assert.False(offer.WaitPurchase());
        Assert.Equal(0, offer.GetOfferData().StartPurchase);
        Assert.False(offer.GetOfferData().Accept);
        Assert.Equal(500, settings.fund.common);

        SoomlaStore.SetTestPurchase("com.game.offer1", Receipt());
        button.SendMessage("OnClick");
        popup.getButton.SendMessage("OnClick");
        var paid = (PurchasableVirtualItem)StoreInfo.GetItemByItemId("com.game.offer1_unchecked");
        RunUntil(() => offer.GetOfferData().Accept && Pending() == "");

        Assert.True(offer.GetOfferData().Accept);
        Assert.Equal(5500, settings.fund.common);
        Assert.Equal(1, settings.GetFreeUpgradeCardsByClass("Chapter1")[UpgradeData2.UpgradeCategory.Engine][UpgradeData2.UpgradeGrade.Race]);
        Assert.True(settings.GetMyCar("compact_coupe").Upgrades.TurboCharged);
        Assert.Equal(0, offerProduct.GetItem().GetBalance());
        Assert.Equal(0, paid.GetBalance());
        Assert.Contains("", settings.profile.ProgressEvents.VirtualGoods["com.game.offer1"].Payloads);

        RunUntil(() => !settings.IsRatingUpdating && controller.IsTop<GarageMenu>());    // the car's new rating
        manager.offerUpgradeCarLure.CheckLures();
        manager.UpdateButton();
        var lurePopup = Assert.IsType<UpgradeCarLurePopup>(controller.current);
        PlayerLoop.Step();
        lurePopup.transform.Find("getButton").SendMessage("OnClick");
        Assert.True(lure.WaitPurchase());
        Assert.True(controller.IsTop<GarageMenu>());
    }

    /// <summary>The player signed in to the game's services with this UUID.</summary>
    static void SignedIn(string uuid)
    {
        Set(JcServiceContainer.GameObject.GetComponentInChildren<JcLoginServiceWorker>(), "_userUUID", uuid);
    }

    // Job 53 (the page itself: BootTests.WebStoreOpensTheStandInsPaymentPage): when the store server (JSON Thrift
    // over HTTP, here a double on 127.0.0.1) answers the page request with a status other than SUCCESS, the store
    // loader gives no page but the status as the error.
    [Fact]
    public void WebStoreErrorStatusGivesNoPage()
    {
        NewPlayer();
        SignedIn("uuid-7");
        using (var server = new StoreServer(method => new WebGlStoreGetPurchaseUrlResponse { Status = WebGlStoreStatus.ERROR }))
        {
            Set(WebGlServerSettings.Instance, "productionAddr", server.Address);
            SoomlaStoreWebGlLoaderResultBase<string> page = null;
            new WebGlStoreLoader().GetStoreUrl("com.game.gold100", "p6", r => page = r);
            RunUntil(() => page != null);
            Assert.Null(page.Data);
            Assert.Equal("ERROR", page.ErrorMessage);
        }
    }

    // Job 55: a spend takes the bought currency first and the earned rest, and is logged by spend type; a price
    // the fund can't cover changes nothing; AddIt credits the earned balance.
    [Fact]
    public void SpendTakesBoughtMoneyFirstAndRefusesWhatTheFundCannotCover()
    {
        var settings = NewPlayer();
        Money.ResetBalance(5, 20, 300, 1000);

        Assert.True(new Money(400, 10).SpendIt(Money.SpendType.Fuel));
        Assert.Equal(0, StoreInfo.GetItemByItemId("currency_common_bought").GetBalance());
        Assert.Equal(900, StoreInfo.GetItemByItemId("currency_common").GetBalance());
        Assert.Equal(0, StoreInfo.GetItemByItemId("currency_premium10_bought").GetBalance());
        Assert.Equal(15, StoreInfo.GetItemByItemId("currency_premium10").GetBalance());
        var ext = settings.profile.Analytics.ExtProfile;
        Assert.Equal(400, ext.Spend_common.Single(s => s.SpendType == (int)Money.SpendType.Fuel).Amount);
        Assert.Equal(300, ext.BalanceInfo.SoftConsume);             // only the bought part counts as consumed
        Assert.Equal(5, ext.BalanceInfo.HardConsume);

        Assert.False(new Money(100, 16).SpendIt(Money.SpendType.Car));
        Assert.Equal(900, settings.fund.common);
        Assert.Equal(15, settings.fund.premium);

        Assert.True(Money.AddIt(new Money(50, 2)));
        Assert.Equal(950, settings.fund.common);
        Assert.Equal(17, settings.fund.premium);
        Assert.Equal(950, StoreInfo.GetItemByItemId("currency_common").GetBalance());
    }

    // ---------------------------------------------------------------- car economy (F)

    /// <summary>The car shop (ShopListScreen2) over the garage, its list showing every car on sale, with
    /// `select` picked.</summary>
    internal static ShopMenu Shop(ScreenController controller, string select)
    {
        var screen = controller.PushScreen<ShopMenu>();
        PlayerLoop.RunUntil(() =>
        {
            screen.carList.SelectCar(select);                        // the player picks the car in the list
            return screen.carList.currentCar?.name == select && screen.currentCar?.name == select;
        }, 30);
        return screen;
    }

    // Job 40: the player buys the street sedan (22 000) in the car shop: the price is spent, the car joins the
    // profile in the shop's street paint and becomes the current car, and the shop goes back to the garage; its
    // race upgrade is then paid in gold (30). The Mustang (45 000) is more than the player's money: nothing is
    // bought and the bank is offered (the lack-of-money popup, on the money tab) for the car's purchase.
    [Fact]
    public void CarBoughtInTheShopJoinsTheProfileAndTheBankOpensWhenGoldIsShort()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 40, 0, 30000);
        var controller = Garage();
        var shop = Shop(controller, "street_sedan");
        Assert.Equal("street_sedan", shop.currentCar.name);
        Assert.False(shop.carRacePresetMobile.toggles[5].gameObject.activeInHierarchy);   // no custom livery for a car not owned

        shop.buyButtonCommon.SendMessage("OnClick");
        Assert.Equal(8000, settings.fund.common);
        var car = settings.GetMyCar("street_sedan");
        Assert.NotNull(car);
        Assert.False(car.Upgrades.RaceMod);
        Assert.Equal(CarVisualSettings.LoadSettingsByCarName("street_sedan").Presets.Find(p => p.Special).Id, car.PaintId);
        Assert.Equal("street_sedan", settings.profile.CurrentCar);
        Assert.True(controller.IsTop<GarageMenu>());

        shop = Shop(controller, "street_sedan");
        shop.blueprintUpgradeRace.SendMessage("OnClick");
        Assert.True(car.Upgrades.RaceMod);
        Assert.Equal(10, settings.fund.premium);

        shop = Shop(controller, "ford_mustang_boss_302");
        shop.buyButtonCommon.SendMessage("OnClick");
        Assert.False(settings.HasCar("ford_mustang_boss_302"));
        Assert.Equal(8000, settings.fund.common);
        Assert.True(controller.IsTop<GoToBank>());
        Assert.Equal("ShopCommon", BankScreen.Transition);
        Assert.Equal(Money.Type.Common, controller.GetScreen<BankScreen>().moneyType);
    }

    // Jobs 40 and 44: the blueprint-only muscle car can't be bought; once its 40 street blueprints are collected
    // the shop's Get button unlocks it for free; with its race blueprints the shop offers the race upgrade
    // (UpgradeIt), which turns the owned car into its race version.
    [Fact]
    public void BlueprintCarIsUnlockedWithItsBlueprintsThenRaceModded()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 150, 0, 1000);
        var controller = Garage();
        Assert.False(CarBlueprints.AddBlueprintPart("muscle_gt", 39));
        Assert.True(CarBlueprints.AddBlueprintPart("muscle_gt"));     // the 40th street part completes it
        var shop = Shop(controller, "muscle_gt");
        Assert.True(shop.blueprintGetStreet.activeSelf);

        shop.blueprintGetStreet.SendMessage("OnClick");
        Assert.True(settings.HasCar("muscle_gt"));
        Assert.Contains("muscle_gt", settings.profile.UnlockedCars);
        Assert.Equal(1000, settings.fund.common);
        Assert.Equal(0, CarBlueprints.GetBlueprintPartsCollected("muscle_gt")); // now counting race parts

        CarBlueprints.FillAllBlueprintParts("muscle_gt");
        shop = Shop(controller, "muscle_gt");
        Assert.True(shop.blueprintUpgradeRace.activeSelf);
        shop.blueprintUpgradeRace.SendMessage("OnClick");
        var car = settings.GetMyCar("muscle_gt");
        Assert.True(car.Upgrades.RaceMod);
        Assert.Equal(CarVisualSettings.LoadSettingsByCarName("muscle_gt").Presets.Find(p => p.RaceOnly).Id, car.PaintId);
        Assert.Equal(InfoCarData.instance.CarInfoByName("muscle_gt").raceRaiting.stockRaiting, car.Rating, 3);
    }

    // Job 44: race blueprints won in multiplayer for a multiplayer-only car first fill its street blueprints;
    // once full, the garage's start-up gives the player the car. Its upgrade screen shows the race blueprints
    // collected and their price (the car's gold price); bought there, they are all the car's and the car shop
    // opens on it, offering its race upgrade.
    [Fact]
    public void MultiplayerBlueprintsGiveTheCarWhenComplete()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 250, 0, 0);
        settings.profile.Blueprints.Add(new NetworkModel.Blueprint("track_proto", 50, 15));
        CarBlueprints.CheckMultiplayerBlueprints();
        var bp = settings.profile.Blueprints.Single(b => b.Car == "track_proto");
        Assert.Equal(60, bp.StreetParts);
        Assert.Equal(5, bp.RaceParts);

        CarBlueprints.ProcessMultiplayerBlueprints();
        Assert.True(settings.HasCar("track_proto"));
        Assert.False(settings.GetMyCar("track_proto").Upgrades.RaceMod);
        Assert.Empty(CarBlueprints.carsToGive);

        settings.profile.CurrentCar = "track_proto";
        var controller = Garage();
        var upgrade = controller.PushScreen<UpgradeScreen>();
        PlayerLoop.Run(2);
        Assert.Equal("5/60", upgrade.blueprintCountLabel.text);
        Assert.Equal(new Money(0, 200).ToStringPremium(true), upgrade.blueprintPrice.text);
        upgrade.blueprintBuyButton.SendMessage("OnClick");
        Assert.Equal(50, settings.fund.premium);
        Assert.Equal(60, CarBlueprints.GetBlueprintPartsCollected("track_proto"));
        Assert.True(controller.IsTop<ShopMenu>());
        PlayerLoop.Run(2);
        Assert.Equal("track_proto", controller.GetScreen<ShopMenu>().currentCar.name);
        Assert.True(controller.GetScreen<ShopMenu>().blueprintUpgradeRace.activeSelf);
    }

    // Job 45: a stock car's rating and drag times come from the opponents table (no simulated race): its
    // quarter- and half-mile times give the rating, and every distance's time is stored, then the profile saved.
    [Fact]
    public void StockCarRatingComesFromTheOpponentsTimes()
    {
        var settings = NewPlayer();
        var car = settings.AddCar("street_sedan", 1);
        car.Rating = 0;

        settings.UpdateRating(car, Settings.TimeType.Last, -1f, false);
        RunUntil(() => !settings.IsRatingUpdating);

        Assert.Equal(Opponents.GetRating(17.48f, 27.02f), car.Rating, 3);   // the catalogue's stock rating, 115
        Assert.Equal(17.48, car.DragTimes[Opponents.Distance.Quart].TypeTime[0], 3);
        Assert.Equal(27.02, car.DragTimes[Opponents.Distance.Half].TypeTime[0], 3);
        Assert.Equal(43.141, car.DragTimes[Opponents.Distance.Mile].TypeTime[0], 3);
        UnityEngine.Object.DestroyImmediate(settings);              // the saved profile holds it
        Assert.Equal(car.Rating, Settings.Instance.GetMyCar("street_sedan").Rating, 3);
    }

    /// <summary>The garage scene's thumbnail render rig: where the car stands, the camera, the wheel poser.</summary>
    internal static CarThumbnails ThumbnailRig()
    {
        var thumbnails = InfoCarData.instance.carThumbnails;
        thumbnails.rendPosition = new GameObject("rendPosition").transform;
        thumbnails.rendCamera = new GameObject("rendCamera").AddComponent<Camera>();
        thumbnails.wheelRotation = new GameObject("wheels").AddComponent<WheelRotation>();
        return thumbnails;
    }

    /// <summary>The garage's car shower with the player's current car (the compact coupe, in the shop's street
    /// paint) on show, its paint set holding the car's custom preset.</summary>
    internal static CarShower ShowCurrentCar(Settings settings)
    {
        var showerGo = new GameObject("CarShower");
        showerGo.SetActive(false);
        var shower = Fill(showerGo.AddComponent<CarShower>());
        shower.resetOnStart = false;
        showerGo.SetActive(true);
        shower.car = (GameObject)UnityEngine.Object.Instantiate(Resources.Load("CarGarage/compact_coupe"));
        var shipped = (CarVisualSettings)Resources.Load("CarVisualSettings/compact_coupe_settings");
        settings.currentCar.PaintId = shipped.Presets.Find(p => p.Special).Id;
        shower.carVisual.carPaint.Settings = CarVisualSettings.LoadSettingsByCarName("compact_coupe");
        return shower;
    }

    // Job 41: one of two Engine cards of the Common grade is dragged into the first Engine slot of the current car (the
    // compact coupe) and installed: the part's price (class base price x category mod x max rating / class rating) is
    // spent, the card is used and the part is in the car's saved upgrades. A second card the money can't pay for
    // stays in the inventory, the slot stays empty and the bank is offered.
    [Fact]
    public void UpgradePartIsInstalledAndPaidForOrTheBankOpens()
    {
        var settings = NewPlayer();
        {
            const UpgradeData2.UpgradeCategory engine = UpgradeData2.UpgradeCategory.Engine;
            settings.AddUpgradeCard(InfoCarData.CarClass.Chapter1, engine, UpgradeData2.UpgradeGrade.Common);
            settings.AddUpgradeCard(InfoCarData.CarClass.Chapter1, engine, UpgradeData2.UpgradeGrade.Common);
            settings.AddUpgradeCard(InfoCarData.CarClass.Chapter1, engine, UpgradeData2.UpgradeGrade.Uncommon);
            Money.ResetBalance(0, 0, 0, 1000);
            var car = settings.currentCar;
            Assert.Equal("compact_coupe", car.Model);
            var controller = Garage();
            var upgrade = controller.PushScreen<UpgradeScreen>();
            PlayerLoop.Run(2);
            upgrade.upgradeCategorySelector.currentCategory = engine;

            void Drag(UpgradeData2.UpgradeGrade grade, int slot)      // the card of the strip onto the slot, let go
            {
                var card = upgrade.upgradePartSelector.toggles.Select(t => t.GetComponent<UpgradePart>()).First(p => p.gameObject.activeSelf && p.grade == grade);
                card.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
                upgrade.upgradePartSelector.dragPart.transform.position = upgrade.carUpgradeSlots.slots[slot].root.GetComponent<Collider>().bounds.center;
                PlayerLoop.Run(2);
            }
            Drag(UpgradeData2.UpgradeGrade.Common, 0);
            Assert.Equal(600, upgrade.GetCurrentUpgradesCost().common, 3);   // 400 x 1.5 x 180 / 180
            upgrade.installButton.SendMessage("OnClick");

            Assert.Equal(400, settings.fund.common);
            Assert.Equal((int)UpgradeData2.UpgradeGrade.Common, settings.currentCar.Upgrades.Engine[0].Grade);
            Assert.Equal(1, settings.GetFreeUpgradeCardsByClass("Chapter1")[engine][UpgradeData2.UpgradeGrade.Common]);

            Drag(UpgradeData2.UpgradeGrade.Uncommon, 1);               // 1350: more than the 400 left
            upgrade.installButton.SendMessage("OnClick");
            Assert.Equal(400, settings.fund.common);
            Assert.Equal((int)UpgradeData2.UpgradeGrade.Nothing, settings.currentCar.Upgrades.Engine[1].Grade);
            Assert.Equal(1, settings.GetFreeUpgradeCardsByClass("Chapter1")[engine][UpgradeData2.UpgradeGrade.Uncommon]);
            Assert.True(controller.IsTop<GoToBank>());
            Assert.Equal("InstallUpgrade", BankScreen.Transition);
        }
    }

    // Job 50: the free crates taken (their timers running), an iron crate (500) from the black market: the price is
    // spent and the next reward of the crate table is granted (the drop position kept in the profile moves on), then
    // the reward screen shows it. A platinum crate the player's gold can't pay for grants nothing and offers the bank.
    [Fact]
    public void BlackMarketCrateIsPaidAndGrantsTheNextRewardOrTheBankOpens()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 10, 0, 800);
        BlackMarketTimer.instance.StartIronTimer();
        BlackMarketTimer.instance.StartPlatinumTimer();
        var controller = Garage();
        var screen = controller.PushScreen<BlackMarketScreen>();
        PlayerLoop.Run(2);

        screen.ironX1Pack.button.SendMessage("OnClick");
        Assert.Equal(300, settings.fund.common);
        Assert.Equal(1, settings.GetFreeUpgradeCardsByClass("Chapter1")[UpgradeData2.UpgradeCategory.Tires][UpgradeData2.UpgradeGrade.Street]);
        Assert.Equal(1, settings.profile.ProgressEvents.Blackmarket.DropItemIndex);
        Assert.True(controller.IsTop<BlackMarketRewardScreen>());

        controller.PopScreen();
        screen.platinumX1Pack.button.SendMessage("OnClick");
        Assert.Equal(10, settings.fund.premium);
        Assert.Equal(300, settings.fund.common);
        Assert.Equal(1, settings.profile.ProgressEvents.Blackmarket.DropItemIndex);
        Assert.True(controller.IsTop<GoToBank>());
        Assert.Equal("BlackMarketCrate", BankScreen.Transition);
    }

    // Job 43: the Street upgrade pack (30 gold) of the current car's class is bought in the upgrade shop: the gold
    // is spent, the pack's cards (two Engine cards of the Street grade) are the player's, and the pack's reveal
    // screen opens them one by one, then offers the way to the upgrade screen.
    [Fact]
    public void UpgradePackIsPaidAndItsCardsAreGranted()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 50, 0, 0);
        var controller = Garage();
        var upgradeShop = controller.PushScreen<UpgradeShop>();
        PlayerLoop.Run(2);

        upgradeShop.uiPacks[0].button.SendMessage("OnClick");
        Assert.Equal(20, settings.fund.premium);
        Assert.Equal(2, settings.GetFreeUpgradeCardsByClass("Chapter1")[UpgradeData2.UpgradeCategory.Engine][UpgradeData2.UpgradeGrade.Street]);
        Assert.True(controller.IsTop<UpgradeShopShow>());
        var show = controller.GetScreen<UpgradeShopShow>();
        Assert.Equal(2, show.rewards.Count);
        Assert.True(PlayerLoop.RunUntil(() => show.gotoUpgradeButton.gameObject.activeSelf, 300));
        Assert.All(show.GetComponentsInChildren<UndegroundPrizeBox>(), box => Assert.Equal(UpgradeData2.UpgradeGrade.Street, box.upgradePart.grade));

        show.gotoUpgradeButton.SendMessage("OnClick");
        Assert.True(controller.IsTop<UpgradeScreen>());
    }

    // Job 46: the player paints the current car (the compact coupe) in the custom paint shop: a colour from the
    // picker and the metallic finish, for the custom price plus the finish's price. The gold is spent, the paint
    // is saved as the car's custom paint and preset, and the car's custom thumbnail is rendered again.
    [Fact]
    public void CustomPaintIsPaidSavedAndItsThumbnailRendered()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 40, 0, 0);
        var png = System.IO.Path.Combine(CarThumbnails.APP_THUMBNAILS_PATH, CarThumbnails.ToTexName("compact_coupe", Settings.customPresetId) + ".png");
        System.IO.File.Delete(png);
        ThumbnailRig();
        var location = new GameObject("location");
        location.SetActive(false);
        location.AddComponent<LocationRenderSettings>().useGarageCubemap = true;
        location.SetActive(true);
        ShowCurrentCar(settings);
        var controller = Garage();
        var screen = controller.PushScreen<CustomizationCustomScreen>();
        PlayerLoop.Run(2);

        screen.colorPicker.color = new Color(1f, 0f, 0f, 1f);
        screen.materialSelector.currentMaterial = ClearCoatType.METALLIC;
        PlayerLoop.Run(2);
        screen.buyButton.SendMessage("OnClick");

        Assert.Equal(15, settings.fund.premium);
        var paid = settings.currentCar;
        Assert.Equal(Settings.customPresetId, paid.PaintId);
        Assert.Equal(1.0, paid.CustomPaint.R, 3);
        Assert.Equal(0.0, paid.CustomPaint.G, 3);
        Assert.Equal((int)ClearCoatType.METALLIC, paid.CustomPaint.Coat);
        Assert.False(controller.IsTop<CustomizationCustomScreen>());
        PlayerLoop.RunUntil(() => System.IO.File.Exists(png), 100);
        Assert.True(System.IO.File.Exists(png));
        Assert.False(paid.CustomPresetInfo.NeedGenerateThumbnail);
    }

    // Job 48: the player picks a sport rim (30 gold) in the wheel shop's rim list and buys it: the gold is spent
    // and the rim is fitted as the car's custom wheel paint, which the car now wears (custom preset).
    [Fact]
    public void RimBoughtInTheWheelShopIsFittedToTheCar()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 50, 0, 0);
        ShowCurrentCar(settings);
        var controller = Garage();
        var screen = controller.PushScreen<CustomizationWheelsScreen>();
        PlayerLoop.Run(3);

        screen.rimList.SelectItem("Rim_sport");
        Assert.True(screen.buyButton.isEnabled);
        screen.buyButton.SendMessage("OnClick");

        Assert.Equal(20, settings.fund.premium);
        var car = settings.currentCar;
        Assert.Equal("Rim_sport", car.CustomWheelPaint.RimId);
        Assert.Equal(Settings.customPresetId, car.PaintId);
        Assert.False(controller.IsTop<CustomizationWheelsScreen>());
    }

    // Job 49: the icon of a car and paint, the new player's starter car in its paint, is rendered once (the car's
    // garage model under the render camera) and kept as a PNG under the persistent data path; asking again loads
    // that PNG instead of rendering the car again.
    [Fact]
    public void CarThumbnailIsRenderedOnceAndKeptAsPng()
    {
        var car = NewPlayer().currentCar;
        string model = car.Model;
        int preset = car.PaintId;
        var png = System.IO.Path.Combine(CarThumbnails.APP_THUMBNAILS_PATH, CarThumbnails.ToTexName(model, preset) + ".png");
        System.IO.File.Delete(png);
        var thumbnails = ThumbnailRig();

        Texture icon = null;
        thumbnails.GetThumbnailForCar(model, preset, t => icon = t);
        PlayerLoop.RunUntil(() => icon != null, 20000);
        Assert.NotNull(icon);
        Assert.True(System.IO.File.Exists(png));
        var written = System.IO.File.GetLastWriteTimeUtc(png);
        Assert.Equal(CarThumbnails.ToTexName(model, preset), icon.name);

        Texture again = null;
        thumbnails.GetThumbnailForCar(model, preset, t => again = t);
        PlayerLoop.RunUntil(() => again != null, 20000);
        Assert.Equal(icon.width, again.width);
        Assert.Equal(written, System.IO.File.GetLastWriteTimeUtc(png));
    }

    // Job 42: five Engine cards of the Common grade, dragged from the strip onto the slots, are merged in the
    // workshop. Starting the merge spends the cards and saves a running upgrade whose end is the global time plus
    // the grade's time (its collect button hidden meanwhile: a click on it collects nothing); gold bought time (one
    // gold per 300 s left) finishes it at once; collecting gives one Engine card of the next grade.
    [Fact]
    public void WorkshopMergesCardsIntoTheNextGradeAndGoldFinishesTheTimer()
    {
        var settings = NewPlayer();
        Money.ResetBalance(0, 50, 0, 0);
        const UpgradeData2.UpgradeCategory engine = UpgradeData2.UpgradeCategory.Engine;
        var chapter1 = InfoCarData.CarClass.Chapter1;
        for (int i = 0; i < 5; i++)
            settings.AddUpgradeCard(chapter1, engine, UpgradeData2.UpgradeGrade.Common);
        var controller = Ui();
        var workshop = controller.PushScreen<WorkshopScreen>();
        PlayerLoop.Run(2);
        var selector = Get<WorkShopPartSelector>(workshop.workShopSlots, "partSelector");
        for (int i = 0; i < 5; i++)                                   // the player drags each card of the strip onto the slots
        {
            var card = selector.partList.First(p => p.gameObject.activeSelf);
            card.SendMessage("OnPress", true, SendMessageOptions.RequireReceiver);
            card.SendMessage("OnDrag", new Vector2(0f, 50f), SendMessageOptions.RequireReceiver);
            selector.dragPart.transform.position = Get<Collider>(workshop.workShopSlots, "slotCollider").bounds.center;
            PlayerLoop.Run(2);                                        // and lets go
        }
        Assert.Equal(5, workshop.workShopSlots.stackCards.Count);
        PlayerLoop.RunUntil(() => workshop.menuUpButton.gameObject.activeSelf, 20);

        long start = Notifications.GetGlobalTime();
        workshop.menuUpButton.SendMessage("OnClick");
        var running = settings.profile.ProgressEvents.Workshop;
        Assert.NotNull(running);
        long duration = UpgradeData2.GetTimeForUpgrade(chapter1, UpgradeData2.UpgradeGrade.Common);
        Assert.InRange(running.DoneTime, start + duration, Notifications.GetGlobalTime() + duration);
        Assert.Equal(0, settings.GetFreeUpgradeCardsByClass("Chapter1")[engine][UpgradeData2.UpgradeGrade.Common]);

        PlayerLoop.Run(5);
        Assert.False(workshop.completeBtn.gameObject.activeSelf);
        workshop.completeBtn.SendMessage("OnClick");
        Assert.Same(running, settings.profile.ProgressEvents.Workshop);
        Assert.Equal(0, settings.GetFreeUpgradeCardsByClass("Chapter1")[engine][UpgradeData2.UpgradeGrade.Uncommon]);
        int price = WorkshopScreen.GetGoldForBoostUpgrade(duration - 1);
        Assert.Equal(price, (int)workshop.GetCurrentCost().premium);
        workshop.timeGoldButton.SendMessage("OnClick");
        Assert.Equal(50 - price, settings.fund.premium);
        PlayerLoop.RunUntil(() => workshop.completeBtn.gameObject.activeSelf, 20);

        workshop.completeBtn.SendMessage("OnClick");
        Assert.Null(settings.profile.ProgressEvents.Workshop);
        Assert.Equal(1, settings.GetFreeUpgradeCardsByClass("Chapter1")[engine][UpgradeData2.UpgradeGrade.Uncommon]);
    }
}
