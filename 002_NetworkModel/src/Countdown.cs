/*
 * Runs the pre-race countdown stage: it warms up every car, counts down from the configured start
 * value minus a small offset, and then hands off to the next stage. Traffic starts once, either
 * when the countdown begins or when it ends, depending on the flag.
 */
using UnityEngine;

public class Countdown : StageBase
{
  	public int counerInitialValue;
    public bool trafficOnStartCountdown;
    
    float counter;
    public float Counter
    {
        get
        {
            return counter;
        }
    }

    public float counterOffset = 0.2f;
    public bool showNumbers = true;

    LaunchController launchCtrl;

    /// <summary>
    /// A launch controller is only created for real races whose level uses the Launch start type.
    /// In every other case it stays null and cannot hold the race back.
    /// </summary>
    protected override void InitStage()
    {
        if (!Race.IsTestRace() && Settings.Instance.levelData != null && Settings.Instance.levelData.startType == LevelData.StartType.Launch)
            launchCtrl = LaunchController.SetupLaunchController(this);

        base.InitStage();
        
		// The offset shortens the countdown, e.g. a start value of 3 with the default 0.2 offset
		// gives 2.8 seconds.
		counter = counerInitialValue - counterOffset;

		foreach (CarController controller in controllers)
			controller.OnWarmUp();

        if (trafficOnStartCountdown) {
			TrafficGenerator.StartMain ();					

        }
	}

    protected override UpdateStageState UpdateStage()
    {
		counter -= Time.deltaTime;
		if (counter <= 0) {
			// When the launch controller flags a bad start, the stage keeps returning Wait after
			// the counter runs out, so the race does not advance.
			if (launchCtrl == null || !launchCtrl.badStart) {
				if (!trafficOnStartCountdown) {
					TrafficGenerator.StartMain ();					
				}
				return UpdateStageState.NextStage;
			}
		} 
        return UpdateStageState.Wait;
    }

}
