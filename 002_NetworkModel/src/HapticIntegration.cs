/*
 * Declares the tunable vibration data and the Worker that talks to the Android vibrator.
 * Inspector-editable lists and VibraPattern fields supply built-in effect choices and pulse
 * patterns to the other HapticIntegration parts. GameEvent indexes the effect table, and Events
 * ids go to the built-in effect player. The Worker takes Stop, Vibra and Pattern commands in a
 * 16-slot ring, and a coroutine executes only the newest pending one. Depending on the state the
 * Java proxy reports, it calls through either AndroidJavaClass or cached raw JNI method ids.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Threading;

using UnityEngine;

/*
 * Vibration logic and implementation
 */

public partial class HapticIntegration : MonoBehaviour
{
    /// <summary>
    /// Serializable so the inspector can edit patterns; the arrays are sent to the Java proxy as
    /// given.
    /// </summary>
    [Serializable]
    public class VibraPattern {
        public int[] millis;
        /// <summary>
        /// Optional high-intensity counterpart of millis; PlayEffect interpolates between the two.
        /// </summary>
        public int[] millisHi;
        /// <summary>
        /// When set, the _restart arrays are used for replays after the first play.
        /// </summary>
        public bool restartPatterns;
        public int[] millis_restart;
        public int[] millisHi_restart;
        public int repeatFrom = -1;
        public int repeatFrom_restart = -1;
        /// <summary>
        /// Decides stack order in PlayEffect; higher values sit nearer the top.
        /// </summary>
        public int priority = -1;
    };

    // effects generator keypoints
    public List<Events> collisionEffects = new List<Events> {
        Events.EXPLOSION1, Events.EXPLOSION2,
        Events.EXPLOSION3, Events.EXPLOSION4, Events.EXPLOSION5 };
    public List<Events> gearSwitchEffects = new List<Events> {
        Events.DOUBLE_STRONG_CLICK_33, Events.TRIPLE_STRONG_CLICK_33 };
    public List<Events> buttonPresses = new List<Events> { Events.SHARP_CLICK_66 };
    public List<Events> nearMisses = new List<Events> { Events.FAST_PULSE_33, Events.SHORT_TRANSITION_RAMP_DOWN_33 };
    public List<Events> buttonPressesInGame = new List<Events> { Events.SHARP_CLICK_33 };
    public List<Events> upgradePut = new List<Events> { Events.BUMP_100, Events.BUMP_66 };
    public List<Events> shoot = new List<Events> { Events.IMPACT_RUBBER_100, Events.IMPACT_RUBBER_66, Events.TRIPLE_STRONG_CLICK_100 };
    public List<Events> landing = new List<Events> { Events.IMPACT_RUBBER_100, Events.IMPACT_RUBBER_66 };
    public List<Events> deflt = new List<Events> { Events.TICK_33 };

    // pattern vibration descriptors
    public VibraPattern nitroPattern = new VibraPattern{ millis = new int[]{ 100, 150, 5, 60}, repeatFrom = 2};
    public VibraPattern slippingPattern = new VibraPattern{ millis = new int[]{ 1, 40, 1, 140}, repeatFrom = 0};
    public VibraPattern redzonePattern = new VibraPattern{ millis = new int[]{ 15, 80, 10, 50, 7, 65}, repeatFrom = 0};
    public VibraPattern rpmPattern = new VibraPattern{ millis = new int[]{ 1, 80 }, millisHi = new int[]{ 8, 40}, repeatFrom = 0};
    /// <summary>
    /// PlayUpgradeEffect picks one of these at random.
    /// </summary>
    public List<VibraPattern> upgradePatterns = new List<VibraPattern>{
            new VibraPattern{
                millis = new int[]{ 20, 30, 300, 50, 20, 70, 20, 40, 400, 200, 20, 70, 100, 300, 100, 150, 20, 40}, repeatFrom = -1
            },
            new VibraPattern{
                millis = new int[]{ 200, 30, 30, 50, 120, 70, 20, 40, 200, 400, 20, 70, 200, 300, 200, 150, 100, 40}, repeatFrom = -1
            },
            new VibraPattern{
                millis = new int[]{ 20, 30, 30, 50, 120, 70, 20, 40, 20, 400, 120, 70, 20, 300, 20, 150, 100, 40, 150, 100, 20, 50, 200, 170, 20, 50, 170, 30}, repeatFrom = -1
            }
        };

