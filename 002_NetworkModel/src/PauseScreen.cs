/*
 * A pause screen. On enable, it adds a SloMoManager entry for itself, stops race haptics, and
 * enables the restart, exit and options buttons according to the race state; OnPop undoes the
 * first two. Restart spends gas first, and if that fails it shows the gas popup, which retries the
 * restart.
 */
using UnityEngine;

public class PauseScreen : IScreen
{
  [SerializeField]
  private ToggleSelector toggleSelector;
  [SerializeField]
  private UIButton restartButton;
  [SerializeField]
  private UIButton exitButton;
  [SerializeField]
  private UIButton optionsBtn;

  private bool vibraEnabled;

  void Awake()
  {

    restartButton.onClick.Add(new EventDelegate(() => { Restart(); }));

  }

  private bool BlockRestartInStage(StageBase st)
  {
    return st is Welcome || st is Countdown;
  }

  void OnEnable()
  {
    SloMoManager.Set(this, 0, true);
    vibraEnabled = HapticIntegration.StopRaceEffects(false, true);
    
    var isTutorial = Settings.Instance.levelData.sceneName == "Tutorial";

    var stages = StagesManager.CurrentStages();
    // Restart needs no running tournament, no current stage that is Welcome or Countdown, a scene
    // other than the tutorial, and a restartable level. Exit needs only the first and third of
    // these.
    var restartAllowed = Tournament.current == null &&
                         stages.Find(BlockRestartInStage) == null &&
                         !isTutorial && 
                         Settings.Instance.levelData.IsRestartable();

    EnableButton(restartButton, restartAllowed);

    var exitAllowed = Tournament.current == null && !isTutorial;
    EnableButton(exitButton, exitAllowed);
    EnableButton(optionsBtn, !isTutorial);
  }

  private void EnableButton(UIButton btn, bool isEnable)
  {
    btn.isEnabled = isEnable;
    // The Animator parameter enabled is kept in step with isEnabled, so the button's look matches
    // its state.
    btn.GetComponent<Animator>().SetBool("enabled", isEnable);
  }

  public override void OnPop()
  {
    base.OnPop();
    SloMoManager.Reset(this, true);
    if (Settings.Instance)
    {
      HapticIntegration.UpdateVibraState(Settings.Instance.vibraEnabled);
      // Race effects are restored only if StopRaceEffects returned true when the screen opened.
      if (vibraEnabled)
      {
        HapticIntegration.RestoreRaceEffects();
      }
    }
  }

  public override void OnPush()
  {
    base.OnPush();
    toggleSelector.SelectFirstActive();
  }


  private void Restart()
  {
    if (input.inputAccept && restartButton.isEnabled)
    {
      if (GasData.SpendGasForRace())
      {
        ActionButton.Restart(false);
      }
      else
      {
        GasPopup.Show(() => { Restart(); });
      }
    }
  }

}
