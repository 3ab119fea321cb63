using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.selsario.services;
using UnityEngine;
using Xunit;

// Menus (C), retention and social (H), device and platform (J) through the game's own code, on screens built as their
// prefabs hold them and opened through the game's ScreenController.
public class MiscTests
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    static void Set(object target, string field, object value)
    {
        var t = target.GetType();
        FieldInfo f = null;
        for (; f == null && t != null; t = t.BaseType) f = t.GetField(field, Fields | BindingFlags.DeclaredOnly);
        f.SetValue(target, value);
    }

    /// <summary>A new player in an empty world, the server's clock at a fixed time, Fame as the scene gives it.</summary>
    static Settings NewPlayer(DateTime now)
    {
        var settings = TestGame.NewPlayer();
        UnbiasedTime.Instance.SetServerTime(now);
        typeof(Fame).GetField("enable", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, true);
        typeof(Championship).GetField("_exit", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        return settings;
    }

    static readonly DateTime Noon = new DateTime(2026, 3, 2, 12, 0, 0);

    /// <summary>The UI root's ScreenController, creating its screens from their prefabs when asked for.</summary>
    static ScreenController Controller()
    {
        var ui = new GameObject("UI");
        ui.SetActive(false);
        var controller = ui.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        Set(controller, "_preloadList", new List<string>());
        ui.SetActive(true);
        return controller;
    }

    /// <summary>A part of a prefab (outside the scene) under the given parent.</summary>
    static T Part<T>(Component parent, string name) where T : Component
    {
        var go = PlayerLoop.CreatePrefab(name);
        go.transform.parent = parent.transform;
        return go.GetComponent<T>() ?? go.AddComponent<T>();
    }

    /// <summary>The screen's prefab under the name the ScreenController loads it by.</summary>
    static T ScreenPrefab<T>(Action<T> setUp = null) where T : IScreen
    {
        var prefab = PlayerLoop.CreatePrefab(ScreenController.GetName<T>());
        var screen = prefab.AddComponent<T>();
        setUp?.Invoke(screen);
        Resources.Register(prefab.name, prefab);
        return screen;
    }

    static void Click(Component button) => button.SendMessage("OnClick");

    // ---------------------------------------------------------------- retention and social (H)

    // Job 56: the daily prize is ready a day after the last one: the prize screen shows the day, its Collect button
    // pays that day's prize, moves to the next day and closes; it is not ready again within the day, and missing a day
    // starts the cycle over.
    [Fact]
    public void DailyPrizeIsCollectedOncePerDayAndRestartsAfterAMissedDay()
    {
        var settings = NewPlayer(Noon);
#pragma warning disable 618
        Application.RegisterLogCallback((c, st, t) => { if (t == LogType.Exception) Console.WriteLine("TRACE " + st); });
        try
        {
            var manager = new GameObject("DailyPrize").AddComponent<DailyPrizeManager>();
            var prizes = new List<Prize>();
            foreach (var (money, gold) in new[] { (100, 0), (0, 5), (500, 0) })
            {
                var prize = new GameObject("day").AddComponent<Prize>();
                Set(prize, "_money", money);
                Set(prize, "_gold", gold);
                prizes.Add(prize);
            }
            Set(manager, "_prizes", prizes);
            ScreenPrefab<DailyPrizeScreen>(s =>
            {
                Set(s, "dayLabel", Part<UILabel>(s, "day"));
                ((UILabel)typeof(DailyPrizeScreen).GetField("dayLabel", Fields).GetValue(s)).text = "DAY {0}";
                Set(s, "animatorReward", Part<Animator>(s, "reward"));
                Set(s, "collectBtn", Part<UIButton>(s, "collect"));
                Set(s, "animatorDayList", new List<Animator> { Part<Animator>(s, "d1"), Part<Animator>(s, "d2"), Part<Animator>(s, "d3") });
            });
            var controller = Controller();
            PlayerLoop.Step();

            Assert.False(manager.isAvailablePrize());                   // a new player starts the count now
            UnbiasedTime.Instance.SetServerTime(Noon.AddHours(25));
            Assert.True(manager.isAvailablePrize());
            double common = settings.fund.common;

            var screen = controller.PushScreen<DailyPrizeScreen>(true, true);
            Assert.Equal("DAY 1", ((UILabel)typeof(DailyPrizeScreen).GetField("dayLabel", Fields).GetValue(screen)).text);
            var days = (List<Animator>)typeof(DailyPrizeScreen).GetField("animatorDayList", Fields).GetValue(screen);
            Assert.True(days[0].GetBool("Active"));
            Assert.True(days[2].GetBool("Lock"));
            Click((UIButton)typeof(DailyPrizeScreen).GetField("collectBtn", Fields).GetValue(screen));

            Assert.Equal(common + 100, (double)settings.fund.common, 3);
            Assert.Equal(2, manager.CurrentDay);
            Assert.False(controller.ScreenIsActive<DailyPrizeScreen>());
            UnbiasedTime.Instance.SetServerTime(Noon.AddHours(48));
            Assert.False(manager.isAvailablePrize());                   // 23 hours after collecting
            UnbiasedTime.Instance.SetServerTime(Noon.AddHours(50));
            Assert.True(manager.isAvailablePrize());
            double premium = settings.fund.premium;
            manager.CollectPrize();
            Assert.Equal(premium + 5, (double)settings.fund.premium, 3);
            Assert.Equal(3, manager.CurrentDay);

            UnbiasedTime.Instance.SetServerTime(Noon.AddDays(5));         // day 3 missed
            Assert.False(manager.isAvailablePrize());
            Assert.Equal(1, manager.CurrentDay);
        }
        finally { UnbiasedTime.Instance.SetServerTime(DateTime.Now); }
    }

    // Job 57: the daily quests are switched on once the black market and upgrades are open; installed parts (not
    // grade 0) count towards the install quest, whose reward (money per chapter) is given once; completing every other
    // quest completes the all-quests one; the next day's check starts all counters over.
    [Fact]
    public void DailyQuestsCountEventsPayOnceAndStartOverNextDay()
    {
        var settings = NewPlayer(Noon);
        try
        {
            settings.profile.CareerData.TipsShowed.Add(TutorialPresentAfterFirstSlalomWithBlackMarket.BLACK_MARKET_TIP);
            var root = new GameObject("DailyQuests");
            root.SetActive(false);
            var manager = root.AddComponent<DailyQuestManager>();
            manager.hours = 4;
            var install = new GameObject("install_parts").AddComponent<DailyQuestInstallPart>();
            install.transform.parent = root.transform;
            Set(install, "_count", 2);
            install.addMoneyCommonPerCity = 100;
            install.__rewards = new List<Reward>();
            var all = new GameObject("all_quests").AddComponent<DailyQuestCompletedAll>();
            all.transform.parent = root.transform;
            all.__rewards = new List<Reward>();
            root.SetActive(true);

            Assert.False(install.gameObject.activeSelf);                // upgrades not open yet
            Assert.Equal(new DateTime(2026, 3, 2, 4, 0, 0).Ticks, settings.profile.CareerData.DailyQuest.StartQuestsDate);
            settings.profile.CareerData.TipsShowed.Add(MenuTips.TipType.ResultScreenUpgradeButton.ToString());
            manager.CheckQuests();
            Assert.True(install.gameObject.activeSelf);
            Assert.Same(install, manager.GetQuest("install_parts"));

            EventsServer.onInstallParts(new List<NetworkModel.UpgradeCard> { new NetworkModel.UpgradeCard(0, 2), new NetworkModel.UpgradeCard(1, 0) });
            Assert.Equal(1, install.GetNumberEvents());
            Assert.False(install.CanGiveReward());
            Assert.False(all.IsCompleted());
            EventsServer.onInstallParts(new List<NetworkModel.UpgradeCard> { new NetworkModel.UpgradeCard(2, 1) });
            Assert.True(install.IsCompleted());
            Assert.True(all.CanGiveReward());

            double common = settings.fund.common;
            install.GiveReward();
            install.GiveReward();
            Assert.Equal(common + 100, (double)settings.fund.common, 3);
            Assert.True(install.TookReward());

            UnbiasedTime.Instance.SetServerTime(Noon.AddHours(20));        // 8:00 the next day, a day after 4:00
            EventsServer.onInstallParts(new List<NetworkModel.UpgradeCard> { new NetworkModel.UpgradeCard(2, 1) });
            Assert.Equal(1, install.GetNumberEvents());
            Assert.False(install.TookReward());
            Assert.Equal(new DateTime(2026, 3, 3, 4, 0, 0).Ticks, settings.profile.CareerData.DailyQuest.StartQuestsDate);
        }
        finally { UnbiasedTime.Instance.SetServerTime(DateTime.Now); }
    }

    // Job 58: each profile save checks the achievements; those done (money held, money spent on parts) are reported
    // to Google Play Games at 100, the others not at all; spending on something else doesn't count as parts.
    [Fact]
    public void AchievementsDoneAreReportedToTheGameNetworkOnSave()
    {
        var settings = NewPlayer(Noon);
        Money.ResetBalance(0, 0, 0, 3500);
        var social = new GameObject("SocialHelper");
        social.SetActive(false);
        social.AddComponent<GooglePlay>();
        social.AddComponent<SocialHelper>();
        social.SetActive(true);
        var root = new GameObject("Achievements");
        root.SetActive(false);
        root.AddComponent<AllAchievements>();
        var rich = new GameObject("rich").AddComponent<AchievMoney>();
        rich.id = "tmisc_rich";
        rich.needCommonValue = 2000;
        var million = new GameObject("million").AddComponent<AchievMoney>();
        million.id = "tmisc_million";
        million.needCommonValue = 1e6;
        var mechanic = new GameObject("mechanic").AddComponent<AchievSpendOnUpgrades>();
        mechanic.id = "tmisc_mechanic";
        mechanic.common = 500;
        foreach (var a in new Achiev[] { rich, million, mechanic })
            a.transform.parent = root.transform;
        root.SetActive(true);
        PlayerLoop.Step();
        var reported = (Dictionary<string, double>)typeof(GooglePlayGames.PlayGamesPlatform).GetField("achievementProgress", Fields).GetValue(GooglePlayGames.PlayGamesPlatform.Instance);

        Assert.True(new Money(600, 0).SpendIt(Money.SpendType.Fuel));
        PlayerLoop.Run(3);
        Assert.Equal(100, reported["tmisc_rich"]);
        Assert.False(reported.ContainsKey("tmisc_mechanic"));

        Assert.True(new Money(600, 0).SpendIt(Money.SpendType.InstallParts));
        PlayerLoop.Run(3);
        Assert.Equal(100, reported["tmisc_mechanic"]);
        Assert.False(reported.ContainsKey("tmisc_million"));
        Assert.True(settings.profile.Account.FirstTimeGooglePlayLoginTried);   // signed in on the way
    }

    // Job 59: fame past a level's mark pays the level's reward once per level-up; the level-up screen then shows the
    // new level and the rewards gathered since it was last shown, and takes them.
    [Fact]
    public void FameLevelUpPaysOnceAndTheScreenShowsTheGatheredRewards()
    {
        var settings = NewPlayer(Noon);
        var famePrefab = PlayerLoop.CreatePrefab("Fame");
        famePrefab.AddComponent<Fame>().defaultLevelReward = new List<Reward> { new Reward(Reward.Type.Premium) { premium = 5 } };
        Resources.Register("Fame", famePrefab);
        ScreenPrefab<NewFameLevel>(s =>
        {
            foreach (var label in new[] { "newLevelLabel", "premiumRewardLabel", "fullTankLabel" })
                Set(s, label, Part<UILabel>(s, label));
            Set(s, "nextButton", Part<UIButton>(s, "next"));
        });
        var controller = Controller();
        PlayerLoop.Step();
        double premium = settings.fund.premium;

        Fame.instance.AddFame(40);
        Assert.Equal(1, Fame.instance.level);
        Fame.instance.AddFame(20);                                      // 60: level 2 (from 50)
        Fame.instance.AddFame(100);                                     // 160: level 3 (from 150)
        Assert.Equal(3, Fame.instance.level);
        Assert.Equal(premium + 10, (double)settings.fund.premium, 3);
        Assert.True(Fame.instance.newLevel);

        var screen = controller.PushScreen<NewFameLevel>(true);
        Assert.Equal("3", ((UILabel)typeof(NewFameLevel).GetField("newLevelLabel", Fields).GetValue(screen)).text);
        Assert.Equal("10", ((UILabel)typeof(NewFameLevel).GetField("premiumRewardLabel", Fields).GetValue(screen)).text);
        Assert.False(Fame.instance.newLevel);
        Assert.Equal(premium + 10, (double)settings.fund.premium, 3);   // showing them grants nothing more
    }

    // Job 60: a gift from the login answer is shown once the garage menu is on top, one page per button press; its
    // items (crates) are granted when the last page is dismissed and its id is recorded, so the same gift is not
    // shown or granted again.
    [Fact]
    public void ServerGiftIsGrantedOnceAfterItsScreen()
    {
        var settings = NewPlayer(Noon);
        ScreenPrefab<GarageMenu>();
        ScreenPrefab<GiftScreen>(s =>
        {
            s.giftText = Part<UILabel>(s, "text");
            s.button = Part<UIButton>(s, "ok");
            s.slots = new GiftSlots[2];
            for (int n = 0; n < 2; n++)
            {
                s.slots[n] = Part<GiftSlots>(s, "slots" + (n + 1));
                s.slots[n].slots = new GiftSlot[n + 1];
                for (int i = 0; i <= n; i++)
                {
                    var slot = s.slots[n].slots[i] = Part<GiftSlot>(s.slots[n], "slot" + i);
                    slot.crateIron = Part<UISprite>(slot, "iron");
                    slot.cratePlatinum = Part<UISprite>(slot, "platinum");
                    slot.counter = Part<UILabel>(slot, "counter");
                }
            }
        });
        var controller = Controller();
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        var gifts = new GameObject("Gifts").AddComponent<GiftManager>();
        PlayerLoop.Step();
        int iron = Championship.ChampionshipResult.IronCrates, platinum = Championship.ChampionshipResult.PlatinumCrates;
        var gift = new Gift { GiftId = "welcome-2026", Comment = "Welcome back!", Items = new List<GiftItem> { new GiftItem { Id = "box_iron", Count = 2 }, new GiftItem { Id = "box_platinum", Count = 1 } } };

        GiftManager.SetupGifts(gift);                                   // as the login answer does
        gifts.TryingToShowScreen();
        Assert.True(PlayerLoop.RunUntil(() => controller.IsTop<GiftScreen>(), 300));
        var screen = controller.GetScreen<GiftScreen>();
        Assert.Equal("Welcome back!", screen.giftText.text);
        Assert.True(screen.slots[1].gameObject.activeSelf);
        Assert.Equal("x2", screen.slots[1].slots[0].counter.text);
        Assert.Equal(iron, Championship.ChampionshipResult.IronCrates);  // nothing before the press

        Click(screen.button);
        PlayerLoop.Run(3);
        Assert.False(controller.IsTop<GiftScreen>());
        Assert.Equal(iron + 2, Championship.ChampionshipResult.IronCrates);
        Assert.Equal(platinum + 1, Championship.ChampionshipResult.PlatinumCrates);
        Assert.Contains("welcome-2026".GetHashCode(), settings.profile.ProgressEvents.AddedGiftsHashList);

        GiftManager.SetupGifts(gift);                                   // the next login brings it again
        gifts.TryingToShowScreen();
        PlayerLoop.RunFor(3);
        Assert.False(controller.IsTop<GiftScreen>());
        Assert.Equal(iron + 2, Championship.ChampionshipResult.IronCrates);
    }

    // Job 61: a follow-us button opens its page and, a second later, pays its reward once (shown on the bonus
    // screen); the more-games button and the policy screen open their links.
    [Fact]
    public void FollowUsRewardIsPaidOnceAndLinksOpen()
    {
        var settings = NewPlayer(Noon);
        ScreenPrefab<GetBonusScreen>(s => Set(s, "slots", new GameObject[0]));
        var controller = Controller();
        var follow = new GameObject("Facebook").AddComponent<FollowSocialReward>();
        follow.url = "https://social.example/game";
        follow.rewards.Add(new Reward(Reward.Type.Premium) { premium = 10 });
        PlayerLoop.Step();
        Application.openedURLs.Clear();
        double premium = settings.fund.premium;

        Assert.True(follow.OpenUrl());
        Assert.Equal(new[] { "https://social.example/game" }, Application.openedURLs);
        Assert.True(settings.profile.Account.Social["Facebook"].OpenUrl);
        Assert.Equal(premium, (double)settings.fund.premium, 3);
        PlayerLoop.RunFor(1.2f);
        Assert.Equal(premium + 10, (double)settings.fund.premium, 3);
        Assert.True(controller.IsTop<GetBonusScreen>());
        follow.OpenUrl();
        PlayerLoop.RunFor(1.2f);
        Assert.Equal(premium + 10, (double)settings.fund.premium, 3);

        new GameObject("more").AddComponent<MoreGamesButton>().SendMessage("OnClick");
        var policy = new GameObject("policy").AddComponent<PolicyUpdate>();
        policy.urlButton = new GameObject("url").AddComponent<UIButton>();
        PlayerLoop.Step();
        Click(policy.urlButton);
        Assert.Equal(3, Application.openedURLs.Count);
        Assert.StartsWith("https://links.example/", Application.openedURLs[1]);
        Assert.Contains("privacy-policy", Application.openedURLs[2]);
    }
}
