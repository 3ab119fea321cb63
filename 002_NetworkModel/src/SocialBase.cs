/*
 * Base class for the game-network back ends. It holds the shared save flow: sign in, load, compare
 * the cloud save with the local profile, ask the player on a conflict, and apply the chosen
 * profile. Subclasses override the network-specific members. AssociateWithGameNetwork,
 * RestoreOrSave, CheckAndSetProfile and UpdateAchievements call those members back through virtual
 * dispatch. CheckAndSetProfileForceStatic is static, so the custom save path can apply a profile
 * without an instance. The restore, profile and achievement flows return early once Settings marks
 * the save unsupported.
 */
using System.Collections;
using System.Collections.Generic;
using NetworkModel;
using UnityEngine;

public class SocialBase : MonoBehaviour
{
    public Texture2D savedImage;
    /// <summary>
    /// Format string for the saved-game description; {0} receives the current time.
    /// </summary>
    public string saveDescr = "Save game at {0}.";

    public virtual string Name()
    {
        return "SocialBase";
    }

    public virtual bool IsSignIn()
    {
        return false;
    }

    public virtual bool IsAssociated()
    {
        // By default, association follows the profile's ConnectToGooglePlus flag, which
        // AssociateWithGameNetwork sets and the Google Play failure paths clear.
        return Settings.Instance.profile.Account.ConnectToGooglePlus;
    }

    public virtual bool IsCloudSaveEnabled()
    {
        return false;
    }

    public virtual IEnumerator SignIn()
    {
        yield break;
    }

    public virtual IEnumerator LoadFromCloud(bool force)
    {
        yield break;
    }

    public virtual IEnumerator SaveToCloud(bool force)
    {
        yield break;
    }

    public virtual string UserId()
    {
        return string.Empty;
    }

    public virtual string DeviceId()
    {
        return Settings.DeviceId;
    }

    public virtual string UserName()
    {
        return SystemInfo.deviceName;
    }

    public virtual string AvatarUrl()
    {
        return null;
    }

    public virtual Texture2D Avatar()
    {
        return null;
    }

    protected string saveName
    {
        get
        {
            return Settings.saveName;
        }
    }

    protected string deviceId // this is device was we got the last save from
    {
        get
        {
            return Settings.DeviceId.ToString();
        }
    }

    protected string profileId  // this is profile we got the last save from
    {
        get
        {

            return Settings.Instance.profile.Version.UniqSaveId;
        }
    }

    public bool needSave { get; set; }

    protected virtual void Awake()
    {
    }

    public virtual IEnumerator AssociateWithGameNetwork()
    {
        Log("AssociateWithGameNetwork");
        // Sign-in comes first. Only when it succeeds is the cloud save loaded without force and
        // the flag persisted, so a failed sign-in leaves the association unchanged.
        yield return StartCoroutine(SignIn());

        if (!IsSignIn())
        {
            Log("Couldn't sign in");
            yield break;
        }

        yield return StartCoroutine(LoadFromCloud(false));
        Settings.Instance.profile.Account.ConnectToGooglePlus = true;
        Settings.Instance.SaveProfile();
    }

    public bool SaveDataMismatches(NetworkModel.GoogleSave saveData)
    {
        // The device id is checked before the profile id, so a save from another device is
        // reported as a device mismatch even when its profile id also differs. Either mismatch
        // means the cloud copy did not come from this local state.
        if (saveData.DeviceId != deviceId)
        {
            Log(string.Format("last save was got from different device, currentDevice[{0}], SaveDevice[{1}]", 
                deviceId, saveData.DeviceId));
            return true;
        }
        else if (saveData.Profile.Version.UniqSaveId != profileId)
        {
            Log(string.Format("last save has different profile id, currentProfileId[{0}], SaveProfileId[{1}]", 
                profileId, saveData.Profile.Version.UniqSaveId));
            return true;
        }

        return false;
    }

