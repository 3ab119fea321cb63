/*
 * Static helpers for notification-driven events. They start the notification checks, grant a car
 * or a reward pack scaled to the player's chapter, and reset the daily race. The chapter is a
 * shared static field that only SetChapter refreshes, from the map screen. GotPack reads it as
 * last set: either its default of 1 or the value left by an earlier NewCar call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class NotificationEventsRunner
{

    public static int chapter = 1;

    public static TimeSpan DailyRaceInterval {
        get { return TimeSpan.FromSeconds (1 * 24 * 60 * 60); }
    }

    private static int Pack3Money()
    {
        // Money scales linearly with the chapter, e.g. day3Money 10000 at chapter 3 gives 30000.
        return NotificationEventsRunner.chapter * Notifications.Instance.day3Money;
    }

    private static void SetChapter()
    {
        MapScreen mapScreen = ScreenController.instance.GetScreen<MapScreen> (true);
        // The chapter is one past the highest available map value, e.g. maxAvailableMap 2 gives
        // chapter 3.
        chapter = mapScreen.mapSelector.maxAvailableMap + 1;
    }

    public static void Process()
    {
        Notifications.StartEvents ();

        // The global time reset runs only when external notifications are enabled; notification
        // events start either way.
        if (!Notifications.ExtNotificationsEnabled)
            return;
        Settings.Instance.ResetLastGlobal ();
    }

    private static void OnDoubleDropClose()
    {
        CarInfoDesk.forceUpdateButtons = true;
    }

    private static void NewCar()
    {
        SetChapter ();
        // The class follows the chapter by enum offset: chapter 1 is ClassE, and chapter 2 is the
        // member after it.
        var targetClass = (InfoCarData.CarClass)(InfoCarData.CarClass.ClassE + (NotificationEventsRunner.chapter - 1));
        var allCars = InfoCarData.instance.carInfo.FindAll (c => c.carClass == targetClass && !InfoCarData.IsLocked (c.id));
        // Sorting by common price, highest first, makes the loop grant the most expensive unlocked
        // car of the class that the player does not yet own.
        allCars.Sort ((c1, c2) => (int) ((float) c2.priceCommon - (float) c1.priceCommon));

        var ownedCars = Settings.Instance.profile.Cars;
        for (int i = 0; i < allCars.Count; i++) {
            var carInfo = allCars[i];
            var name = carInfo.id;
            // Only the first unowned car is added, made current, saved and announced. If every car
            // is owned, the loop falls through to the no-new-car message.
            if (ownedCars.FindIndex (c => c.Model == name) == -1) {
                Settings.Instance.AddCar (carInfo.id, 1, UpgradeData2.UpgradeGrade.Nothing, false);
                Settings.Instance.profile.CurrentCar = carInfo.id;
                Settings.Instance.SaveProfile ();
                CongratDialog.ShowDialog (Notifications.Instance.newCarMessage, GotCar);
                return;
            }
        }
        CongratDialog.ShowDialog (Notifications.Instance.noNewCarMessage);
    }

    public static void GotCar()
    {
        if (ScreenController.instance.currentScreen == "MapScreen_3dmap")
            ScreenController.instance.PopScreen (1);
        var carShower = CarShower.holder.Resolve ();
        if (carShower)
            carShower.Reset ();

        CarInfoDesk.forceUpdateButtons = true;
    }

    public static void GotPack()
    {
        var rewards = new List<Reward> (Notifications.Instance.day3pack);
        // Each reward in the new list gets the car class of the current chapter, using the same
        // offset as NewCar.
        foreach (var r in rewards)
            r.carClass = (InfoCarData.CarClass)(InfoCarData.CarClass.ClassE + (NotificationEventsRunner.chapter - 1));
        // Money is credited before the rewards are applied and before the show screen receives the
        // list.
        Money.AddIt (new Money (Pack3Money (), 0));
        LevelData.ApplyRewards (rewards);

        var showScreen = ScreenController.instance.GetScreen<UpgradeShopShow> (true);
        showScreen.rewards = rewards;
        ScreenController.instance.PushScreen<UpgradeShopShow> (true);
        CarInfoDesk.forceUpdateButtons = true;
    }

    public static void ResetDailyRace(bool resetTimer = true)
    {
        var dailyRace = Settings.Instance.profile.ProgressEvents.DailyRace;
        // The daily race always restarts with three fresh elements and no used cars.
        dailyRace.Elements.Clear();
        dailyRace.Elements.Add(new NetworkModel.DailyRaceElement(false, false));
        dailyRace.Elements.Add(new NetworkModel.DailyRaceElement(false, false));
        dailyRace.Elements.Add(new NetworkModel.DailyRaceElement(false, false));
        dailyRace.UsedCars.Clear();

        if (resetTimer)
        {
            var now = UnbiasedTime.Instance.Now().ToUniversalTime();
            // The next end is one DailyRaceInterval (one day) from now, in UTC ticks; the daily
            // race timer is then reinitialised.
            Settings.Instance.profile.ProgressEvents.DailyRace.LastDailyRaceEnd = now.Ticks + NotificationEventsRunner.DailyRaceInterval.Ticks;
            TimerEventsContainer.Get(TimerEvents.DailyRace).Init();
        }

        Settings.Instance.SaveProfile();
    }
}
