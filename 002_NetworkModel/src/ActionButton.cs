/*
 * Maps a button's configured action onto screen-stack changes, scene loads, race restarts, URL
 * opening or quitting, and offers static helpers for loading scenes. Clicks go through OnClick's
 * switch to small private wrappers over the shared ScreenController, which is fetched in Start.
 * Scene loads all go through LoadScene. It resets haptics and slow motion, records the level in
 * Settings, and then chooses the split-screen loading screen, a comics screen built by RunComics,
 * or the default loading screen. TryConnectToServer is a coroutine that wraps the loading screen's
 * login routine and waits until its callback fires.
 */
using System;
using System.Collections;
using com.selsario.services;
using UnityEngine;
using UnityEngine.SceneManagement;
using Urlnative;

public class ActionButton : MonoBehaviour
{
    /// <summary>
    /// Chosen per button in the inspector. OpenURL is handled only in OnPress, because OnClick's
    /// switch has no case for it.
    /// </summary>
    public enum Action
    {
        LoadScene,
        PushScreen,
        LoadRace,
        PopScreen,
        Restart,
        PushPopup,
        PopScreenAndWaitRating,
        LoadGarage,
        PopAndPushScreen,
        ApplicationQuit,
        OpenURL,
    }

    /// <summary>
    /// Stays null until Start runs, so the screen actions need Start to have happened first.
    /// </summary>
    private ScreenController screenController;

    public Action action;
    /// <summary>
    /// Holds the scene or screen name for the load and push actions and the URL for OpenURL; the
    /// other actions ignore it.
    /// </summary>
    public string actionArgument;
    public GameObject customLoadingScreen;

    private void ResolveDependencies()
    {
        screenController = ScreenController.instance;
    }

    private void Start()
    {
        ResolveDependencies();
    }

    /// <summary>
    /// Lets other code trigger the configured action as if the button were clicked, including the
    /// enabled check.
    /// </summary>
    public void DoAction()
    {
        OnClick();
    }

    /// <summary>
    /// state is true on press-down and false on release, so the URL opens only on press-down of an
    /// enabled button.
    /// </summary>
    private void OnPress(bool state)
    {
        if (!enabled)
        {
            return;
        }

        if (!state)
        {
            return;
        }

        if (Action.OpenURL == action)
        {
            OpenUrlNative.OpenUrlNativeInNewTab(actionArgument);
        }
    }

    private void OnClick()
    {
        if (!enabled)
        {
            return;
        }

        switch (action)
        {
            case Action.LoadScene:
                LoadScene(actionArgument);
                break;
            case Action.PushScreen:
                PushScreen(actionArgument);
                break;
            case Action.PushPopup:
                PushPopup(actionArgument);
                break;
            case Action.LoadRace:
                LoadRace();
                break;
            case Action.PopScreen:
                PopScreen();
                break;
            case Action.PopScreenAndWaitRating:
                {
                    // Stopping earlier coroutines first keeps a repeated click from leaving two
                    // waits that would each pop a screen.
                    StopAllCoroutines();
                    StartCoroutine(PopScreenAndWaitRating());
                }
                break;
            case Action.Restart:
                RestartRace();
                break;
            case Action.LoadGarage:
                LoadGarage();
                break;
            // The pop comes before the push, so the new screen replaces the current top rather
            // than sitting above it.
            case Action.PopAndPushScreen:
                PopScreen();
                PushScreen(actionArgument);
                break;
            case Action.ApplicationQuit:
                Application.Quit();
                break;
        }
    }

    public static void LoadScene(string sceneName, LevelData levelData = null, LevelData.Comics comics = null)
    {
        Debug.Log("LoadScene\"" + sceneName + "\"");

        // The cameras are hidden before the name check, so even an empty name leaves them hidden.
        if (ODRLoader.instance != null)
        {
            ODRLoader.instance.HideAllCameras();
        }

        // sceneName must be non-null because Length is read directly.
        if (sceneName.Length == 0)
        {
            Debug.LogError("Can't load scene, because scene name is empty!");
            return;
        }

        HapticIntegration.StopRaceEffects(true, true);
        SloMoManager.ResetAll();
        SloMoManager.ForceDeactivate(true);
        Settings.EnableSaving();

        // When a level is given without comics, the play history decides which comics to use. For
        // example, replaying an already played level shows comicsShort instead of comics.
        if (levelData && comics == null)
        {
            var wasPlayed = LevelsSequence.LevelIsPlayed(levelData.name);
            comics = wasPlayed ? levelData.comicsShort : levelData.comics;
        }

        if (levelData)
        {
            Settings.Instance.levelData = levelData;

            // Falls back to a LevelsSequence on the level's parent transform, or to null when
            // there is no parent. Settings.Instance.levelData here is the levelData just assigned.
            if (!levelData.levelsSequence)
            {
                levelData.levelsSequence = Settings.Instance.levelData.transform.parent
                    ? Settings.Instance.levelData.transform.parent.GetComponent<LevelsSequence>()
                    : null;
            }
        }

        if (Settings.SplitScreen)
        {
            LoadingScreen.StartLoading(sceneName, Settings.TvVersion ? "LoadingScreenLocalMultiplayer" : "LoadingScreenLocalMultiplayer_split");
        }
        else if (levelData != null && comics != null && comics.screen != null)
        {
            // The comics screen takes the place of the loading screen. If a load is already
            // running, the comics start only once that load finishes.
            if (LoadingScreen.loadingInProgress)
            {
                LoadingScreen.onLoadFinish += () => RunComics(sceneName, levelData, comics);
            }
            else
            {
                RunComics(sceneName, levelData, comics);
            }
        }
        else
        {
            LoadingScreen.StartLoading(sceneName, "LoadingScreen2");
        }

        // Удаляем кеш для градиентных спрайтов
        GradientGeometry.ClearGradientsCache();
    }

