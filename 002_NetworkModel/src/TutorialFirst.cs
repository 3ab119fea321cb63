/*
 * Forces the first tutorial level on a player whose profile has no stats entry for it, then marks
 * it won and applies the current level's rewards. Activate polls each frame. Once the active scene
 * is ConnectToServer or Garage and loaded, it requests the tutorial scene a single time through
 * the static loadRequested flag. When the tutorial is skipped or already done, a ConnectToServer
 * scene goes straight on to Garage, with a hardware warning first on unsupported GPUs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TutorialFirst : TutorialBase
{
    public LevelData firstTutorial;

    public bool skipTutorialInEditor = false;
    /// <summary>
    /// Skipping takes effect only inside the editor.
    /// </summary>
    public bool skipTutorial { get => skipTutorialInEditor && Application.isEditor; }

    public static bool loadRequested = false;

    public string hardwareWarning = "We apologize, but game is not optimized for your device configuration, so you may experience issues while playing.";
    private LevelData.Comics.Phrase DeviceWarning() => new LevelData.Comics.Phrase()
    {
        person = LevelData.Comics.PersonList.JustinCarr,
        action = LevelData.Comics.Phrase.PhraseAction.Nothing,
        text = hardwareWarning
    };

    protected override IEnumerator Activate()
    {
        yield return Init();
    }

    private IEnumerator Init()
    {
        var stats = Settings.Instance.profile.Stats;

        Func<bool> firstTutorialCompleted = () => stats.ContainsKey(firstTutorial.name);

        if (!Settings.UnsupportedSave && !skipTutorial && !firstTutorialCompleted())
        {
            while (!firstTutorialCompleted())
            {
                string currentSceneName = SceneManager.GetActiveScene().name;
                if (!loadRequested && (currentSceneName == "ConnectToServer"
                    || currentSceneName == "Garage")
                    && SceneManager.GetActiveScene().isLoaded)
                {
                    LevelData currentTutorial = firstTutorial;
                    if (GpuInfo.UnsupportedModel())
                    {
                        // On unsupported GPUs a persistent copy of the level gets the warning
                        // phrase first. The name is copied back because Instantiate appends
                        // "(Clone)", and the stats key must match firstTutorial.name for the loop
                        // to end.
                        currentTutorial = Instantiate(firstTutorial.gameObject).GetComponent<LevelData>();
                        currentTutorial.name = firstTutorial.name;
                        currentTutorial.comics.phrases.Insert(0, DeviceWarning());
                        DontDestroyOnLoad(currentTutorial);
                    }
                    ActionButton.LoadScene(currentTutorial.sceneName, currentTutorial);
                    loadRequested = true;
                }
                yield return null;
            }

            // Rewards are applied only when this step flips IsWon, so a tutorial already won pays
            // nothing again.
            if (!stats[firstTutorial.name].IsWon)
            {
                stats[firstTutorial.name].IsWon = true;

                foreach (var reward in Settings.Instance.levelData.rewards)
                {
                    reward.Apply(false);
                }
            }
        }
        else if (SceneManager.GetActiveScene().name == "ConnectToServer")
        {
            if (GpuInfo.UnsupportedModel())
            {
                LoadingMessage.PushMessage(hardwareWarning, false);
            }
            yield return null;
            ActionButton.LoadScene("Garage");
        }
    }
}
