using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Soomla.Store;
using UnityEngine;

/// <summary>Shared set-up for the tests: the game's resources, its store currencies and a new player.</summary>
public static class TestGame
{
    public class Currencies : IStoreAssets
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

    /// <summary>An empty world, the store's currencies and a new player with no saved profile.</summary>
    public static Settings NewPlayer()
    {
        UseRepositoryResources();
        PlayerLoop.Reset();
        SoomlaStore.Initialize(() => false, new Currencies(), Settings.DeviceId, null, null);
        if (Settings.WeakInstance != null)
            UnityEngine.Object.DestroyImmediate(Settings.WeakInstance);
        File.Delete(Settings.ProfilePath);
        return Settings.Instance;
    }

    /// <summary>Sets a field as the inspector would, private ones and those of base classes included.</summary>
    public static void Set(object target, string field, object value)
    {
        var t = target.GetType();
        FieldInfo f = null;
        for (; f == null && t != null; t = t.BaseType)
            f = t.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
        f.SetValue(target, value);
    }
}
