using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Thrift.Transport;
using UnityEngine;
using GT = com.cyrevex.dragracing.protocol.grouptournament;
using Ladder = com.cyrevex.dragracing.protocol.ladder;
using Xunit;

// A purchase made through the game's own UI code: the stock paint shop (CustomizationStockScreen) on a
// ScreenController, its preset list (CarColorList, a ToggleSelector) and its buy button.
public class UiTests
{
    // The player owns street_sedan in paint preset A and picks preset B in the stock paint shop: buying it
    // takes the car's stock paint price from the player's money and makes B the car's paint in the profile.
    [Fact]
    public void StockPaintBoughtInTheShopIsPaidAndBecomesTheCarsPaint()
    {
        var settings = TestGame.NewPlayer();

        // The car's shipped paint settings: its shop presets are the special ones that aren't race-only, as the preset list shows.
        var visual = CarVisualSettings.LoadSettingsByCarName("street_sedan");
        var shop = visual.Presets.FindAll(p => p.Special && !p.RaceOnly);
        var presetA = shop[0];
        var presetB = shop[1];

        settings.AddCar("street_sedan", presetA.Id);
        settings.profile.CurrentCar = "street_sedan";
        Money.ResetBalance(5, 20, 1000, 2500);
        double commonBefore = settings.fund.common;

        var controller = TestGame.Ui();

        var screen = controller.PushScreen<CustomizationStockScreen>();
        Assert.Equal(0, screen.carColor.selected);              // the car's own preset is shown first
        Assert.False(screen.buyButton.isEnabled);                // which can't be bought again

        screen.carColor.toggles[1].SendMessage("OnClick");       // the player picks the other preset ...
        Assert.Equal(presetB.Id, screen.carColor.presetId);
        Assert.True(screen.buyButton.isEnabled);
        screen.buyButton.SendMessage("OnClick");                 // ... and buys it

        Assert.Equal(commonBefore - 700, (double)settings.fund.common, 3);      // the shop's stock paint price
        Assert.Equal(presetB.Id, settings.currentCar.PaintId);
        Assert.Equal(presetB.Id, settings.GetMyCar("street_sedan").PaintId);
    }

    // The UI root's controller over the garage (its info desk and its leagues, not started); the new car's upgrade
    // offer is given the car and upgrades its opener (OfferUpgradeLikeBestCar) gives it.
    static ScreenController Garage()
    {
        TestGame.InfoDesk();
        new GameObject("LeaguesManager").AddComponent<LeaguesManager>();
        var controller = TestGame.Ui();
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        var upgradeOffer = controller.GetScreen<NewCarUpgradePopup>();
        upgradeOffer.carName = Settings.Instance.profile.CurrentCar;
        upgradeOffer.upgradeData = new CarRating.UpgradesLikeBestCarAnswer { list = new UpgradeData2.UpgradeList() };
        return controller;
    }

