/*
 * Startup loader that survives scene changes. It shows a launch image, then after one second
 * switches to a downloading screen. Start begins prefetching a list of asset bundles and requests
 * a core subset through AssetBundleLoader. Update polls that request every frame to drive the
 * progress bar and show an error popup with a retry button. On success it loads the "Start" scene
 * and stops polling. The static instance points at the live loader and is cleared when the object
 * is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;


public class ODRLoader : MonoBehaviour
{
    [SerializeField]
    private UIProgressBar progressBar;
    [SerializeField]
    private GameObject errorRoot;
    [SerializeField]
    private UILabel msgTxt;
    [SerializeField]
    private UIButton retryBtn;
    [SerializeField]
    private GameObject downloadingScreen;
    [SerializeField]
    private GameObject launchImageScreen;
    [SerializeField]
    private UILabel noInternetLabel;
    /// <summary>
    /// Set after the "Start" scene is loaded, so Update stops polling; Awake and Start also return
    /// early when it is set.
    /// </summary>
    private bool disableUpdate = false;

    public static ODRLoader instance
    {
        get
        {
            return _instance;
        }
    }
    /// <summary>
    /// Destroys the loader object immediately; OnDestroy then clears the static instance.
    /// </summary>
    public void HideAllCameras()
    {
        downloadingScreen.SetActive(false);
        launchImageScreen.SetActive(false);
        DestroyImmediate(gameObject);
    }
    private static ODRLoader _instance;

    // Use this for initialization

    void Awake()
    {
        if (disableUpdate)
            return;
        _instance = this;

        // Keeps the loader alive through the scene change, so it can keep running until
        // HideAllCameras destroys it.
        DontDestroyOnLoad(gameObject);
        noInternetLabel.enabled = false;
        ShowLaunchImage();
        // The launch image stays for one second before the downloading screen replaces it.
        StartCoroutine(ShowLoadingScreenAfterTimeOut(1));
    }

    void OnDestroy()
    {
        _instance = null;
    }

    private AssetBundleLoader.LoadingOperation _loadingOperation;

    private IEnumerator ShowLoadingScreenAfterTimeOut(float timeOut)
    {
        yield return new WaitForSeconds(timeOut);
        ShowDownloadingScreen();
    }

    void Start()
    {
        if (disableUpdate)
        {
            return;
        }
        retryBtn.AddOnClick(new EventDelegate(OnRetryClick));
        errorRoot.SetActive(false);
        // The four bundles requested in RequestLoading are also the first four in this list.
        AssetBundleLoader.instance.Prefetch(new[] {
                    "resources_shared.bundle",
                    "resources_common0.bundle",
                    "scenes_common.bundle",
                    "scenes_tutorial.bundle",
                    "resources_common1.bundle",
                    "resources_common2.bundle",
                    "resources_garage1.bundle",
                    "scenes_garage.bundle",
                    "resources_race1.bundle",
                    "resources_race2.bundle",
                    "scenes_group2.bundle",
                    "scenes_group3.bundle",
                    "scenes_group4.bundle",
                    "scenes_group5.bundle",
                    "scenes_group6.bundle",
                });

        // Must run in Start so _loadingOperation exists before Update reads it.
        RequestLoading();
    }

    // Update is called once per frame
    void Update()
    {
        if (disableUpdate)
            return;
        noInternetLabel.enabled = Application.internetReachability == NetworkReachability.NotReachable;
        // Polling pauses while the error popup is open, so it waits for Retry instead of reopening
        // every frame.
        if (!errorRoot.activeSelf)
        {
            if (_loadingOperation.isDone)
            {
                if (_loadingOperation.error != null)
                {
                    ShowErrorPopup(_loadingOperation.error);
                }
                else
                {
                    // Stops the pending timeout coroutine so it cannot switch screens after
                    // loading is finished.
                    StopAllCoroutines();

                    SetProgress(1);
                    SceneManager.LoadScene("Start");
                    disableUpdate = true;
                }
            }
            else if (_loadingOperation.error != null)
            {
                ShowErrorPopup(_loadingOperation.error);
            }
            else
            {
                SetProgress(_loadingOperation.progress);
            }
            
            
        }
        
    }

    private void ShowLaunchImage()
    {
        downloadingScreen.SetActive(false);
        launchImageScreen.SetActive(true);
    }
    private void ShowDownloadingScreen()
    {
        downloadingScreen.SetActive(true);
        launchImageScreen.SetActive(false);
    }

    private void SetProgress(float value01)
    {
        progressBar.value = value01;
    }

    private void ShowErrorPopup(string msg)
    {
        ShowDownloadingScreen();
        errorRoot.SetActive(true);
        msgTxt.text = msg;
    }

    private void OnRetryClick()
    {
        // The new request is created before the popup hides, so the next Update polls the new
        // operation and not the failed one.
        RequestLoading();
        errorRoot.SetActive(false);
    }

    private void RequestLoading()
    {
        _loadingOperation = AssetBundleLoader.instance.Require(new[] {
                "resources_shared.bundle", "resources_common0.bundle", "scenes_common.bundle", "scenes_tutorial.bundle"
            });
    }

}