    /// <summary>
    /// Table entry built once per GameEvent in Awake.
    /// </summary>
    internal class Effect {
        internal GameEvent gameEvt;
        internal VibraPattern descr;
        internal bool Custom { get { return descr != null; } }
    };


    /// <summary>
    /// Order matters: values through LastRaceEvent are gated by race mode, and Last sizes the
    /// effect table.
    /// </summary>
    public enum GameEvent : int {
        Slip = 0,           // slip effect until 'stop' invoked
        Collision,          // single impact, eq TapSense : COLLISION
        Warmup,             // regular vibration by RPM
        Nitro,              // nitro turning some
        Redzone,
        GearSwitch,
        NearMiss,
        Shoot,
        Landing,
        LastRaceEvent,
        ButtonPress,        // singleshot 
        UpgradePut,         // singleshot impact
        Last
    };

    /// <summary>
    /// Passed to the built-in player as its integer position, so reordering changes which effect
    /// plays.
    /// </summary>
    public enum Events {
        SHARP_CLICK_100,
        SHARP_CLICK_66,
        SHARP_CLICK_33,
        STRONG_CLICK_100,
        STRONG_CLICK_66,
        STRONG_CLICK_33,
        BUMP_100,
        BUMP_66,
        BUMP_33,
        BOUNCE_100,
        BOUNCE_66,
        BOUNCE_33,
        DOUBLE_SHARP_CLICK_100,
        DOUBLE_SHARP_CLICK_66,
        DOUBLE_SHARP_CLICK_33,
        DOUBLE_STRONG_CLICK_100,
        DOUBLE_STRONG_CLICK_66,
        DOUBLE_STRONG_CLICK_33,
        DOUBLE_BUMP_100,
        DOUBLE_BUMP_66,
        DOUBLE_BUMP_33,
        TRIPLE_STRONG_CLICK_100,
        TRIPLE_STRONG_CLICK_66,
        TRIPLE_STRONG_CLICK_33,
        TICK_100,
        TICK_66,
        TICK_33,
        LONG_BUZZ_100,
        LONG_BUZZ_66,
        LONG_BUZZ_33,
        SHORT_BUZZ_100,
        SHORT_BUZZ_66,
        SHORT_BUZZ_33,
        LONG_TRANSITION_RAMP_UP_100,
        LONG_TRANSITION_RAMP_UP_66,
        LONG_TRANSITION_RAMP_UP_33,
        SHORT_TRANSITION_RAMP_UP_100,
        SHORT_TRANSITION_RAMP_UP_66,
        SHORT_TRANSITION_RAMP_UP_33,
        LONG_TRANSITION_RAMP_DOWN_100,
        LONG_TRANSITION_RAMP_DOWN_66,
        LONG_TRANSITION_RAMP_DOWN_33,
        SHORT_TRANSITION_RAMP_DOWN_100,
        SHORT_TRANSITION_RAMP_DOWN_66,
        SHORT_TRANSITION_RAMP_DOWN_33,
        FAST_PULSE_100,
        FAST_PULSE_66,
        FAST_PULSE_33,
        FAST_PULSING_100,
        FAST_PULSING_66,
        FAST_PULSING_33,
        SLOW_PULSE_100,
        SLOW_PULSE_66,
        SLOW_PULSE_33,
        SLOW_PULSING_100,
        SLOW_PULSING_66,
        SLOW_PULSING_33,
        TRANSITION_BUMP_100,
        TRANSITION_BUMP_66,
        TRANSITION_BUMP_33,
        TRANSITION_BOUNCE_100,
        TRANSITION_BOUNCE_66,
        TRANSITION_BOUNCE_33,
        ALERT1,
        ALERT2,
        ALERT3,
        ALERT4,
        ALERT5,
        ALERT6,
        ALERT7,
        ALERT8,
        ALERT9,
        ALERT10,
        EXPLOSION1,
        EXPLOSION2,
        EXPLOSION3,
        EXPLOSION4,
        EXPLOSION5,
        EXPLOSION6,
        EXPLOSION7,
        EXPLOSION8,
        EXPLOSION9,
        EXPLOSION10,
        WEAPON1,
        WEAPON2,
        WEAPON3,
        WEAPON4,
        WEAPON5,
        WEAPON6,
        WEAPON7,
        WEAPON8,
        WEAPON9,
        WEAPON10,
        IMPACT_WOOD_100,
        IMPACT_WOOD_66,
        IMPACT_WOOD_33,
        IMPACT_METAL_100,
        IMPACT_METAL_66,
        IMPACT_METAL_33,
        IMPACT_RUBBER_100,
        IMPACT_RUBBER_66,
        IMPACT_RUBBER_33,
        TEXTURE1,
        TEXTURE2,
        TEXTURE3,
        TEXTURE4,
        TEXTURE5,
        TEXTURE6,
        TEXTURE7,
        TEXTURE8,
        TEXTURE9,
        TEXTURE10,
        ENGINE1_100,
        ENGINE1_66,
        ENGINE1_33,
        ENGINE2_100,
        ENGINE2_66,
        ENGINE2_33,
        ENGINE3_100,
        ENGINE3_66,
        ENGINE3_33,
        ENGINE4_100,
        ENGINE4_66,
        ENGINE4_33,
        Last
    };

