/*
 * Plays a cut-scene flyover on the controlled transform, which defaults to the main camera, and
 * starts it only once any loading has finished. When the flyover ends it reports a StartFlyOverEnd
 * stage event and becomes ready.
 */
using UnityEngine;

public class CutSceneFollower : FollowerBase
{
  public CutSceneCameraFlyover cutScene;
  public bool skipable;
  private bool ready;

  public override bool IsReady()
  {
    // A skipable cut scene reports ready at once; otherwise readiness waits for the flyover's end
    // callback.
    if (!this.skipable)
      return this.ready;
    return true;
  }

  private void Awake()
  {
    this.ready = false;
    if (this.controlled != null)
      return;
    this.controlled = Camera.main.transform;
  }

  private void Start()
  {
    // While loading is in progress, Init is deferred to the load-finished event.
    if ((bool) LoadingScreen.loadingInProgress)
      LoadingScreen.onLoadFinish += new LoadingScreen.OnLoadFinish(this.Init);
    else
      this.Init();
  }

  private void Init()
  {
    this.cutScene.StartCutScene(this.controlled, () =>
    {
      StagesManager.ProcessEvent(StageBase.StageEvent.StartFlyOverEnd, null);
      this.ready = true;
    });
  }

  private void OnDisable()
  {
    if (!this.skipable)
      return;
    // Disabling a skipable follower also stops the flyover itself.
    this.cutScene.enabled = false;
  }
}
