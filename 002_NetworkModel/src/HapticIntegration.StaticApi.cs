/*
 * Static entry points used by game code; each one checks for the singleton and, for playback, the
 * vibraEnabled setting before acting. Continuous events go to the pattern stack, while one-shot
 * events pick a random built-in effect and mute patterns while it plays. Stops go through the
 * worker queue, with a second stop scheduled by secondOff and run in FixedUpdate. FixedUpdate also
 * drives the vehicle vibration in DR4x4 mode.
 */
using UnityEngine;

public partial class HapticIntegration : MonoBehaviour {

    public static void PreloadHapticEffects() {
    }

    public static void UpdateVibraState(bool newState)
    {
        if (!_instance) return;
        // Only turning vibration off acts: the stack is emptied and the motor stopped. Turning it
        // on restores nothing.
        if(!newState)
        {
            _instance.patternsStack.Clear();
            StopVibra();
        }
    }

    public static void PlayUpgradeEffect()
    {
        if (!_instance || !Settings.Instance.vibraEnabled) return;
        if (_instance.upgradePatterns.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _instance.upgradePatterns.Count);
            // Goes straight to the worker with repeat index -1, outside the stack and without
            // muting it.
            executor.PushPattern(-1, _instance.upgradePatterns[index].millis);
        }
    }

    public static float WheelSlippageSensitivity() {
        return _instance ? _instance.wheelSlippageSensitivity : 6f;
    }

    public static void SetEvent(GameEvent evt, bool state, float intensityParam = 0f) {
        if (!_instance || !Settings.Instance.vibraEnabled) return;
        // The comparison includes LastRaceEvent itself.
        if (!_instance.raceMode && evt <= GameEvent.LastRaceEvent)
            return; // do not cover everythin till fixed

        Effect effect = _instance.effects[(int)evt];
        
        // In DR4x4 mode the vehicle logic owns the motor, so stack patterns are ignored; built-in
        // effects still play.
        if(_instance.vibraMode == VibraMode.DR4x4 && effect.Custom)
            return; // if there's DR4x4 vibration mode

        if (state)
        {
            if (effect.Custom)
            {
                _instance.PlayEffect(effect.descr, evt, intensityParam);
            }
            else
            {
                _PlayBuiltinEffect(effect.gameEvt);
            }
        }
        else
        {
            // Built-in effects are one-shot, so a false state has nothing to stop for them.
            if (effect.Custom)
            {
                _instance.StopPatternEffect(evt);
            }
        }
    }

    public static void PlayBuiltinEffect(GameEvent evt)
    {
        if (!_instance || !Settings.Instance.vibraEnabled) return;
        if(!_instance.raceMode && evt <= GameEvent.LastRaceEvent)
            return; // do not cover everythin till fixed

        _PlayBuiltinEffect(evt);
    }
    private static void _PlayBuiltinEffect(GameEvent evt) {
        var evts = _instance.toEvent(evt);
        // An empty list plays nothing.
        if (evts.Count > 0)
            _PlayBuiltinEffect(evts[UnityEngine.Random.Range(0, evts.Count)]);
    }

    public static void PlayBuiltinEffect(Events effectId)
    {
        if (!_instance || !Settings.Instance.vibraEnabled) return;
        _PlayBuiltinEffect(effectId);
    }
    private static void _PlayBuiltinEffect(Events effectId) {
        // Each call starts a new mute and earlier mutes end without resuming, so patterns resume
        // muteDuration after the last built-in effect.
        _instance.StartCoroutine(_instance.MuteEffects()); // mutes everything
        secondOff = 0;
        if (_instance.x86Proc)
        {
            Handheld.Vibrate();
        }
        else
        {
            var touchSense = TouchSense.instance;
            if (touchSense)
                touchSense.playBuiltinEffect((int)effectId);
        }
    }

    public static void StopPlayingBuiltinEffect() {
        if (!_instance) return;
        if (!_instance.x86Proc)
        {
            var touchSense = TouchSense.instance;
            if (touchSense)
                touchSense.stopPlayingBuiltinEffect();
        }
        StopVibra();
    }

    /// <summary>
    /// Seconds left before FixedUpdate pushes a follow-up stop; 0 means no stop is pending.
    /// </summary>
    private static float secondOff = 0;
    private static void StopVibra() {
        // Stops at once and arms a second stop 0.1 s later.
        secondOff = 0.1f;
        executor.PushStop();
    }

    
    // intened to stop current championship sequence of events
    public static bool StopRaceEffects(bool clearStates = false, bool stopVehicle = false) {
        if (!_instance) return false;
        // With both flags set, the vehicle objects are dropped first, so the enable(false) call
        // below is skipped.
        if(stopVehicle && clearStates) {
            _instance.vehicleVibra = null;
            _instance.vehicle = null;
        }
        if (stopVehicle && _instance.vehicleVibra != null) {
            _instance.vehicleVibra.enable(false);
        }
        if (clearStates)
        {
            _instance.patternsStack.Clear();
        }

        if (!_instance || !_instance.raceMode) return false;

        // Returns true only when race mode was on. The stack is kept unless clearStates is set, so
        // RestoreRaceEffects can resume it.
        _instance.raceMode = false;

        StopPlayingBuiltinEffect();

        return true;
    }

    public static void RestoreRaceEffects() {
        if (!_instance) return;
        if(_instance.vehicleVibra != null) {
            _instance.vehicleVibra.enable(true);
        }

        if (!_instance) return;
        // Resumes the top pattern through its restart arrays.
        _instance.raceMode = true;
        _instance._PlayTop(false);
    }

    void OnApplicationPause(bool pauseStatus) {
        // While paused, the worker drops vibrate commands but still performs stops.
        executor.MuteState(pauseStatus);
        if(pauseStatus)
            StopPlayingBuiltinEffect();
    }
    
    void FixedUpdate() {
        // Counts down by physics step; for example, 0.1 s at 0.02 s steps runs out after about
        // five steps.
        if(secondOff > Mathf.Epsilon) {
            secondOff -= Time.fixedDeltaTime;
            if(secondOff <= Mathf.Epsilon) {
                executor.PushStop();
                secondOff = 0;
            }
        }

        // Only set in DR4x4 mode by InitVehicleVibra; runs every physics step using the stage set
        // by UpateStage.
        if (vehicleVibra != null)
            vehicleVibra.vibrateLogic(rstage, vehicle, Time.fixedDeltaTime);
    }

    // vibrating (for Android or Android-wrappers)
    public static void Vibrate(int milliseconds) {
        // A single-duration pulse used by the vehicle logic; it bypasses the stack and the mute.
        executor.PushStart(milliseconds);
    }
}