    // Each screen of the garage's screen table opens by its type from the prefab the game ships: pushed on the UI
    // root's controller over the garage, it is made from that prefab, named as the table names it, shown and on top;
    // a popup that ships a close button closes with it. The screens that need more of their job's state (a race, a
    // tournament, an offer, the split screen's choices) are left to the tests that open them on their job.
    [Fact]
    public void EveryScreenOfTheTableOpensFromItsShippedPrefab()
    {
        TestGame.NewPlayer();
        var controller = Garage();
        var openedByTheirJobs = new Dictionary<string, string>                  // the screen, the test that opens it
        {
            ["Customisation_custom"] = nameof(ShopTests.CustomPaintIsPaidSavedAndItsThumbnailRendered),
            ["Customisation_decals"] = nameof(AccountAndDecalTests.DecalsArePlacedOnTheCarAndSaved),
            ["ActiveSalesStartPack"] = nameof(ShopTests.OfferIsGrantedOnlyWhenItsPurchaseIsPaidAndChecked),
            ["PoorManOfferPopup"] = nameof(ShopTests.OfferIsGrantedOnlyWhenItsPurchaseIsPaidAndChecked),
            ["relay_choose_car"] = nameof(LocalModesTests.RelayBuysTheSecondCarAndRacesBothCars),
            ["LocalMultiplayer_selectCar_split"] = nameof(LocalModesTests.SplitScreenPlayersPickCarsAndTheRaceLoads),
            ["LocalMultiplayer_result_split"] = nameof(LocalModesTests.SplitScreenWinsAreCountedAndTheMatchEndsOnTheFinalResult),
            ["LocalMultiplayer_final_result"] = nameof(LocalModesTests.SplitScreenWinsAreCountedAndTheMatchEndsOnTheFinalResult),
            ["DailyQuestScreen"] = nameof(MiscTests.DailyQuestsCountEventsPayOnceAndStartOverNextDay),
            ["TRICOLOR_dailyreward"] = nameof(MiscTests.DailyPrizeIsCollectedOncePerDayAndRestartsAfterAMissedDay),
            ["SolutionFromSupport"] = nameof(SaveTests.SupportSolutionIsDecryptedAndApplied),
            ["Ladder"] = nameof(OnlineTests.LadderDayIsPreparedAttemptsBoughtAndRaceResultReported),
            ["championship_rules"] = nameof(OnlineTests.LeaguesAndChampionshipLoadTheirStateFromTheServers),
            ["TRICOLOR_lottery"] = nameof(OnlineTests.LotteryPackSpendsPremiumAndAddsTicketsOnTheServer),
            ["TRICOLOR_results_table"] = nameof(OnlineTests.LeaderboardShowsThePlayersPlaceAndTheLeaders),
            ["TRICOLOR_winChampionship"] = nameof(OnlineTests.TournamentPrizeIsPaidOnceAndStartBonusesAreCredited),
            ["LeagueCongrat"] = nameof(OnlineTests.PlayerWithEnoughVpMovesToTheNextLeagueAndGetsItsEntryReward),
            ["TRICOLOR_GoldenLeagueChange"] = nameof(OnlineTests.PlayerWithEnoughVpMovesToTheNextLeagueAndGetsItsEntryReward),
            // none: ChampionshipAnnounceManager shows it only with the leagues off (LeaguesManager.featureEnabled is
            // always on), after the championship server's status
            ["championship_announcement"] = null,
        };
        var table = (Dictionary<Type, string>)typeof(ScreenController).GetField("GarageUI_types", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        var push = typeof(ScreenController).GetMethods().Single(m => m.Name == "PushScreen" && m.IsGenericMethod);
        foreach (var entry in table.Where(e => !openedByTheirJobs.ContainsKey(e.Value)))
        {
            push.MakeGenericMethod(entry.Key).Invoke(controller, new object[] { false, true });
            var screen = controller.current;
            Assert.True(entry.Key.IsInstanceOfType(screen) && screen.name == entry.Value && screen.gameObject.activeSelf, entry.Value);
            Assert.NotNull((Resources.Load(entry.Value) as GameObject)?.GetComponent(entry.Key));     // the shipped prefab
            var close = screen.transform.Find("close");                                              // a popup's own close button
            if (close)
            {
                PlayerLoop.Step();
                close.SendMessage("OnClick");
                Assert.NotSame(screen, controller.current);
            }
        }
    }

    // Job 66: on TV each screen opened from its shipped prefab, with the state its opener gives it, keeps its remote
    // controller (the prefab holds the focus targets of the buttons pressed there), and the screen's TV mediator puts
    // the focus on a shown one; on the split-screen car choice each player's remote has its own. From there the remote
    // reaches each shown button (the popups' close too): it moves by the buttons' places on the screen. The other
    // league screens are checked so by the tests that open them with the servers' state (the championship announcement
    // is not shown while leagues are on). In the workshop a job whose time is up takes the first focus on its complete
    // button once shown, a click collects it (its card shows) and the focus goes to a shown control. On the
    // split-screen main screen it picks a class and walks to the race button, which opens the car choice; in the car
    // shop it walks from the car list down to the car's colours and picks the second, which the shop's car then wears;
    // on the map it walks from the race button to the street pin and back, and the race button starts that pin's race.
    [Fact]
    public void OnTvTheScreensKeepTheirRemoteAndFocusAButton()
    {
        TestGame.NewPlayer(1);
        var pickerExceptions = TestGame.LoggedExceptions("ColorPickerNgui");
        UnityEngine.SceneManagement.SceneManager.sceneBuilders["slalom_city"] = () => { };
        OnlineLadder.SetupCurrent(new Ladder.RaceContextSigned { RaceContext = TMemoryBuffer.SerializeCompact(new Ladder.RaceContext { Opponents = new List<Ladder.Opponent>() }) },
            new Ladder.Player());                                                // the ladder's day as racePrepare gives it
        new GameObject("DailyPrize").AddComponent<DailyPrizeManager>();          // the garage's daily prize and quests
        new GameObject("DailyQuests").AddComponent<DailyQuestManager>();
        var openers = new Dictionary<string, Action>                             // a split-screen match, as its screens open
        {
            ["LocalMultiplayer_selectCar_split"] = () =>                         // the main screen's race: a class, one win
            {
                var holder = SplitCarsTexturesHolder.GetInstance();
                holder.carClass = InfoCarData.CarClass.Chapter1;
                holder.wins = 1;
            },
            ["LocalMultiplayer_result_split"] = () => TestGame.SplitRaceResult(11.5f, 12f),     // the left wins the match
            ["Customisation_custom"] = () => ShopTests.ShowCurrentCar(Settings.Instance),          // the garage's car on show
            ["LeagueCongrat"] = () =>                                            // the player's league and the next
            {
                var prizes = new List<GT.GroupTournamentPrize>();
                LeaguesManager.instance.leagues = new List<League> { new League { winnerPrizes = prizes }, new League { winnerPrizes = prizes } };
                TestGame.Set(LeaguesManager.instance, "currentLeagueIndex", 1);
            },
            ["relay_choose_car"] = () =>                                         // the story's relay: a second car, signed in (its name)
            {
                Settings.Instance.AddCar("ford_mustang_boss_302", 1);
                var login = JcServiceContainer.GameObject.GetComponentInChildren<JcLoginServiceWorker>();
                TestGame.Set(login, "__userNickName", "Racer");
                TestGame.Set(login, "_isConnected", true);
                TestGame.Set(typeof(JcLoginServiceWorker), "_isPing", true);
                SecondCarSelect.currentLevel = ((GameObject)Resources.Load("Levels/map_1")).GetFirstChildByName("Career1_3").GetComponent<LevelData>();
            },
            ["TRICOLOR_results_table"] = () => new GameObject("GroupTournament").AddComponent<GroupTournament>(),   // its leaderboard not loaded
            ["SolutionFromSupport"] = () => ConfirmSolutionScreen.solution = new NetworkModel.Support.Solution(),     // the support's answer
            ["ActiveSalesStartPack"] = Offer<OfferUpgradeCarLure>(),
            ["PoorManOfferPopup"] = Offer<PoorManOffer>(),
        };
        Action Offer<T>() where T : MonoBehaviour, IOffer => () =>             // the only offer, on sale till tomorrow, its mission won
        {
            var offer = TestGame.Fill(new GameObject(typeof(T).Name).AddComponent<T>());
            if (offer is PoorManOffer poor) poor.prevOffer = null;
            TestGame.Get<LevelData>(offer, "mission").carClass = InfoCarData.CurrentCarClass();
            TestGame.Set(TestGame.Get<ShopProduct>(offer, "product"), "productMarketId_gamekit", "offer");
            Settings.Instance.profile.Stats["mission"] = new NetworkModel.LevelStats();
            Settings.Instance.profile.OfferData[offer.id] =
                new NetworkModel.OfferData(offer.id, Settings.Instance.profile.CurrentCar, 0, 0, DateTime.UtcNow.AddDays(1).Ticks, false, false, 0);
            var manager = OfferManager.instance ?? TestGame.Fill(new GameObject("OfferManager").AddComponent<OfferManager>());
            manager.offers = new Dictionary<string, IOffer> { [offer.id] = offer };
        };
        var platform = Application.platform;
        try
        {
            Application.platform = RuntimePlatform.tvOS;
            var press = TestGame.TvRemote();
            TestGame.Showroom();                                         // the car shop's camera and car shower
            var controller = Garage();
            var lost = new List<string>();
            foreach (var name in new[] { "MapScreen_3dmap", "GarageScreen", "UpgradeWorkShop", "underground2", "underground_reward2", "Ladder",
                "black_market", "black_market_reward", "SaveDataConflict", "LocalMultiplayer_main", "LocalMultiplayer_selectCar_split", "Customisation_wheels",
                "NewFameLevel", "TRICOLOR_dailyreward", "TRICOLOR_gift_popup", "CarList",
                "UpgradeScreen4", "ResultScreen3", "Bank", "DailyQuestScreen", "Customisation_decals", "upgrade_shop", "street_race_reward",
                "LocalMultiplayer_result_split", "ShopListScreen2", "PauseInGame", "MenuTips", "CarViewScreen",
                "TRICOLOR_changeAccount_passwordrecovery", "TRICOLOR_message_on_login",
                "Ladder_reward_Popup", "LocalMultiplayer_final_result", "TRICOLOR_Underground_win",
                "TRICOLOR_registration_complete", "TRICOLOR_resources_getting",
                "championship_rules_buy", "AdditionalCarClass_PopUp", "options_popup", "TRICOLOR_options_popup", "TRICOLOR_email_confirm", "Policy_Updated",
                "ActiveSalesStartPack", "PoorManOfferPopup", "Customisation_main", "Customisation_stock", "Customisation_custom", "Customisation_decals_select",
                "Customisation_exit_popup", "LackOfMoneyPopup", "NotEnoughGasPopUp", "FalseStartPopup", "LeagueCongrat", "Underground_exit_Popup",
                "Underground_interupted", "underground_VS", "underground_booster", "relay_choose_car", "WarningPopup", "Warning_another_class",
                "black_market_reward_win_popup", "x2rate_Popup", "TRICOLOR_NoConnect_popup", "TRICOLOR_disconect_popup", "TRICOLOR_banned_popup",
                "TRICOLOR_results_table", "SolutionFromSupport", "GetBonus" })
            {
                if (openers.TryGetValue(name, out var open)) open();
                controller.PushScreen(name, false, true);
                PlayerLoop.RunFor(0.2f);
                if (name == "UpgradeWorkShop" || name == "Ladder")                // their first buttons hidden: no job done, no attempts left
                    Assert.True(controller.GetScreenByName(name).GetComponent<TvOSInputController>().selected.isActiveNavigation, name);
                lost.AddRange(TestGame.TvMissed(controller.GetScreenByName(name)));
                if (name == "Warning_another_class")                                 // its first button closes it, marked as seen
                {
                    press("*");
                    Assert.True(WarningAnotherCarClass.isPopUpShowed);
                }
            }
            Assert.Equal("", string.Join(", ", lost));
            Assert.Empty(pickerExceptions);                                          // the colour picker's sliders as shipped

            Settings.Instance.profile.ProgressEvents.Workshop = new NetworkModel.WorkshopInfo { CarClass = (int)InfoCarData.CarClass.Chapter1,
                UpgradingElement = new NetworkModel.UpgradeCard { Category = (int)UpgradeData2.UpgradeCategory.Engine, Grade = (int)UpgradeData2.UpgradeGrade.Common } };
            controller.SelectScreen(ScreenController.GetName<GarageMenu>());
            var workshop = controller.PushScreen<WorkshopScreen>();            // a job whose time is up: its button first, a click collects it
            PlayerLoop.RunFor(0.3f);
            var remote = workshop.GetComponent<TvOSInputController>();
            Assert.Equal(workshop.completeBtn.name, remote.selected.transform.parent.name);
            press("*");
            Assert.Null(Settings.Instance.profile.ProgressEvents.Workshop);
            Assert.Equal(1, Settings.Instance.GetFreeUpgradeCardsByClass("Chapter1")[UpgradeData2.UpgradeCategory.Engine][UpgradeData2.UpgradeGrade.Uncommon]);
            Assert.True(workshop.partSelector.partList[0].gameObject.activeSelf);       // the card it gave, in the cards' strip
            Assert.True(remote.selected.isActiveNavigation, remote.selected.transform.parent.name);  // then a shown control of the empty workshop

            controller.SelectScreen(ScreenController.GetName<GarageMenu>());
            controller.PushScreen<LocalMultiplayerMainScreen>(false, true);
            PlayerLoop.RunFor(0.3f);
            press(">*<*vv*");                                            // the second class (the shop's cars), the first, race
            Assert.True(controller.IsTop<LocalMultiplayerSelectCarScreen>());
            Assert.Equal(InfoCarData.CarClass.Chapter1, SplitCarsTexturesHolder.GetInstance().carClass);

            controller.SelectScreen(ScreenController.GetName<GarageMenu>());
            var shop = controller.PushScreen<ShopMenu>();
            Assert.True(PlayerLoop.RunUntil(() => { shop.carList.SelectCar("street_sedan"); return shop.currentCar?.name == "street_sedan"; }, 30));
            Assert.False(shop.carRacePresetTvOS.toggles[5].gameObject.activeInHierarchy);     // no custom livery for a car not owned
            PlayerLoop.RunFor(0.3f);
            press("v<*");                                                // down to the car's colours (three), the second
            Assert.Equal(2, shop.carList.currentCar.presetId);

            controller.SelectScreen(ScreenController.GetName<GarageMenu>());
            var map = controller.PushScreen<MapScreen>();
            PlayerLoop.RunFor(0.3f);
            press("^^<<<^*");                                           // the tournament bar, the pins' rows
            Assert.Equal("pin_street", map.currentPin.name);
            press("v>>>v*");
            Assert.Equal("street_easy", Settings.Instance.levelData.name);
            Assert.Equal(0, InfoCarData.instance.gasData.GetAmountInt());
        }
        finally { Application.platform = platform; }
    }
}
