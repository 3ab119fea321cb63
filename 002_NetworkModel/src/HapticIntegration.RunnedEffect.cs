using UnityEngine;

public partial class HapticIntegration : MonoBehaviour
{
    /// <summary>
    /// Stack entry: millis/repeatFrom are the first-play pattern and repeat index, and
    /// millis_restart/repeatFrom_restart the restart pair. millis_restart is null when the pattern
    /// has no restart pair.
    /// </summary>
    private struct RunnedEffect {
        internal GameEvent gameEvt;
        internal int[] millis;
        internal int repeatFrom;
        internal int[] millis_restart;
        internal int repeatFrom_restart;
        internal int priority;

        internal RunnedEffect(GameEvent evt, int[] ptrn, int rf, int[] ptrn2, int rf2, int prior) {
            gameEvt = evt;
            millis = ptrn;
            repeatFrom = rf;
            millis_restart = ptrn2;
            repeatFrom_restart = rf2;
            priority = prior;
        }
    }
    
}