    // vibration brains
    public class Worker
    {
        /// <summary>
        /// One queue slot; only the fields matching cmd are read.
        /// </summary>
        public struct Cmd
        {
            public CmdType cmd;
            public int millis;
            public int repeatFrom;
            public int[] pattern;
        };
        
        public enum CmdType { Stop, Vibra, Pattern}

        private static Thread workerThread = null;

        // native wrapper for default Android vibration
        IntPtr vibraProxy;
        IntPtr j_vibrate;
        IntPtr j_vibratePattern;
        IntPtr j_stopVibrate;
        jvalue[] j_args2, j_args1, j_args0;

        // native wrapper for vibration pattern effects on various Android devices
        AndroidJavaClass vibraProxyClazz;
        /// <summary>
        /// Static. 0 means no vibrator, so nothing is ever consumed; 2 selects the AndroidJavaClass
        /// calls and 1 the cached raw JNI calls.
        /// </summary>
        static int vibraState;

        /// <summary>
        /// Written by the Push methods, which wrap it modulo the ring size of 16.
        /// </summary>
        volatile int InputPtr;
        /// <summary>
        /// Consumer position; when it equals InputPtr, nothing is pending.
        /// </summary>
        volatile int ProcessedCmd;
        volatile Cmd[] cmd = new Cmd[16];
        bool muted = false;
        volatile bool _shouldStop = false;

        public Worker(MonoBehaviour parent) {
            // do preload AND process states
            AndroidJNI.AttachCurrentThread();
            // Asks the proxy which call path to use before starting the consumer.
            vibraProxyClazz = new AndroidJavaClass("com/selsario/vibra/Proxy");
            vibraState = vibraProxyClazz.CallStatic<int>("getVibraState");
            if (vibraState == 0)
            {
                // there's no vibra
                return;
            }

            // StartCoroutine runs to the first yield now. The queue is empty, so the setup below
            // finishes before any command runs.
            parent.StartCoroutine( DoWork() );

            // Any value above 1 is normalized to 2.
            if(vibraState > 1) {
                // just ok, vibration available
                vibraState = 2;
                return;
            }

            vibraProxy = AndroidJNI.FindClass("com/selsario/vibra/Proxy");
            // A global ref keeps the class usable after this frame's local refs are released.
            vibraProxy = AndroidJNI.NewGlobalRef(vibraProxy);
            j_vibrate = AndroidJNI.GetStaticMethodID(vibraProxy, "vibrate", "(I)V");
            j_stopVibrate = AndroidJNI.GetStaticMethodID(vibraProxy, "stopVibrate", "()V");
            j_vibratePattern = AndroidJNI.GetStaticMethodID(vibraProxy, "vibratePattern", "(I[I)V");

            // These argument arrays are reused by every call of the matching arity.
            j_args0 = new jvalue[0];
            j_args1 = new jvalue[1];
            j_args2 = new jvalue[2];
        }

        public static bool HasVibra() { return vibraState > 0; }

