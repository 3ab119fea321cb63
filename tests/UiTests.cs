using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Soomla.Store;
using UnityEngine;
using Xunit;

// A purchase made through the game's own UI code: the stock paint shop (CustomizationStockScreen) on a
// ScreenController, its preset list (CarColorList, a ToggleSelector) and its buy button.
public class UiTests
{
    class Currencies : IStoreAssets
    {
        public int GetVersion() { return 1; }
        public VirtualCurrency[] GetCurrencies()
        {
            return new[]
            {
                new VirtualCurrency("Gold", "", "currency_premium10"),
                new VirtualCurrency("Gold_bought", "", "currency_premium10_bought"),
                new VirtualCurrency("Dollars", "", "currency_common"),
                new VirtualCurrency("Dollars_bought", "", "currency_common_bought"),
            };
        }
        public VirtualGood[] GetGoods() { return new VirtualGood[0]; }
        public VirtualCurrencyPack[] GetCurrencyPacks() { return new VirtualCurrencyPack[0]; }
        public VirtualCategory[] GetCategories() { return new VirtualCategory[0]; }
    }

    static void UseRepositoryResources([CallerFilePath] string testFile = "")
    {
        if (Environment.GetEnvironmentVariable("UNITY_STUB_RESOURCES") != null)
            return;
        var root = Path.GetDirectoryName(Path.GetDirectoryName(testFile));
        var folders = Directory.GetDirectories(root, "Resources", SearchOption.AllDirectories)
            .Where(d => !d.Contains("/bin/") && !d.Contains("/obj/"));
        Environment.SetEnvironmentVariable("UNITY_STUB_RESOURCES", string.Join(Path.PathSeparator.ToString(), folders));
    }

    // The player owns street_sedan in paint preset A and picks preset B in the stock paint shop: buying it
    // takes the car's stock paint price from the player's money and makes B the car's paint in the profile.
    [Fact]
    public void StockPaintBoughtInTheShopIsPaidAndBecomesTheCarsPaint()
    {
        UseRepositoryResources();
        SoomlaStore.Initialize(() => false, new Currencies(), Settings.DeviceId, null, null);
        if (Settings.WeakInstance != null)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance);
        File.Delete(Settings.ProfilePath);

        // The car's shipped paint settings: its shop presets are the special ones that aren't race-only, as the preset list shows.
        var visual = CarVisualSettings.LoadSettingsByCarName("street_sedan");
        var shop = visual.Presets.FindAll(p => p.Special && !p.RaceOnly);
        var presetA = shop[0];
        var presetB = shop[1];

        var settings = Settings.Instance;
        settings.AddCar("street_sedan", presetA.Id);
        settings.profile.CurrentCar = "street_sedan";
        Money.ResetBalance(5, 20, 1000, 2500);
        double commonBefore = settings.fund.common;

        var ui = new GameObject("UI");
        ui.SetActive(false);
        var controller = ui.AddComponent<ScreenController>();
        controller.lazyInitialization = true;                    // screens come when asked for
        ui.SetActive(true);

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

    // Each screen of the garage's screen table opens by its type from the prefab the game ships: pushed on the UI
    // root's controller, it is made from that prefab, named as the table names it, shown and on top. (Over an empty
    // garage: a screen's own hooks that need the state of the job opening it, a race or a tournament, may throw.)
    [Fact]
    public void EveryScreenOfTheTableOpensFromItsShippedPrefab()
    {
        TestGame.NewPlayer();
        var ui = new GameObject("UI");
        ui.SetActive(false);
        var controller = ui.AddComponent<ScreenController>();
        controller.lazyInitialization = true;
        TestGame.Set(controller, "_preloadList", new List<string>());
        ui.SetActive(true);
        controller.SelectScreen(ScreenController.GetName<GarageMenu>());
        var table = (Dictionary<Type, string>)typeof(ScreenController).GetField("GarageUI_types", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        var push = typeof(ScreenController).GetMethods().Single(m => m.Name == "PushScreen" && m.IsGenericMethod);
        foreach (var entry in table)
        {
            try { push.MakeGenericMethod(entry.Key).Invoke(controller, new object[] { false, true }); }
            catch (TargetInvocationException) { }
            var screen = controller.current;
            Assert.True(entry.Key.IsInstanceOfType(screen) && screen.name == entry.Value && screen.gameObject.activeSelf, entry.Value);
            Assert.NotNull((Resources.Load(entry.Value) as GameObject)?.GetComponent(entry.Key));     // the shipped prefab
        }
    }
}
