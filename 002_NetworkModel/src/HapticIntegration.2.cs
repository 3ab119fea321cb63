using UnityEngine;

public partial class HapticIntegration : MonoBehaviour
{
    /// <summary>
    /// Stack entry: _2/_3 are the first-play pattern and repeat index, and _4/_5 the restart pair.
    /// _4 is null when the pattern has no restart pair.
    /// </summary>
    private struct RunnedEffect {
        internal GameEvent _1;
        internal int[] _2;
        internal int _3;
        internal int[] _4;
        internal int _5;
        internal int priority;

        internal RunnedEffect(GameEvent evt, int[] ptrn, int rf, int[] ptrn2, int rf2, int prior) {
            _1 = evt;
            _2 = ptrn;
            _3 = rf;
            _4 = ptrn2;
            _5 = rf2;
            priority = prior;
        }
    }
    
}
