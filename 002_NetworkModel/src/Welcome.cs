using UnityEngine;

/// <summary>
/// First race stage: the cars wait on the start while the intro followers (fly-over cameras) play. It ends once
/// every follower is ready and, if the stage lets the player start (GAS among its controls), the player gave
/// gas; a stage whose controls leave GAS out waits for <see cref="ExternRedy"/>.
/// </summary>
public class Welcome : StageBase
{
    float _forcedAt = -1f;

    protected override void InitStage()
    {
        _forcedAt = -1f;
        base.InitStage();
    }

    /// <summary>Ends the stage after timeout seconds whatever the followers and the player do.</summary>
    public void ExternRedy(float timeout)
    {
        _forcedAt = Time.time + timeout;
    }

    protected override UpdateStageState UpdateStage()
    {
        if (_forcedAt >= 0f)
            return Time.time >= _forcedAt ? UpdateStageState.NextStage : UpdateStageState.Wait;

        foreach (var f in followers)
            if (f && !f.IsReady())
                return UpdateStageState.Wait;

        var ec = GetComponent<EnabledControls>();
        if (!ec)
            return UpdateStageState.NextStage;
        if (!ec.Contains(Race.Controls.GAS))
            return UpdateStageState.Wait;
        var player = CarDragRace.holder.Resolve("player");
        return player && player.carX.accelerate > Mathf.Epsilon ? UpdateStageState.NextStage : UpdateStageState.Wait;
    }
}