    /// <summary>
    /// Starts the loading screen's login routine through CoroutineStarter, then yields every frame
    /// until the login callback clears isLoading. onLoginResult may be null.
    /// </summary>
    public static IEnumerator TryConnectToServer(Action<LoginServiceResult> onLoginResult, IEnumerator afterLoginRoutine)
    {
        HapticIntegration.StopRaceEffects(true, true);
        SloMoManager.ResetAll();
        SloMoManager.ForceDeactivate(true);
        Settings.EnableSaving();

        var isLoading = true;

        CoroutineStarter.StartCoroutine(LoadingScreen.TryConnectToServer((result) =>
        {
            if (onLoginResult != null) onLoginResult(result);
            isLoading = false;
        }, afterLoginRoutine));

        // Удаляем кеш для градиентных спрайтов
        GradientGeometry.ClearGradientsCache();

        while (isLoading)
        {
            yield return null;
        }
    }

    /// <summary>
    /// The comics screen survives the scene change and performs the load. The target scene is
    /// queued on the shared loading queue, and the chapter name is empty when the level has no
    /// sequence.
    /// </summary>
    static void RunComics(string sceneName, LevelData levelData, LevelData.Comics comics)
    {
        if (comics.dialogEvt)
        {
            comics.dialogEvt.Push();
        }

        var go = Instantiate(comics.screen) as GameObject;
        DontDestroyOnLoad(go);

        var screenLoader = go.GetComponent<LoadingScreen>();

        // Adds a LoadingScreen when the prefab lacks one, so the queued load still has a component
        // to run it.
        if (screenLoader == null)
        {
            screenLoader = go.AddComponent<LoadingScreen>();
        }

        LoadingScreen.loadingQueue.Enqueue(new LoadItem { LoadItemType = LoadItemType.Scene, Data = sceneName });
        screenLoader.chapterName = levelData.levelsSequence != null ? levelData.levelsSequence.chapterName : string.Empty;
        screenLoader.raceName = levelData.raceTitle;
        screenLoader.comics = comics;
    }

    private void LoadRace()
    {
        // No comics are passed, so LoadScene picks the full or short comics from the play history.
        var ld = Settings.Instance.levelData;
        LoadScene(ld.sceneName, ld);
    }

    private void PushScreen(string screenName)
    {
        screenController.PushScreen(screenName, true, true);
    }

    private void PushPopup(string screenName)
    {
        // Removing any existing entry first keeps the same popup from being stacked twice.
        screenController.RemoveScreenFromStack(screenName);
        screenController.PushPopup(screenName);
    }

    private void PopScreen()
    {
        screenController.PopScreen(1u);
    }

    private IEnumerator PopScreenAndWaitRating()
    {
        // With no rating update running, the screen is popped at once. Otherwise a progress popup
        // is shown while the flag is polled each physics step.
        if (Settings.Instance.IsRatingUpdating)
        {
            ProgressPopup.Show(ProgressPopup.Type.RatingUpdating);

            while (Settings.Instance.IsRatingUpdating)
            {
                yield return new WaitForFixedUpdate();
            }

            ProgressPopup.Hide();
        }

        screenController.PopScreen(1u);
    }

    private void RestartRace()
    {
        Restart();
    }

    /// <summary>
    /// Resets the race state first, then reloads the current scene by name through the usual
    /// LoadScene path.
    /// </summary>
    public static void Restart(bool newRaceStuffing = false)
    {
        Race.Restart(newRaceStuffing);

        LoadScene(SceneManager.GetActiveScene().name);
    }

    public static void LoadGarage()
    {
        LoadScene("Garage");
    }
}
