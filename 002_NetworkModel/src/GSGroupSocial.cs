/*
 * Implements the SocialBase contract on top of the GameKit SDK, with cloud saves routed through
 * GSGroupSaveManager instead of a platform save API. Awake starts SignIn, which runs the static
 * Init and then calls GameKit.Login. Init also initialises the save manager, and it quits the
 * application if GameKit cannot be initialised. Account name, account id and device id are read
 * lazily from the current GameKit user on the first request after init, then cached. Achievements,
 * avatar and cloud loading return without doing anything here.
 */
using System;

using System.Collections;
using System.Collections.Generic;

using GSGroupSdk;

using UnityEngine;
using NetworkModel;
using Thrift.Transport;

public class GSGroupSocial : SocialBase
{
    public enum LogginState
    {
        NotYet,
        Logged,
        Error
    }

    /// <summary>
    /// Shared by all instances through the static Init, which sets it to NotYet only on a call made
    /// before GameKit is initialised.
    /// </summary>
    public static LogginState state { get;set; }
    public static bool isInited { get; private set; }

    public static LogginState TryLoggin()
    {
        if (state == LogginState.Logged)
            return state;

        return state;
    }

    public static LogginState TryLogginThrow()
    {
        return state;
    }

    public override string Name()
    {
        return "GSGroupSocial";
    }

    public override bool IsSignIn()
    {
        return isInited;
    }

    public override bool IsCloudSaveEnabled()
    {
        return true;
    }

    public override bool IsAssociated()
    {
        return isInited;
    }

    GSGroupSdk.Account account;
    bool namesReceived = false;
    string _deviceId = string.Empty;
    string account_name = string.Empty;
    string account_id = string.Empty;

    public override string UserId()
    {
        GetNames();
        return account_id;
    }

    public override string DeviceId()
    {
        GetNames();
        return _deviceId;
    }

    public override string UserName()
    {
        GetNames();
        return account_name;
    }

    public override string AvatarUrl()
    {
        return null;
    }

    protected override void Awake()
    {
        StartCoroutine(SignIn());
    }

    void GetNames()
    {
        // Nothing is read before GameKit is initialised, and once the names are stored later calls
        // return the cached values. A throw leaves namesReceived false, so the next call retries.
        if (!isInited || namesReceived)
            return;

        try
        {
            account = GameKit.GetCurrentUser();
            account_name = account.name;
            account_id = account.account_id;
            // The device id is the part after the last '#': for an account id of "a#b#c" it is
            // "c", and an id without '#' is used whole.
            var elms = account.account_id.Split('#');

            if (elms.Length == 0)
            {
                Debug.LogError("Unbale extract device id from account_id: " + account.account_id);
                _deviceId = SystemInfo.deviceUniqueIdentifier;
            }
            else
            {
                _deviceId = elms[elms.Length - 1];
            }

            namesReceived = true;
        }
        catch (Exception e)
        {
            LogException("GetNames", e.Message);
        }
    }

    public override IEnumerator SignIn()
    {
        Debug.Log("GSGroupSocial SignIn");
        // Init is awaited first, so Login is called only after the save manager and the SDK
        // initialisation have run. A throwing Login is logged, not propagated.
        yield return StartCoroutine(Init());

        try
        {
            GameKit.Login();
        }
        catch (Exception e)
        {
            LogException("SignIn", e.Message);
        }
    }

    public static IEnumerator Init()
    {
        // Runs on every call, before the isInited check, so the save manager's hash cache is reset
        // and its workers initialised even when GameKit is already up.
        GSGroupSaveManager.Init();

        if (isInited)
        {
            TryLoggin();
            yield break;
        }

        state = LogginState.NotYet;

        try
        {
            isInited = GameKit.Init(Application.persistentDataPath, "YOUR_APP_ID", "YOUR_APP_SECRET");
            Debug.Log("GSGroupSocial inited =>" + isInited);
        }
        catch (Exception e)
        {
            LogException("Init", e.Message);
        }

        // Without an initialised SDK the application quits, whether Init returned false or threw.
        if (!isInited)
        {
            Application.Quit();

            yield break;
        }

        TryLoggin();

        yield return null;
    }

    IEnumerator WaitLogin()
    {
        // Polls once per frame until JcConnectionHelper reports a connection.
        while (!JcConnectionHelper.IsConnected())
            yield return null;
    }

    public override IEnumerator AssociateWithGameNetwork()
    {
        yield break;
    }

    public override IEnumerator SaveToCloud(bool force)
    {
        // needSave is cleared before the push starts, whatever the push's outcome.
        needSave = false;

        yield return GSGroupSaveManager.SaveToCloud(force);
    }

    public override IEnumerator LoadFromCloud(bool force = false)
    {
        yield break;
    }

    protected override IEnumerator RestoreOrSave(GoogleSave saveData)
    {
        if (Settings.UnsupportedSave)
            yield break;

        Log("RestoreOrSave");
        bool needRestore = false;
        bool requestDone = false;

        Action<bool> handle = (restore) =>
        {
            requestDone = true;
            needRestore = restore;
        };

        // The profile timestamp is parsed up front and later shown in local time. The loops below
        // wait until the screen controller, the conflict screen and an initialised garage all
        // exist.
        DateTime lastModifiedTimestamp = DateTime.Parse(saveData.Profile.TimeStamp);

        while (ScreenController.instance == null ||
            ScreenController.instance.GetScreen<SaveDataConflictScreen>(true) == null || GarageInitializer.Instance == null)
            yield return null;

        while (!GarageInitializer.Instance.IsInited)
            yield return null;

        SaveDataConflictScreen.Show(lastModifiedTimestamp.ToLocalTime(), handle);

        while (!requestDone)
            yield return null;

        // Restoring leaves the cloud copy untouched; keeping the local profile ends with a forced
        // save, so it becomes the cloud copy.
        if (needRestore)
            yield return StartCoroutine(LoadFromCloud(force: true));
        else
            yield return StartCoroutine(SaveToCloud(force: true));
    }

    public override void ReportProgress(string id, double progress, System.Action<bool> reportRequest)
    {
    }

    public override IEnumerator UpdateAchievements(Dictionary<string, float> data)
    {
        yield break;
    }

    public override void ShowAchievementsUI()
    {
    }

    public static bool isDealerDevice()
    {
        bool result = false;
        try
        {
            string deviceType = GameKit.GetDeviceType();

            // Only the exact device type string "dealer" counts, and any exception yields false.
            if (deviceType == "dealer")
            {
                Debug.LogWarning("It is dealer device!");
                result = true;
            }
        }
        catch (Exception e)
        {
            LogException("isDealerDevice", e.Message);
        }
        return result;
    }

    static void LogException(string methodName, string exceptionMsg)
    {
        Debug.LogError(string.Format("GSGroupSocial {0} exception => {1}", methodName, exceptionMsg));
    }

    public static void Quit()
    {
        try
        {
            Debug.Log("GSGroupSocial GameKit.Shutdown!");
            GameKit.Shutdown();
        }
        catch (Exception e)
        {
            LogException("OnApplicationQuit", e.Message);
        }

    }
}
