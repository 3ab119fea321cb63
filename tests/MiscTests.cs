using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using com.selsario.services;
using UnityEngine;
using Xunit;
using static TestGame;

// Menus (C), retention and social (H), device and platform (J) through the game's own code, on screens built as their
// prefabs hold them and opened through the game's ScreenController.
public class MiscTests
{
    const BindingFlags Fields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

    /// <summary>A new player in an empty world, the server's clock at a fixed time.</summary>
    static Settings NewPlayer(DateTime now)
    {
        var settings = TestGame.NewPlayer();
        UnbiasedTime.Instance.SetServerTime(now);
        return settings;
    }

    static readonly DateTime Noon = new DateTime(2026, 3, 2, 12, 0, 0);

    /// <summary>The garage's daily prize manager with three days of prizes (100 money, 5 gold, 500 money) and its
    /// screen's prefab.</summary>
    static DailyPrizeManager DailyPrizes()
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
        return manager;
    }

    // ---------------------------------------------------------------- retention and social (H)

    // Job 56: the daily prize is ready a day after the last one: the prize screen shows the day, its Collect button
    // pays that day's prize, moves to the next day and closes; it is not ready again within the day, and missing a day
    // starts the cycle over.
    [Fact]
    public void DailyPrizeIsCollectedOncePerDayAndRestartsAfterAMissedDay()
    {
        var settings = NewPlayer(Noon);
        try
        {
            var manager = DailyPrizes();
            var controller = Ui();
            PlayerLoop.Step();

            Assert.False(manager.isAvailablePrize());                   // a new player starts the count now
            UnbiasedTime.Instance.SetServerTime(Noon.AddHours(25));
            Assert.True(manager.isAvailablePrize());
            double common = settings.fund.common;

            var screen = controller.PushScreen<DailyPrizeScreen>(true, true);
            Assert.Equal("DAY 1", TestGame.Get<UILabel>(screen, "dayLabel").text);
            var days = TestGame.Get<List<Animator>>(screen, "animatorDayList");
            Assert.True(days[0].GetBool("Active"));
            Assert.True(days[2].GetBool("Lock"));
            Click(TestGame.Get<UIButton>(screen, "collectBtn"));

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
    // grade 0) count towards the install quest, whose reward (money per chapter) is given once from its row of the
    // quests' screen; completing every other quest completes the all-quests one, taken from the screen's header; the
    // next day's check starts all counters over.
    [Fact]
    public void DailyQuestsCountEventsPayOnceAndStartOverNextDay()
    {
        var settings = NewPlayer(Noon);
        try
        {
            settings.profile.CareerData.TipsShowed.Add(TutorialPresentAfterFirstSlalomWithBlackMarket.BLACK_MARKET_TIP);
            new GameObject("Career").AddComponent<Career>();             // the tips are read from the profile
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
            var screen = Ui().PushScreen<DailyQuestScreen>();               // the quests' screen: a row a quest, the
            PlayerLoop.Step();                                               // all-quests one in its header
            var row = screen.grid.GetComponentsInChildren<DailyQuestRecord>().Single(r => r.gameObject.activeInHierarchy);
            Assert.Equal("2/2", row.progressLabel.text);
            Assert.False(screen.prototype.gameObject.activeSelf);
            Assert.True(screen.getSuperBoxButton.gameObject.activeSelf);
            Click(row.getRewardButton);
            install.GiveReward();
            Assert.Equal(common + 100, (double)settings.fund.common, 3);
            Assert.True(install.TookReward());
            Assert.True(row.okSprite.gameObject.activeSelf);
            Click(screen.getSuperBoxButton);
            Assert.True(all.TookReward());
            Assert.True(screen.doneLabel.gameObject.activeSelf);

            UnbiasedTime.Instance.SetServerTime(Noon.AddHours(20));        // 8:00 the next day, a day after 4:00
            EventsServer.onInstallParts(new List<NetworkModel.UpgradeCard> { new NetworkModel.UpgradeCard(2, 1) });
            Assert.Equal(1, install.GetNumberEvents());
            Assert.False(install.TookReward());
            Assert.Equal(new DateTime(2026, 3, 3, 4, 0, 0).Ticks, settings.profile.CareerData.DailyQuest.StartQuestsDate);
        }
        finally { UnbiasedTime.Instance.SetServerTime(DateTime.Now); }
    }

    // Job 58: each profile save checks the achievements; those done (money held, money spent on parts) are reported
    // to Google Play Games at 100, the others not at all; spending on something else doesn't count as parts. On this
    // build's own platform the report ends too, so the social helper is free for the cloud saves.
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
        T Child<T>(string name) where T : Achiev
        {
            var go = new GameObject(name);
            go.transform.parent = root.transform;
            var a = go.AddComponent<T>();
            a.id = "tmisc_" + name;
            return a;
        }
        Child<AchievMoney>("rich").needCommonValue = 2000;
        Child<AchievMoney>("million").needCommonValue = 1e6;
        Child<AchievSpendOnUpgrades>("mechanic").common = 500;
        root.SetActive(true);
        PlayerLoop.Step();
        var reported = TestGame.Get<Dictionary<string, double>>(GooglePlayGames.PlayGamesPlatform.Instance, "achievementProgress");

        Assert.True(new Money(600, 0).SpendIt(Money.SpendType.Fuel));
        PlayerLoop.Run(3);
        Assert.Equal(100, reported["tmisc_rich"]);
        Assert.False(reported.ContainsKey("tmisc_mechanic"));

        Assert.True(new Money(600, 0).SpendIt(Money.SpendType.InstallParts));
        PlayerLoop.Run(3);
        Assert.Equal(100, reported["tmisc_mechanic"]);
        Assert.False(reported.ContainsKey("tmisc_million"));
        Assert.True(settings.profile.Account.FirstTimeGooglePlayLoginTried);   // signed in on the way

        UnityEngine.Object.DestroyImmediate(social);                    // this build's own platform, made when asked for
        settings.SaveProfile();
        PlayerLoop.Run(3);
        Assert.Equal(100, Social.achievementProgress["tmisc_mechanic"]);
        Assert.False(SocialHelper.instance.busy);                       // the next saves still go to the cloud
    }

    // Job 59: fame past a level's mark pays the level's reward once per level-up; the level-up screen then shows the
    // new level and the rewards gathered since it was last shown, and takes them.
    [Fact]
    public void FameLevelUpPaysOnceAndTheScreenShowsTheGatheredRewards()
    {
        var settings = NewPlayer(Noon);
        var controller = Ui();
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
        Assert.Equal("3", TestGame.Get<UILabel>(screen, "newLevelLabel").text);
        Assert.Equal("10", TestGame.Get<UILabel>(screen, "premiumRewardLabel").text);
        Assert.False(Fame.instance.newLevel);
        Assert.Equal(premium + 10, (double)settings.fund.premium, 3);   // showing them grants nothing more
    }

    // Job 60: a gift from the login answer is shown once the garage menu is on top, one page per button press; its
    // items (crates and a car, on the shipped slots) are granted when the last page is dismissed and its id is recorded,
    // so the same gift is not shown or granted again.
    [Fact]
    public void ServerGiftIsGrantedOnceAfterItsScreen()
    {
        var settings = NewPlayer(Noon);
        var controller = Ui();
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        var gifts = new GameObject("Gifts").AddComponent<GiftManager>();
        ShopTests.ThumbnailRig();
        PlayerLoop.Step();
        int iron = Championship.ChampionshipResult.IronCrates, platinum = Championship.ChampionshipResult.PlatinumCrates;
        var gift = new Gift { GiftId = "welcome-2026", Comment = "Welcome back!", Items = new List<GiftItem> { new GiftItem { Id = "box_iron", Count = 2 }, new GiftItem { Id = "box_platinum", Count = 1 }, new GiftItem { Id = "street_sedan", Count = 1 } } };

        GiftManager.SetupGifts(gift);                                   // as the login answer does
        gifts.TryingToShowScreen();
        Assert.True(PlayerLoop.RunUntil(() => controller.IsTop<GiftScreen>(), 300));
        var screen = controller.GetScreen<GiftScreen>();
        Assert.Equal("Welcome back!", screen.giftText.text);
        Assert.True(screen.slots[2].gameObject.activeSelf);
        Assert.Equal("x2", screen.slots[2].slots[0].counter.text);
        var car = screen.slots[2].slots[2].carTexture;
        Assert.True(car.gameObject.activeSelf);
        Assert.Equal("Street Sedan", Get<UILabel>(car, "carNameTxt").text);
        Assert.True(PlayerLoop.RunUntil(() => car.GetTexture() != null, 300));
        Assert.Equal(iron, Championship.ChampionshipResult.IronCrates);  // nothing before the press

        Click(screen.button);
        PlayerLoop.Run(3);
        Assert.False(controller.IsTop<GiftScreen>());
        Assert.Equal(iron + 2, Championship.ChampionshipResult.IronCrates);
        Assert.Equal(platinum + 1, Championship.ChampionshipResult.PlatinumCrates);
        Assert.True(settings.HasCar("street_sedan"));
        Assert.Contains("welcome-2026".GetHashCode(), settings.profile.ProgressEvents.AddedGiftsHashList);

        GiftManager.SetupGifts(gift);                                   // the next login brings it again
        gifts.TryingToShowScreen();
        PlayerLoop.RunFor(3);
        Assert.False(controller.IsTop<GiftScreen>());
        Assert.Equal(iron + 2, Championship.ChampionshipResult.IronCrates);
    }

    // Job 61: a follow-us button opens its page and, a second later, pays its reward once (shown on the bonus
    // screen); the more-games button opens its link, and the policy screen the garage shows after a converted save
    // opens its link and closes.
    [Fact]
    public void FollowUsRewardIsPaidOnceAndLinksOpen()
    {
        var settings = NewPlayer(Noon);
        var controller = Ui();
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
        var shown = ((GetBonusScreen)controller.current).slots[0].slots[0].premiumLabel;   // the reward it shows
        Assert.True(shown.gameObject.activeInHierarchy);
        Assert.Equal(Money.ToStringPremium(10), shown.text);
        follow.OpenUrl();                                               // the page opens again, the reward doesn't
        PlayerLoop.RunFor(1.2f);
        Assert.Equal(2, Application.openedURLs.Count);
        Assert.Equal(premium + 10, (double)settings.fund.premium, 3);

        new GameObject("more").AddComponent<MoreGamesButton>().SendMessage("OnClick");
        settings.SetProfile(settings.profile, true);                    // a cloud save restored from the legacy layout
        var init = StartedGarage(controller);
        init.ShowLegacyWarning();                                       // what the garage checks each frame once started
        var policy = Assert.IsType<PolicyUpdate>(controller.current);
        PlayerLoop.Step();
        Click(policy.urlButton);
        Assert.Equal(4, Application.openedURLs.Count);
        Assert.StartsWith("https://links.example/", Application.openedURLs[2]);
        Assert.Contains("privacy-policy", Application.openedURLs[3]);
        Click(policy.transform.Find("close"));
        Assert.False(controller.ScreenInStack<PolicyUpdate>());
    }

    // ---------------------------------------------------------------- menus (C)

    // Job 18: the options screen opened over the garage shows the saved settings; its toggles switch the sound (and
    // the listener's volume), the music, the vibration and the units, each kept for the next start; the language
    // toggles sit on the languages tab, hidden with the settings shown, and the locale stays the one this build pins
    // (TRICOLOR), nothing reloaded.
    [Fact]
    public void OptionsSwitchSoundMusicVibrationUnitsAndKeepTheLocale()
    {
        var settings = NewPlayer(Noon);
        settings.soundEnabled = true;
        settings.musicEnabled = true;
        settings.vibraEnabled = true;
        settings.metric = true;
        var controller = Ui();
        InfoDesk();
        var locale = new GameObject("Locale");
        locale.SetActive(false);
        var container = locale.AddComponent<LocaleContainer>();
        container.lang = LocaleContainer.Lang.ENG;
        container.keys.Add(new LocaleContainer.Key { text = "Sound" });
        container.translation.Add(new LocaleContainer.Locale { lang = "TRICOLOR", translates = { "Звук" } });
        locale.SetActive(true);
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        PlayerLoop.Step();
        UIToggle Field(OptionsScreen o, string name) => TestGame.Get<UIToggle>(o, name);

        var options = controller.PushScreen<OptionsScreen>(false);
        PlayerLoop.Run(2);
        Assert.True(Field(options, "sound").value && Field(options, "music").value && Field(options, "vibration").value && Field(options, "metric").value);
        Assert.False(Field(options, "imperial").value);
        Assert.False(ScreenController.ScreenInput.GetInput(Field(options, "metric").gameObject));   // the unit in use takes no press
        Assert.True(options.langTouggles[1].button.value);               // the locale in use

        Click(Field(options, "sound"));
        Click(Field(options, "music"));
        Click(Field(options, "vibration"));
        Click(Field(options, "imperial"));
        Assert.False(settings.soundEnabled);
        Assert.Equal(0f, AudioListener.volume);
        Assert.False(settings.musicEnabled);
        Assert.False(settings.vibraEnabled);
        Assert.False(settings.metric);
        Assert.False(Field(options, "metric").value);

        Assert.False(options.langTouggles[0].button.gameObject.activeInHierarchy);   // another language: on the languages tab, not over the settings
        Assert.Equal(LocaleContainer.Lang.TRICOLOR, LocaleContainer.Instance.Current);
        Assert.Equal("Звук", LocaleContainer.Process("Sound"));
        Assert.Equal(0, settings.profile.LangSelected);                  // nothing saved or reloaded

        controller.PopScreen();
        var again = controller.PushScreen<OptionsScreen>(false);
        Assert.Same(options, again);
        Assert.Equal(settings.soundEnabled, Field(again, "sound").value);
        Assert.False(Field(again, "music").value);
        Assert.True(Field(again, "imperial").value);
    }

    // ---------------------------------------------------------------- device and platform (J)

    // Job 64: a button press plays a built-in effect (on this x86 machine through Handheld.Vibrate); race effects are
    // kept out of the menus, and nothing plays with vibration switched off in the options. In the race, nitro plays
    // its pattern on the device's vibrator (from its third step on, repeated) until it ends.
    [Fact]
    public void HapticsFollowTheVibrationSettingAndTheRaceMode()
    {
        var settings = NewPlayer(Noon);
        settings.vibraEnabled = true;
        var go = new GameObject("Haptic");
        go.SetActive(false);
        var haptic = go.AddComponent<HapticIntegration>();
        haptic.vibraMode = HapticIntegration.VibraMode.Patterns;
        foreach (var pattern in new[] { haptic.nitroPattern, haptic.slippingPattern, haptic.redzonePattern, haptic.rpmPattern })
        {
            pattern.millisHi = pattern.millisHi ?? new int[0];            // as serialised: empty arrays, not null
            pattern.millis_restart = pattern.millis_restart ?? new int[0];
            pattern.millisHi_restart = pattern.millisHi_restart ?? new int[0];
        }
        go.SetActive(true);
        PlayerLoop.Step();
        int count = Handheld.VibrateCount;

        HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.ButtonPress);
        HapticIntegration.SetEvent(HapticIntegration.GameEvent.UpgradePut, true);
        Assert.Equal(count + 2, Handheld.VibrateCount);
        HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.Collision);   // a race effect, in the garage
        Assert.Equal(count + 2, Handheld.VibrateCount);

        settings.vibraEnabled = false;
        HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.ButtonPress);
        Assert.Equal(count + 2, Handheld.VibrateCount);
        settings.vibraEnabled = true;

        PlayerLoop.RunFor(1f);                                          // the built-in effects' pause of the patterns is over
        HapticIntegration.RestoreRaceEffects();
        HapticIntegration.SetEvent(HapticIntegration.GameEvent.Nitro, true);
        PlayerLoop.Step();
        Assert.Equal(new[] { 100, 150, 5, 60 }, Vibrator.Pattern);
        Assert.Equal(2, Vibrator.RepeatFrom);
        HapticIntegration.SetEvent(HapticIntegration.GameEvent.Nitro, false);
        PlayerLoop.Step();
        Assert.Null(Vibrator.Pattern);
    }

    // Job 65: the music of the topmost controller plays, fading in; a controller of higher priority crossfades to its
    // own music and, when it goes, the one below comes back; with music off in the options the tracks are silent;
    // sound effects start muted when sound is off and keep their level for later.
    [Fact]
    public void MusicFollowsTheControllerStackAndTheSettings()
    {
        var settings = NewPlayer(Noon);
        settings.musicEnabled = true;
        typeof(MusicPlayer).GetField("_exiting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
        ((List<MusicController>)typeof(MusicPlayer).GetField("stack", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Clear();
        MusicController Controller(string name, int priority)   // a controller of the scene, on the shipped Tricolor/<name> music
        {
            var go = new GameObject(name);
            go.SetActive(false);
            var c = go.AddComponent<MusicController>();
            c.assetName = name;
            c.priority = priority;
            go.SetActive(true);
            return c;
        }
        AudioSource Loudest() => MusicPlayer.Instance.GetComponentsInChildren<AudioSource>().OrderBy(a => a.isPlaying ? a.volume : -1).Last();

        Controller("garage", 100);
        PlayerLoop.RunFor(1.2f);
        Assert.Equal("garage_track", Loudest().clip.name);
        Assert.Equal(1f, Loudest().volume, 2);
        var race = Controller("race", 200);
        PlayerLoop.RunFor(0.5f);
        Assert.InRange(Loudest().volume, 0.3f, 0.7f);                   // crossfading
        PlayerLoop.RunFor(0.7f);
        Assert.Equal("race_track", Loudest().clip.name);
        Assert.Equal(1f, Loudest().volume, 2);
        race.gameObject.SetActive(false);
        PlayerLoop.RunFor(1.2f);
        Assert.Equal("garage_track", Loudest().clip.name);

        settings.musicEnabled = false;
        PlayerLoop.Step();
        Assert.All(MusicPlayer.Instance.GetComponentsInChildren<AudioSource>(), a => Assert.Equal(0f, a.volume));

        settings.soundEnabled = false;
        var horn = new GameObject("horn");
        horn.SetActive(false);
        horn.AddComponent<AudioSource>().volume = 0.7f;
        horn.AddComponent<SoundSettingChecker>();
        horn.SetActive(true);
        Assert.Equal(0f, horn.GetComponent<AudioSource>().volume);
        SoundSettingChecker.SetSound(true);
        Assert.Equal(0.7f, horn.GetComponent<AudioSource>().volume, 3);
        settings.soundEnabled = true;
    }

    // Job 66: on TV the remote walks the shipped screens: in the options it goes to the account tab and its change
    // button, confirms the warning (job 5: its shipped texts) and, on the account change screen, opens the email
    // field's on-screen keyboard, whose keys type (Shift for capitals, the symbols layout for '@' and '.') and whose
    // Enter gives the field an address that the screen's Done takes.
    [Fact]
    public void RemoteTypesIntoTheAccountFieldWithTheOnScreenKeyboard()
    {
        NewPlayer(Noon);
        var platform = Application.platform;
        try
        {
            Application.platform = RuntimePlatform.tvOS;
            var Press = TvRemote();                                     // ^ v < > move the focus, * clicks
            var controller = Ui();
            controller.SelectScreen(ScreenController.GetName<GarageMenu>());
            var options = controller.PushScreen<GSOptionsScreen>();     // the top desk's options button
            PlayerLoop.RunFor(0.3f);
            Assert.False(options.langTouggles[0].button.gameObject.activeInHierarchy);  // the languages tab's, no focus target: not shown

            Press(">*v*");                                             // account tab, change
            var dialog = controller.GetScreen<DialogBox>();
            Assert.True(controller.IsTop<DialogBox>());
            Assert.Equal("CHANGE ACCOUNT", TestGame.Get<UILabel>(dialog, "_headerLabel").text);
            Assert.StartsWith("This account is temporary.", TestGame.Get<UILabel>(dialog, "_mainLabel").text);
            Press("*");                                                 // the warning's OK
            var change = controller.GetScreen<GSChangeAccountScreen>();
            Assert.True(controller.IsTop<GSChangeAccountScreen>());
            var email = TestGame.Get<UIInput>(change, "EmailInputField");
            Press("*");
            Assert.True(controller.IsTop<GSOnScreenKeyboard>());
            Press("vvv>>>>>>>>>" + new string('*', email.value.Length) + "<<<<<<<<<"); // from 1: the prompt erased
            Press("*^^>*<vv*^^>>*");                                    // Shift, W, Shift, e
            Press("vv<<v*^*v*");                                        // symbols, @, letters
            Press("^>>>>>*<<<<<v*^>*<v*");                              // b, symbols, '.', letters
            Press("^>>>*^^>>>>>*v>*");                                  // c, o, Enter

            Assert.True(controller.IsTop<GSChangeAccountScreen>());
            Assert.Equal("We@b.co", email.value);
            Click(TestGame.Get<UIButton>(change, "ButtonDone"));
            Assert.False(TestGame.Get<UILabel>(change, "WarningLabel").gameObject.activeSelf);
            Assert.True(TestGame.Get<GameObject>(change, "LoadingContainer").activeSelf);   // the login with it has begun
        }
        finally { Application.platform = platform; }
    }

    // Job 67: a screenshot is saved as a JPG once the write permission is known (a probe file written and removed),
    // and the caller is told it succeeded.
    [Fact]
    public void ScreenshotIsSavedAsJpg()
    {
        NewPlayer(Noon);
        var path = System.IO.Path.Combine(Application.persistentDataPath, "shot.jpg");
        System.IO.File.Delete(path);
        bool? saved = null;

        Screenshot.SaveOnDisk(path, new Rect(0, 0, 64, 48), ok => saved = ok);
        Assert.True(PlayerLoop.RunUntil(() => saved != null, 30));

        Assert.True(saved);
        var jpg = System.IO.File.ReadAllBytes(path);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, jpg.Take(2));
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<WriteFilePermission>());   // the probe is gone
    }

    // Job 67: the dialog shooter opens each level's comics screen and writes a PNG of the screen (its size), named
    // Screens/<shot>_<level>_<comics><text>.png under the folder it runs in, then closes the screen.
    [Fact]
    public void DialogScreenshotsAreWrittenForEachText()
    {
        NewPlayer(Noon);
        var folder = Application.persistentDataPath;
        var cwd = System.IO.Directory.GetCurrentDirectory();
        try
        {
            System.IO.Directory.SetCurrentDirectory(folder);
            var comics = PlayerLoop.CreatePrefab("Comics");
            var loading = new GameObject("loading").AddComponent<UIWidget>();
            loading.transform.parent = comics.transform;
            Set(comics.AddComponent<LoadingScreen>(), "loading", loading);
            new GameObject("camera").AddComponent<Camera>().transform.parent = comics.transform;   // a shown phrase turns on the camera's parts
            var level = new GameObject("level_1").AddComponent<LevelData>();
            level.comics.screen = comics;
            level.comics.phrases.Add(new LevelData.Comics.Phrase { person = LevelData.Comics.PersonList.DaFly, text = "Go!" });
            var chapter = new GameObject("chapter").AddComponent<LevelsSequence>();
            chapter.levelsSequence.Add(level);
            var shooter = new GameObject("shooter");
            shooter.SetActive(false);
            shooter.AddComponent<DialogsScreenShooter>().sequences.Add(chapter);
            shooter.SetActive(true);
            PlayerLoop.Run(20);

            var shots = System.IO.Directory.GetFiles("Screens").Select(System.IO.Path.GetFileName).OrderBy(n => n);
            Assert.Equal(new[] { "0_level_1_Start0.png", "1_level_1_Start1.png" }, shots);   // the screen as opened, then its text
            var png = new Texture2D(2, 2);
            Assert.True(png.LoadImage(System.IO.File.ReadAllBytes("Screens/0_level_1_Start0.png")));
            Assert.Equal(Screen.width, png.width);
            Assert.Equal(Screen.height, png.height);
            Assert.Null(UnityEngine.Object.FindObjectOfType<LoadingScreen>());    // the comics screen is gone
        }
        finally { System.IO.Directory.SetCurrentDirectory(cwd); }
    }

    // Job 15: the garage starts on its start screen, destroys what other scenes left for it, restores the screen the
    // player left (kept in the shared data) and, the daily prize being due, shows the prize screen over it; once
    // collected the player is back on the restored screen. The map pins of the shipped screens anchor their widgets.
    [Fact]
    public void GarageStartRestoresTheScreenAndShowsTheDueDailyPrize()
    {
        var settings = NewPlayer(Noon);
        var pinExceptions = TestGame.LoggedExceptions("MapPin");
        try
        {
            settings.profile.DailyPrize.LastPrizeCollectedTime = Noon.AddHours(-30).Ticks;
            settings.SharedData.Push("Screen", "UpgradeScreen4");
            var left = new GameObject("left from the race");
            GarageInitializer.destroyOnLoad.Add(left);
            DailyPrizes();
            var controller = Ui();
            InfoDesk();                                                 // the garage's info desk, whose back button the restored screen takes
            var init = GarageScene(controller);
            double common = settings.fund.common;

            Assert.True(PlayerLoop.RunUntil(() => controller.IsTop<DailyPrizeScreen>(), 600));
            Assert.True(init.IsInited);
            Assert.False(left);
            Assert.Equal(new[] { "GarageScreen", "UpgradeScreen4", "TRICOLOR_dailyreward" },
                typeof(ScreenController).GetField("screenStack", Fields).GetValue(controller) is List<IScreen> stack ? stack.Select(x => x.name).ToArray() : null);
            Assert.False(settings.SharedData.Contains("Screen"));

            Click(TestGame.Get<UIButton>(controller.GetScreen<DailyPrizeScreen>(), "collectBtn"));
            PlayerLoop.Run(3);
            Assert.Equal("UpgradeScreen4", controller.currentScreen);
            Assert.Equal(common + 100, (double)settings.fund.common, 3);
            Assert.Empty(pinExceptions);
        }
        finally { UnbiasedTime.Instance.SetServerTime(DateTime.Now); }
    }

    // Job 17: the car list shows the player's cars with the current one selected; tapping another car centres it
    // and, half a second later, makes it the current car and closes the list.
    [Fact]
    public void CarPickedInTheCarListBecomesTheCurrentCar()
    {
        var settings = NewPlayer(Noon);
        int sedanPaint = CarVisualSettings.LoadSettingsByCarName("street_sedan").Presets.Find(p => p.UseInRandom && !p.RaceOnly).Id;   // a street paint
        settings.AddCar("street_sedan", sedanPaint);
        settings.profile.CurrentCar = "compact_coupe";
        var controller = Ui();
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        PlayerLoop.Step();

        var screen = controller.PushScreen<CarListScreen>(true);
        PlayerLoop.Run(5);
        Assert.Equal(2, screen.carList.cars.Count);
        Assert.Equal("compact_coupe", screen.carList.currentCar.name);
        var icons = screen.carList.GetComponentsInChildren<CarListElement>().Where(e => e.carInstaData != null).ToList();
        var sedanIcon = icons.Single(e => e.carInstaData.name == "street_sedan");
        Assert.False(sedanIcon.iconSelectShow);

        Click(sedanIcon);                                               // the tap reaches the icon's toggle, centring and element
        PlayerLoop.Run(3);
        Assert.Equal("street_sedan", screen.carList.currentCar.name);
        Assert.Equal("compact_coupe", settings.profile.CurrentCar);        // not yet: the choice waits half a second
        PlayerLoop.RunFor(0.6f);
        Assert.Equal("street_sedan", settings.profile.CurrentCar);
        Assert.Equal("street_sedan", settings.currentCar.Model);
        Assert.False(controller.IsTop<CarListScreen>());
    }
}
