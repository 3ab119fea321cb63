using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Player input during quick-time events: presses go to the car's QteManager as race controls, and a
/// press during an action with a gap holds the car on the action's brake value for the gap time.
/// </summary>
public class QteInputController : CarController
{
    private static readonly Dictionary<EventIds, Race.Controls> Controls = new Dictionary<EventIds, Race.Controls>
    {
        { EventIds.GAS, Race.Controls.GAS },
        { EventIds.GEAR, Race.Controls.GEAR },
        { EventIds.SHOOT, Race.Controls.SHOOT },
        { EventIds.LEFT, Race.Controls.STEER_L },
        { EventIds.RIGHT, Race.Controls.STEER_R },
        { EventIds.HAND_BRAKE, Race.Controls.BRAKE },
        { EventIds.NITRO, Race.Controls.NITRO },
        { EventIds.SWIPE_REARRANGE, Race.Controls.REARRANGE },
        { EventIds.DRIFT, Race.Controls.DRIFT },
        { EventIds.TURBO, Race.Controls.TURBO },
        { EventIds.LAUNCH, Race.Controls.LAUNCH },
    };

    protected QteManager qte;
    /// <summary>Seconds the car is still held by the last gap; the subclass's physics step counts it down.</summary>
    protected float gapTime;
    /// <summary>Brake value applied while gapTime runs.</summary>
    protected float gapValue;

    public override void OnRaceStart()
    {
        base.OnRaceStart();
        qte = car.GetController<QteManager>();
        gapTime = 0f;
        gapValue = 0f;
    }

    public override void SetActive(bool state)
    {
        if (isActive == state)
            return;
        base.SetActive(state);
        if (proxy == null)
            return;
        foreach (var id in Controls.Keys)
        {
            if (state)
                proxy.Add(id, OnPress);
            else
                proxy.Remove(id, OnPress);
        }
    }

    private void OnPress(EventIds id, bool isDown, float pressure)
    {
        if (qte == null)
            qte = car.GetController<QteManager>();
        if (qte == null)
            return;
        QteAction action = qte.Action;
        if (isDown && action != null && action.gapTime > Mathf.Epsilon)
        {
            gapTime = action.gapTime;
            gapValue = action.gapValue;
        }
        qte.ActionPerformed(Controls[id], isDown, pressure);
    }
}