    protected virtual IEnumerator RestoreOrSave(NetworkModel.GoogleSave saveData)
    {
        if (Settings.UnsupportedSave)
            yield break;

        Log("RestoreOrSave");
        bool needRestore = false;
        bool requestDone = false;

        System.Action<bool> handle = (restore) =>
            {
                requestDone = true;
                needRestore = restore;
            };

        // Parsed before waiting, so a malformed timestamp throws before any UI work. The loops
        // then wait frame by frame for the screen controller, the conflict screen and an
        // initialised garage.
        System.DateTime lastModifiedTimestamp = System.DateTime.Parse(saveData.Profile.TimeStamp);

        while (ScreenController.instance == null ||
                ScreenController.instance.GetScreen<SaveDataConflictScreen>(true) == null || GarageInitializer.Instance == null)
            yield return null;

        while (!GarageInitializer.Instance.IsInited)
            yield return null;

        SaveDataConflictScreen.Show(lastModifiedTimestamp.ToLocalTime(), handle);
     
        while (!requestDone)
            yield return null;
     
        // A restore loads the cloud profile with force and still forces a save afterwards, so the
        // restored state is written back. Declining only forces a save of the local profile.
        if (needRestore)
            yield return StartCoroutine(LoadFromCloud(force: true));

        yield return StartCoroutine(SaveToCloud(force: true));
    }

    protected virtual IEnumerator CheckAndSetProfile(GoogleSave save, bool wasConverted, bool force)
    {
        if (Settings.UnsupportedSave)
            yield break;

        Log("CheckAndSetProfile");

        // force applies the cloud save unconditionally and reloads the garage. Without force, the
        // save goes to RestoreOrSave only when the device or profile id differs, and otherwise
        // nothing happens.
        if (force)
        {
            yield return CheckAndSetProfileForceStatic(save, wasConverted);
            needSave = false;
            Log("Actual profile has been loaded");
            ActionButton.LoadGarage();
        }
        else if (SaveDataMismatches(save))
            yield return StartCoroutine(RestoreOrSave(save));
    }

    public static IEnumerator CheckAndSetProfileForceStatic(GoogleSave save, bool wasConverted)
    {
        if (Settings.UnsupportedSave)
            yield break;

        Profile profile = save.Profile;
        profile.Account.ConnectToGooglePlus = true;

        // Saving stays disabled while balances and the profile are replaced, and is re-enabled
        // only after SetProfile.
        Settings.Instance.DisableSaving();

        ShopDescription.ClearObsoleteCurrencies();

        int f = 1;
        // A profile whose CurrencyConversion is still 0 has its premium amounts multiplied by 10
        // and the flag set to 1, so 25 premium becomes 250. Common money is not scaled, and an
        // already converted profile uses a factor of 1.
        if (profile.Account.CurrencyConversion == 0)
        {
            profile.Account.CurrencyConversion = 1;
            f = 10;
        }
        Money.ResetBalance((int)save.PremiumMoney_bought * f, (int)save.PremiumMoney * f,
            (int)save.CommonMoney_bought, (int)save.CommonMoney);

        if (profile.ServiceData != null)
            profile.ServiceData.AdIdRegistred = false;

        Settings.Instance.SetProfile(profile, wasConverted);
        Settings.EnableSaving();

        // trying to update current Thumbnail
        if (Settings.Instance.currentCar.CustomPresetInfo != null)
        {
            Settings.Instance.currentCar.CustomPresetInfo.NeedGenerateThumbnail = true;
            Settings.Instance.SaveProfile();
        }
    }

    public virtual void ReportProgress(string id, double progress, System.Action<bool> reportRequest)
    {
        Social.ReportProgress(id, progress, reportRequest);
    }

    public virtual IEnumerator UpdateAchievements(Dictionary<string, float> data)
    {
        if (Settings.UnsupportedSave)
            yield break;

        Log("UpdateAchievements");
        if (!IsSignIn())
        {
            yield return StartCoroutine(SignIn());
            if (!IsSignIn())
            {
                Log("Can't update achievement states because user is not signed");
                yield break;
            }
        }

        // One callback serves every report. Both flags are reset before each report, and the next
        // one is sent only after the previous callback, so reports go out one at a time and a
        // failure is logged without stopping the loop.
        bool requestDone = false;
        bool success = false;
        System.Action<bool> reportRequest = (result) =>
            {
                Log("ReportProgress result " + result.ToString());
                requestDone = true;
                success = result;
            };

        foreach (KeyValuePair<string, float> elm in data)
        {
            requestDone = false;
            success = false;
            ReportProgress(elm.Key, elm.Value, reportRequest);

            while (!requestDone)
                yield return null;

            if (!success)
                Log("Failed on update achievement " + elm.Key);
        }
    }

    public void Log(string str)
    {
    }

    public virtual void ShowAchievementsUI()
    {
        Social.ShowAchievementsUI();
    }
}
