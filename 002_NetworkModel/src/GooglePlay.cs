/*
 * Implements SocialBase on Google Play Games, storing the save in one saved game named by
 * saveName. Awake activates the platform with saved games enabled. It then signs in silently when
 * the account is associated, or interactively on the first launch. Three private steps share
 * state: _LoadMeta opens the saved game into game, _LoadDataByMeta reads it into googleSave and
 * wasConverted, and _SaveDataByMeta writes googleSave through game. _LoadMeta must therefore run
 * before the other two. SaveToCloud and LoadFromCloud wrap these steps with sign-in, conflict and
 * version checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Thrift.Transport;
using GooglePlayGames;
using GooglePlayGames.BasicApi;
using GooglePlayGames.BasicApi.SavedGame;
using NetworkModel;

using UnityEngine;
using UnityEngine.SocialPlatforms;

/// <summary>
/// https://developers.google.com/android/guides/ 
/// https://github.com/playgameservices/play-games-plugin-for-unity
/// </summary>
public class GooglePlay : SocialBase
{
    private ISavedGameMetadata game; //< complex descriptor of save we are working on
    private GoogleSave googleSave; //< complex structure of personal save
    /// <summary>
    /// True when the last read had to be converted from the legacy save format; it is passed on to
    /// profile setup.
    /// </summary>
    private bool wasConverted = false;

    /// <summary>
    /// Read by the next SignIn to choose silent authentication for that one attempt, then reset.
    /// </summary>
    private bool _silentAuthenticate = false;

    public override string Name()
    {
        return "GooglePlay";
    }

    public override bool IsSignIn()
    {
        return PlayGamesPlatform.Instance.IsAuthenticated();
    }

    public override bool IsCloudSaveEnabled()
    {
        return Settings.Instance.profile.Account.ConnectToGooglePlus;
    }

    public override string UserId() // this is unique user ID (key in hashtable)
    {
        return PlayGamesPlatform.Instance.GetUserId();
    }

    public override string UserName() // user NickName, this is not unicue
    {
        return PlayGamesPlatform.Instance.GetUserDisplayName();
    }

    public ISavedGameClient savedGameClient
    {
        get
        {
            return PlayGamesPlatform.Instance.SavedGame;
        }
    }

    public string saveDescription
    {
        get
        {
            // With the default saveDescr this gives "Save game at ", then DateTime.Now in the
            // current culture's default format, then a full stop.
            return string.Format(saveDescr, System.DateTime.Now);
        }
    }

    public override string AvatarUrl()
    {
        return PlayGamesPlatform.Instance.GetUserImageUrl();
    }

    protected override void Awake()
    {
        PlayGamesClientConfiguration config = new PlayGamesClientConfiguration.Builder()
            .EnableSavedGames()
            .Build();

        PlayGamesPlatform.InitializeInstance(config);
        // recommended for debugging:
        PlayGamesPlatform.DebugLogEnabled = true;
        // Activate the Google Play Games platform
        PlayGamesPlatform.Activate();

        if (IsAssociated())
        {
            _silentAuthenticate = true; //< if we wanted to login in previous time, let's authorize silently
            StartCoroutine(SignIn());
        }
        else if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried)
            StartCoroutine(SignIn());
    }

    public override IEnumerator SignIn()
    {
        // After the first attempt only the silent sign-in of an associated account gets through
        // (ConnectToSocial clears the flag for an asked-for one), so retries from LoadFromCloud or
        // UpdateAchievements do not ask the player again.
        if (Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried && !_silentAuthenticate)
            yield break;

        Log("Try to sign into Google");

        bool requestDone = false;

        System.Action<bool> onAuthenticate = (bool success) =>
        {
            Log("Authenticate result " + success.ToString());
            requestDone = true;
        };

        // Passing _silentAuthenticate selects silent sign-in; clearing it right after makes only
        // this attempt silent.
        PlayGamesPlatform.Instance.Authenticate(onAuthenticate, _silentAuthenticate);
        _silentAuthenticate = false;

        // The flag is recorded when the request is issued, before the result arrives, so even a
        // failed first attempt counts as tried.
        if (!Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried)
        {
            Settings.Instance.profile.Account.FirstTimeGooglePlayLoginTried = true;
            Settings.Instance.SaveProfile();
        }

        // The coroutine ends when the callback fires, whatever the outcome; callers check IsSignIn
        // afterwards.
        while (!requestDone)
            yield return null;
    }

    private IEnumerator _LoadMeta()
    {
        Log("LoadMeta");
        bool requestDone = false;
        // game is cleared first, so null afterwards means no metadata came back; the callback
        // stores the metadata whatever the status.
        game = null;

        System.Action<SavedGameRequestStatus, ISavedGameMetadata> onGameOpen = (SavedGameRequestStatus status, ISavedGameMetadata meta) =>
        {
            Log("Open game for loading from Google " + status.ToString());
            game = meta;
            requestDone = true;
        };

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        // ReadNetworkOnly skips any cached copy. When the server holds conflicting versions, the
        // plugin keeps the one with the longest playtime.
        savedGameClient.OpenWithAutomaticConflictResolution(saveName, DataSource.ReadNetworkOnly, ConflictResolutionStrategy.UseLongestPlaytime, onGameOpen);

        while (!requestDone)
            yield return null;
    }

    private IEnumerator _LoadDataByMeta()
    {
        Log("LoadDataByMeta");
        bool requestDone = false;
        googleSave = null;

        System.Action<SavedGameRequestStatus, byte[]> onLoad = (SavedGameRequestStatus status, byte[] data) =>
        {
            Log("Load data from Google " + status.ToString());
            try
            {
                try
                {
                    // The current format is tried first. If that throws, the bytes are read as
                    // GoogleSaveLegacy and rebuilt into a GoogleSave with a converted profile, and
                    // wasConverted is set. If both reads fail, googleSave ends as null.
                    googleSave = TMemoryBuffer.DeSerialize<GoogleSave>(data);
                }
                catch (Exception)
                {
                    GoogleSaveLegacy saveLegacy = TMemoryBuffer.DeSerialize<GoogleSaveLegacy>(data);
                    googleSave = new GoogleSave(saveLegacy.DeviceId, saveLegacy.CommonMoney, saveLegacy.PremiumMoney,
                        Settings.ConvertProfile(saveLegacy.Profile));
                    wasConverted = true;
                }
            }
            catch (Exception e)
            {
                Log("Unexpected error during deserialization " + e.ToString());
                googleSave = null;
            }
            // requestDone is set on every path, failures included, so the wait loop ends once the
            // callback runs.
            requestDone = true;
        };

        // Reset before the read so a previous conversion does not carry over into this result.
        wasConverted = false;

        ISavedGameClient savedGameClient = PlayGamesPlatform.Instance.SavedGame;
        savedGameClient.ReadBinaryData(game, onLoad);

        while (!requestDone)
            yield return null;
    }

    private IEnumerator _SaveDataByMeta()
    {
        Log("SaveDataByMeta");

        byte[] savedData = TMemoryBuffer.Serialize(googleSave);

        SavedGameMetadataUpdate.Builder builder = new SavedGameMetadataUpdate.Builder()
            .WithUpdatedDescription(saveDescription);

        if (savedImage != null)
        {
            // This assumes that savedImage is an instance of Texture2D
            byte[] pngData = savedImage.EncodeToPNG();
            builder = builder.WithUpdatedPngCoverImage(pngData);
        }

        SavedGameMetadataUpdate updatedMetadata = builder.Build();

        bool requestDone = false;

        System.Action<SavedGameRequestStatus, ISavedGameMetadata> onSavedGameWritten = (SavedGameRequestStatus status, ISavedGameMetadata meta) =>
        {
            Log("Save game to Google " + status.ToString());
            requestDone = true;
            // needSave is cleared once the write callback runs, whatever its status.
            needSave = false;
        };

        Log("CommitUpdate with device id " + googleSave.DeviceId);
        // Commits to the saved game opened by the preceding _LoadMeta.
        savedGameClient.CommitUpdate(game, updatedMetadata, savedData, onSavedGameWritten);

        while (!requestDone)
            yield return null;
    }

    public override IEnumerator SaveToCloud(bool force)
    {
        Log("Save");
        needSave = false;
        if (!IsSignIn())
        {
            Log("Can't save because user is not signed");
            yield break;
        }

        // The saved game is opened even for a forced save, because _SaveDataByMeta commits through
        // game.
        yield return StartCoroutine(_LoadMeta());

        // Without force, an existing cloud save from another device or profile is not overwritten.
        // RestoreOrSave lets the player choose and finishes with its own load and forced save, so
        // this call returns after it.
        if (!force && game != null)
        {
            yield return StartCoroutine(_LoadDataByMeta());
            if (googleSave != null && SaveDataMismatches(googleSave))
            {
                yield return StartCoroutine(RestoreOrSave(googleSave));
                yield break;
            }
        }

        Settings.Instance.CheckOldVersionBeforeCloudSave();
        // new save - we are going to save last profile and last game state
        googleSave = Settings.Instance.CreateNetworkSave();

        yield return StartCoroutine(_SaveDataByMeta());
    }

    // by default set force to false because we need to get the same save we got this save from
    public override IEnumerator LoadFromCloud(bool force = false)
    {
        Log("Load");
        if (!IsSignIn()) // try to sign in silently
        {
            yield return StartCoroutine(SignIn());
            if (!IsSignIn())
            {
                Log("Couldn't sign in Google");
                // A failed sign-in turns cloud saving off in the saved profile, so
                // IsCloudSaveEnabled and IsAssociated report false afterwards.
                Settings.Instance.profile.Account.ConnectToGooglePlus = false;
                Settings.Instance.SaveProfile();
                yield break;
            }
        }

        yield return StartCoroutine(_LoadMeta());

        if (game != null)
        {
            googleSave = null;
            yield return StartCoroutine(_LoadDataByMeta());

            if (googleSave != null)
            {
                // A save written by a newer saver is not applied, for example a local saverVersion
                // of 3 against a cloud value of 4. Marking the save unsupported makes the
                // SocialBase restore, profile and achievement paths return early.
                if (Settings.saverVersion < googleSave.Profile.Version.SaverVersion)
                {
                    Settings.SetUnsupportedSave();
                    yield break;
                }

                // force is passed through: true applies the cloud profile at once, while false
                // first compares device and profile ids.
                yield return StartCoroutine(CheckAndSetProfile(googleSave, wasConverted, force));
            }
        }
    }

    public override void ReportProgress(string id, double progress, System.Action<bool> reportRequest)
    {
        Log(string.Format("report achievement {0} progress {1}", id, progress));
        PlayGamesPlatform.Instance.ReportProgress(id, progress, reportRequest);
    }
    
    public override void ShowAchievementsUI()
    {
        PlayGamesPlatform.Instance.ShowAchievementsUI(OnShowAchievements);
    }

    private void OnShowAchievements(GooglePlayGames.BasicApi.UIStatus status)
    {
        // Signing out from the achievements screen switches cloud saving off in the profile.
        if (status == GooglePlayGames.BasicApi.UIStatus.NotAuthorized)
        {
            Log("User signed-out from achievements dialog");
            Settings.Instance.profile.Account.ConnectToGooglePlus = false;
            Settings.Instance.SaveProfile();
        }
    }
}
