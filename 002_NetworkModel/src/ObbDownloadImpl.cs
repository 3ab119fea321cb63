/*
 * Keeps the player out of the next scene until the Android expansion (OBB) data can be read. Start
 * loads the scene at once in the editor, or on a device when the main OBB path exists and the
 * "Store" resource loads. It stops with an error on non-Android devices or when external storage
 * is missing, and otherwise runs the loadLevel coroutine. That coroutine waits for the storage
 * write permission, which is set by PermissionCallback and OnApplicationPause, then fetches the
 * OBB, polls for its path and loads it before changing scene.
 */
using System.Collections;
using UnityEngine;

public class ObbDownloadImpl : MonoBehaviour
{
    private string expPath;
    private static bool _isObbAccessible = false;
    /// <summary>
    /// Only a true result is cached, so while it is false each read tries the "Store" load again
    /// and can turn true once the OBB is mounted.
    /// </summary>
    private static bool IsObbAccessible
    {
        get
        {
            if (!_isObbAccessible)
            {
                _isObbAccessible = ResourcesLoader.Load("Store") != null;
            }
            return _isObbAccessible;
        }
    }

    private void Start()
    {
        if (Application.isEditor)
        {
            ActionButton.LoadScene(nextScene, null, null);
            return;
        }

        if (!GooglePlayDownloader.RunningOnAndroid())
        {
            Debug.LogError("Use GooglePlayDownloader only on Android device!");
            return;
        }

        expPath = GooglePlayDownloader.GetExpansionFilePath();
        if (expPath == null)
        {
            Debug.LogError("External storage is not available!");
            return;
        }

        string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
        if (mainPath != null && IsObbAccessible)
        {
            ActionButton.LoadScene(nextScene, null, null);
        }
        else
        {
            Debug.LogWarning("Obb data is not accessible, try to load it");
            // Passes whether the main OBB path was already found, so the coroutine can skip
            // fetching when the data becomes readable.
            StartCoroutine(loadLevel(mainPath != null));
        }
    }

    private bool downloadStarted;
    [SerializeField]
    private GameObject permissionUI;
    [SerializeField]
    private GameObject permissionUIMessageObx;
    [SerializeField]
    private UILabelLegacy permissionLabel;
    [SerializeField]
    private string permissionText = "Access photos, media and files is needed to store graphics resources for your device";

    protected void RequestPermission()
    {
        try
        {
            AndroidJavaClass pg = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
            // The reply comes back by this object's name and the method name "PermissionCallback",
            // so renaming either stops the answer from arriving.
            pg.CallStatic("GrantPermission", 1, gameObject.name, "PermissionCallback", permissions);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    private bool rationale = true;
    private void PermissionCallback(string answer)
    {
        granted = answer == "PERMISSION_GRANTED";

        if (!granted)
        {
            // Any answer other than these two exact strings counts as denied and turns the
            // rationale flag off.
            rationale = answer == "PERMISSION_RATIONALE";
            // Saved so a later loadLevel run, which reads it with a default of 1, knows whether to
            // show the request button or the explanation.
            PlayerPrefs.SetInt("sd_perm_rationale", rationale ? 1 : 0);
        }

        Debug.Log("Answer from permissions request " + answer);
    }

    [SerializeField]
    private UIButton permissionButton;
    [SerializeField]
    private GameObject permissionOnExplain;
    private bool granted;

    private string[] permissions = new[] { "android.permission.WRITE_EXTERNAL_STORAGE" };

    /// <summary>
    /// Checks again on resume, so a permission granted outside the dialog, for example in system
    /// settings, still lets the loop in loadLevel end.
    /// </summary>
    private void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            return;
        }

        try
        {
            AndroidJavaClass pg = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
            granted = pg.CallStatic<bool>("CheckPermission", permissions[0]);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    protected IEnumerator loadLevel(bool isObbDownloaded)
    {
        try
        {
            AndroidJavaClass pg = new AndroidJavaClass("com.selsario.permissions.PermissionGranter");
            granted = pg.CallStatic<bool>("CheckPermission", permissions[0]);
        }
        catch (System.Exception ex)
        {
            Debug.LogException(ex);
        }

        if (!granted)
        {
            rationale = PlayerPrefs.GetInt("sd_perm_rationale", 1) == 1;
            permissionUI.SetActive(true);
            permissionLabel.text = permissionText;
            permissionButton.AddOnClick(new EventDelegate(RequestPermission));
        }

        // Runs once per frame until a callback sets granted. It toggles every frame because
        // rationale can change while waiting.
        while (!granted)
        {
            permissionButton.gameObject.SetActive(rationale);
            permissionOnExplain.SetActive(!rationale);
            yield return null;
        }

        // Hides only the message box when one is assigned, and otherwise the whole permission UI.
        if (permissionUIMessageObx)
        {
            permissionUIMessageObx.SetActive(false);
        }
        else
        {
            permissionUI.SetActive(false);
        }

        if (isObbDownloaded && IsObbAccessible)
        {
            ActionButton.LoadScene(nextScene, null, null);
            yield break;
        }

        GooglePlayDownloader.FetchOBB();

        string mainPath;
        // Waits half a second before each check and has no timeout, so it polls until the main OBB
        // path appears.
        do
        {
            yield return new WaitForSeconds(0.5f);
            mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
            Debug.Log("waiting mainPath " + mainPath);
        }
        while (mainPath == null);

        if (!downloadStarted)
        {
            downloadStarted = true;

            string uri = "file://" + mainPath;
            Debug.Log("downloading " + uri);
            // Uses cache version 0. On an error it only logs, and the scene is never loaded.
            WWW www = WWW.LoadFromCacheOrDownload(uri, 0);
            yield return www;

            if (www.error != null)
            {
                Debug.Log("wwww error " + www.error);
            }
            else
            {
                ActionButton.LoadScene(nextScene, null, null);
            }
        }
    }

    [SerializeField]
    private string nextScene = "Intro";
}