        public void PushStop() {
            cmd[InputPtr].cmd = CmdType.Stop;
            InputPtr = (InputPtr + 1) % cmd.Length;
        }
        public void PushPattern(int repeatFrom, int[] pattern) {
            cmd[InputPtr].cmd = CmdType.Pattern;
            cmd[InputPtr].repeatFrom = repeatFrom;
            cmd[InputPtr].pattern = pattern;
            InputPtr = (InputPtr + 1) % cmd.Length;
        }
        public void PushStart(int millis) {
            cmd[InputPtr].cmd = CmdType.Vibra;
            cmd[InputPtr].millis = millis;
            InputPtr = (InputPtr + 1) % cmd.Length;
        }

        // coroutine, runs on the main thread
        public IEnumerator DoWork() {
                _shouldStop = false;
                while (!_shouldStop) {
                    // Idles for a frame while nothing is pending.
                    if (InputPtr == ProcessedCmd) {
                        yield return null;
                    } else {
                        // Jumps to the newest slot (InputPtr - 1, with wrap) and skips older
                        // commands. Example: Stop, Pattern, Stop in slots 0-2 leave InputPtr at 3;
                        // only slot 2 runs, and ProcessedCmd becomes 3.
                        ProcessedCmd = InputPtr;
                        ProcessedCmd = (ProcessedCmd == 0 ? cmd.Length - 1 : ProcessedCmd - 1);

                        switch (cmd[ProcessedCmd].cmd)
                        {
                            case CmdType.Stop:      StopVibra(); break;
                            case CmdType.Vibra:     Vibrate(cmd[ProcessedCmd].millis); break;
                            case CmdType.Pattern:   Vibrate(cmd[ProcessedCmd].pattern, cmd[ProcessedCmd].repeatFrom); break;
                        }
                        ProcessedCmd = (ProcessedCmd + 1) % cmd.Length;
                    }
                }
        }

        /// <summary>
        /// Same newest-only polling as DoWork, but on a dedicated thread that sleeps 16 ms when
        /// idle; its switch covers Stop and Vibra.
        /// </summary>
        public void DoWorkThread()
        {
            _shouldStop = false;
            while (!_shouldStop)
            {
                if (InputPtr == ProcessedCmd)
                {
                    Thread.Sleep(16);
                }
                else
                {
                    ProcessedCmd = InputPtr;
                    ProcessedCmd = (ProcessedCmd == 0 ? cmd.Length - 1 : ProcessedCmd - 1);

                    switch (cmd[ProcessedCmd].cmd)
                    {
                        case CmdType.Stop:      StopVibra(); break;
                        case CmdType.Vibra:     Vibrate(cmd[ProcessedCmd].millis); break;
                    }
                    ProcessedCmd = (ProcessedCmd + 1) % cmd.Length;
                }
            }
        }

        /// <summary>
        /// Ends either loop at its next check.
        /// </summary>
        public void RequestStop() { _shouldStop = true; }

        public void ForceStop()
        {
            StopVibra();
        }

        public void MuteState(bool mute)
        {
            // Stops still run while muted; only vibrate calls are dropped.
            muted = mute;
            if (mute) StopVibra();
        }

        private void StopVibra()
        {
            if (vibraState == 2)
            {
                vibraProxyClazz.CallStatic("stopVibrate");
            }
            else
            {
                AndroidJNI.CallStaticVoidMethod(vibraProxy, j_stopVibrate, j_args0);
            }
        }

        private void Vibrate(int[] pattern, int repeatFrom)
        {
            if (muted) return;
            if (vibraState == 2)
            {
                vibraProxyClazz.CallStatic("vibratePattern", repeatFrom, pattern);
            }
            else
            {
                j_args2[0].i = repeatFrom;
                // ToIntArray creates a local JNI reference; deleting it after the call keeps
                // repeated calls from piling up local refs.
                j_args2[1].l = AndroidJNI.ToIntArray(pattern);
                AndroidJNI.CallStaticVoidMethod(vibraProxy, j_vibratePattern, j_args2);
                AndroidJNI.DeleteLocalRef(j_args2[1].l);
            }
        }

        private void Vibrate(int millis) {
            if (muted) return;
            if (vibraState == 2) { 
                    vibraProxyClazz.CallStatic("vibrate", millis);
                } else {
                    // Reuses the one-slot argument array.
                    j_args1[0].i = millis;
                    AndroidJNI.CallStaticVoidMethod(vibraProxy, j_vibrate, j_args1);
                }
        }
    }
}
