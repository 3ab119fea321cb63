using UnityEngine;

/* API:
 *  -- making
 *  setup array of vibra-pattern-description for specified game event
 *     * arguments start from latest element to the first
 *     * repeatFrom is index of argument for repeated pattern
 *     * bible link : https://developer.android.com/reference/android/os/Vibrator#vibrate(long[],%20int)
 *      ie public VibraPattern nitroPattern = new VibraPattern{ millis = new int[]{100, 150, 5, 60}, repeatFrom = 2};    
 *  
 *  -- taping
 *  method of 'HapticIntegration' class
 *  'SetEvent' method - enable or disable (stop) vibra-pattern with direct event receiving
 */
public partial class HapticIntegration : MonoBehaviour
{
    /// <summary>
    /// Returned by WheelSlippageSensitivity. The 6 there mirrors this default for when there is no
    /// instance.
    /// </summary>
    public float wheelSlippageSensitivity = 6f;
    /// <summary>
    /// Seconds that patterns stay paused after each built-in effect.
    /// </summary>
    public float muteDuration = 0.5f;
}
