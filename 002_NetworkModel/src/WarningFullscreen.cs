/*
 * Base warning screen that holds game time through SloMoManager while shown and stops race
 * haptics. Both are restored when the screen is popped.
 */
using UnityEngine;

public class WarningFullscreen : IScreen
{
    bool vibraEnabled;

    protected void OnEnable()
    {
        SloMoManager.Set(this, 0, true);
        // Keeps the returned state so that race effects are restored on pop only when this call
        // reported them as enabled.
        vibraEnabled = HapticIntegration.StopRaceEffects(false, true);
    }

    public override void OnPop()
    {
        base.OnPop();
        SloMoManager.Reset(this, true);
        // When Settings.Instance is null or destroyed, the haptic state is left unchanged.
        if (Settings.Instance) {
            HapticIntegration.UpdateVibraState(Settings.Instance.vibraEnabled);
            if (vibraEnabled) {
                HapticIntegration.RestoreRaceEffects();
            }
        }
    }
}
