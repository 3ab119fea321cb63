/*
 * Coordinates cloud saving through the custom save service. Init resets the cached hash and
 * initialises the login and save workers, InitSaveData pulls the existing save at startup, and
 * SaveToCloud pushes the current game state. A push is refused until InitSaveData has pulled
 * successfully and set GSGroupSaveUploader.allowPush, so a device cannot overwrite a cloud save it
 * has not pulled first. A failed pull, or a failed push while still connected, ends in the delayed
 * disconnect message.
 */
using System;
using System.Collections;
using Thrift.Transport;
using NetworkModel;
using UnityEngine;

public class GSGroupSaveManager : MonoBehaviour
{
    private const string LocalLastSaveMD5CacheKey = "GameKitSocial_lastSaveMD5";
    private static string _LocalLastSaveMD5Cache = null;
    private static string LocalLastSaveMD5Cache
    {
        get { return _LocalLastSaveMD5Cache; }
        set
        {
            _LocalLastSaveMD5Cache = value;
            // Every assignment is also written to PlayerPrefs under LocalLastSaveMD5CacheKey, so
            // the hash of the last accepted upload is persisted.
            PlayerPrefs.SetString(LocalLastSaveMD5CacheKey, value);
        }
    }

    private static void LoadLocalLastSaveMD5Cache()
    {
        _LocalLastSaveMD5Cache = null;
    }

    public static void Init()
    {
        LoadLocalLastSaveMD5Cache();

        JcLoginServiceWorker.Init();
        JcSaveServiceWorker.Init();
    }

    public static IEnumerator SaveToCloud(bool force)
    {
        Debug.Log("Save");

        if (!JcLoginServiceWorker.IsConnected)
        {
            Debug.Log("Can't save because user is not connect to save server");
            yield break;
        }

        yield return SaveToCloudStatic(force);
    }

    // use only on init to set last farm state;
    public static IEnumerator InitSaveData()
    {
        var saveLoader = new GSGroupSaveLoader();

        yield return saveLoader;

        if(!String.IsNullOrEmpty(saveLoader.Error)) {
            GSServerConnectionSceneManager.ShowDelayedDisconnectMessage();

            yield break;
        }
     
        GSGroupSaveUploader.allowPush = true;

        // No save on the server means nothing is stored yet for this account, so the local state
        // is pushed with force; otherwise the cloud save is applied over the local profile.
        if(saveLoader.save == null) {
            yield return SaveToCloud(force: true);
        } else {
            yield return CheckAndSetProfileForceStatic(saveLoader.save, false);
        }
    }


    private static NetworkModel.GoogleSave GetGoogleSave()
    {
        return Settings.Instance.CreateNetworkSave();
    }

    private static IEnumerator SaveToCloudStatic(bool force, GoogleSave googleSave = null)
    {
        if(!GSGroupSaveUploader.allowPush) {
            Debug.LogError("Push save not alowed while pull request was not occur.");
            yield break;
        }

        // A caller that passes no save gets a fresh snapshot from Settings at the moment of the
        // push.
        if(googleSave == null) {
            googleSave = GetGoogleSave();
        }

        var uploader = new GSGroupSaveUploader(googleSave);

        yield return uploader;

        if(String.IsNullOrEmpty(uploader.Error))
            LocalLastSaveMD5Cache = GSGroupSaveUploader.SubmitedMD5Cache;
        else {
            Debug.LogError("Can't upload save to custom save service " + uploader.Error);
            if(JcLoginServiceWorker.IsConnected) // connection ok?
                GSServerConnectionSceneManager.ShowDelayedDisconnectMessage();
        }
        yield break;
    }

    private static IEnumerator CheckAndSetProfileForceStatic(GoogleSave save, bool wasConverted)
    {
        yield return SocialBase.CheckAndSetProfileForceStatic(save, wasConverted);
    }
}
