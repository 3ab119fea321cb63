// Stand-in for the Google Play Games plugin (GooglePlayGames, .BasicApi, .BasicApi.SavedGame): signing in
// signs a local player in; saved games keep their bytes for real in files under
// Application.persistentDataPath; achievement progress is kept in memory. Callbacks run at once.
using System;
using System.Collections.Generic;
using System.IO;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using UnityEngine;

namespace GooglePlayGames.BasicApi
{
    public enum UIStatus { Valid = 1, NotAuthorized = -3 }
    public enum DataSource { ReadNetworkOnly }

    public struct PlayGamesClientConfiguration
    {
        internal bool EnableSavedGames { get; private set; }

        public class Builder
        {
            bool savedGames;
            public Builder EnableSavedGames() { savedGames = true; return this; }
            public PlayGamesClientConfiguration Build() => new PlayGamesClientConfiguration { EnableSavedGames = savedGames };
        }
    }
}

namespace GooglePlayGames.BasicApi.SavedGame
{
    public enum SavedGameRequestStatus { Success = 1, BadInputError = -4 }
    public enum ConflictResolutionStrategy { UseLongestPlaytime }

    public interface ISavedGameMetadata
    {
        bool IsOpen { get; }
        string Filename { get; }
        string Description { get; }
    }

    public struct SavedGameMetadataUpdate
    {
        internal string UpdatedDescription { get; private set; }
        internal byte[] UpdatedPngCoverImage { get; private set; }

        public class Builder
        {
            string description;
            byte[] cover;
            public Builder WithUpdatedDescription(string d) { description = d; return this; }
            public Builder WithUpdatedPngCoverImage(byte[] png) { cover = png; return this; }
            public SavedGameMetadataUpdate Build() => new SavedGameMetadataUpdate { UpdatedDescription = description, UpdatedPngCoverImage = cover };
        }
    }

    public interface ISavedGameClient
    {
        void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
        void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback);
        void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback);
    }
}

namespace GooglePlayGames
{
    /// <summary>Saved games as files: &lt;name&gt;.sav holds the bytes, .txt the description, .png the cover.</summary>
    class LocalSavedGameClient : ISavedGameClient
    {
        class Metadata : ISavedGameMetadata
        {
            public bool IsOpen { get; set; }
            public string Filename { get; set; }
            public string Description { get; set; }
        }

        static string Dir => Path.Combine(Application.persistentDataPath, "saved_games");
        static string DataPath(string name) => Path.Combine(Dir, name + ".sav");
        static string DescPath(string name) => Path.Combine(Dir, name + ".txt");

        /// <summary>
        /// The source and resolution strategy are ignored here, since files on the device have no
        /// conflicts to resolve. The plugin instead opens the save on Google's servers and settles
        /// conflicts with the given strategy.
        /// </summary>
        public void OpenWithAutomaticConflictResolution(string filename, DataSource source, ConflictResolutionStrategy resolutionStrategy, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (string.IsNullOrEmpty(filename)) { callback(SavedGameRequestStatus.BadInputError, null); return; }
            callback(SavedGameRequestStatus.Success, new Metadata
            {
                IsOpen = true,
                Filename = filename,
                Description = File.Exists(DescPath(filename)) ? File.ReadAllText(DescPath(filename)) : string.Empty,
            });
        }

        public void ReadBinaryData(ISavedGameMetadata metadata, Action<SavedGameRequestStatus, byte[]> completedCallback)
        {
            if (metadata == null || !metadata.IsOpen) { completedCallback(SavedGameRequestStatus.BadInputError, null); return; }
            var data = DataPath(metadata.Filename);
            completedCallback(SavedGameRequestStatus.Success, File.Exists(data) ? File.ReadAllBytes(data) : new byte[0]);
        }

        public void CommitUpdate(ISavedGameMetadata metadata, SavedGameMetadataUpdate updateForMetadata, byte[] updatedBinaryData, Action<SavedGameRequestStatus, ISavedGameMetadata> callback)
        {
            if (metadata == null || !metadata.IsOpen || updatedBinaryData == null) { callback(SavedGameRequestStatus.BadInputError, null); return; }
            Directory.CreateDirectory(Dir);
            File.WriteAllBytes(DataPath(metadata.Filename), updatedBinaryData);
            var description = updateForMetadata.UpdatedDescription ?? metadata.Description;
            File.WriteAllText(DescPath(metadata.Filename), description ?? string.Empty);
            if (updateForMetadata.UpdatedPngCoverImage != null)
                File.WriteAllBytes(Path.Combine(Dir, metadata.Filename + ".png"), updateForMetadata.UpdatedPngCoverImage);
            callback(SavedGameRequestStatus.Success, new Metadata { IsOpen = false, Filename = metadata.Filename, Description = description });
        }
    }

    public class PlayGamesPlatform
    {
        static PlayGamesPlatform instance;
        PlayGamesClientConfiguration config;
        bool authenticated;
        readonly Dictionary<string, double> achievementProgress = new Dictionary<string, double>();
        readonly LocalSavedGameClient savedGames = new LocalSavedGameClient();

        public static bool DebugLogEnabled { get; set; }

        public static PlayGamesPlatform Instance => instance ??= new PlayGamesPlatform();

        public static void InitializeInstance(PlayGamesClientConfiguration configuration) => Instance.config = configuration;

        public static PlayGamesPlatform Activate() => Instance;

        public ISavedGameClient SavedGame => config.EnableSavedGames && authenticated ? savedGames : null;

        /// <summary>
        /// Never fails and ignores silent, whereas the plugin signs in through Google Play Games,
        /// can fail, and may show a sign-in screen when silent is false.
        /// </summary>
        public void Authenticate(Action<bool> callback, bool silent)
        {
            authenticated = true;
            if (DebugLogEnabled) Debug.Log("PlayGamesPlatform: local player signed in (silent: " + silent + ")");
            callback?.Invoke(true);
        }

        public bool IsAuthenticated() => authenticated;

        public string GetUserId() => authenticated ? "local_" + Environment.UserName : "0";

        public string GetUserDisplayName() => authenticated ? Environment.UserName : string.Empty;

        /// <summary>
        /// Always null here, while the plugin gives the signed-in player's avatar URL.
        /// </summary>
        public string GetUserImageUrl() => null;

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            if (!authenticated) { callback?.Invoke(false); return; }
            achievementProgress[achievementID] = Math.Max(progress, achievementProgress.TryGetValue(achievementID, out var p) ? p : 0);
            callback?.Invoke(true);
        }

        /// <summary>
        /// Shows no screen, unlike the plugin, which opens the achievements view; the callback only
        /// receives the status.
        /// </summary>
        public void ShowAchievementsUI(Action<UIStatus> callback) =>
            callback?.Invoke(authenticated ? UIStatus.Valid : UIStatus.NotAuthorized);
    }
}
