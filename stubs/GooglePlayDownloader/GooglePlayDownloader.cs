// Stand-in for Google's Play OBB downloader plugin for Unity (global GooglePlayDownloader): expansion
// files are looked up on disk under Application.persistentDataPath; there is no Play Store here, so
// FetchOBB only logs that no download service exists.
using System.IO;
using UnityEngine;

public static class GooglePlayDownloader
{
    /// <summary>The installed package's version code (the engine stand-in has no package manifest).</summary>
    internal static int VersionCode { get; set; } = 1;

    public static bool RunningOnAndroid() => Application.platform == RuntimePlatform.Android;

    public static string GetExpansionFilePath() =>
        Path.Combine(Path.Combine(Path.Combine(Application.persistentDataPath, "Android"), "obb"), Application.identifier);

    /// <summary>The main expansion file for this version, or null while it is not on disk.</summary>
    public static string GetMainOBBPath(string expansionFilePath)
    {
        if (expansionFilePath == null) return null;
        var path = Path.Combine(expansionFilePath, $"main.{VersionCode}.{Application.identifier}.obb");
        return File.Exists(path) ? path : null;
    }

    public static void FetchOBB() => Debug.LogWarning("GooglePlayDownloader: no Play Store download service, expansion file not fetched");

    public static int GetVersion() => VersionCode;
}
