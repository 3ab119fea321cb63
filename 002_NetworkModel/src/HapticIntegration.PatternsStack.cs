/*
 * Keeps a priority-ordered list of running vibration patterns and sends the top one to the Worker
 * command queue. Awake builds the per-event Effect table once and normalizes each pattern's
 * arrays. PlayEffect inserts or updates an entry at an interpolated intensity, and
 * StopPatternEffect removes one. Both replay the last entry through _PlayTop, but only when the
 * top entry changed. The static secondOff countdown and the patternsMuted flag (set by MuteEffects
 * while a built-in effect plays) decide whether and when stops and replays reach the worker.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


#pragma warning disable 0649

// This part is responsible for execution of vibra-patterns in right order
public partial class HapticIntegration : MonoBehaviour {

    /// <summary>
    /// Set only by the first instance to run Awake; later instances leave it and the worker
    /// unchanged.
    /// </summary>
    private static HapticIntegration _instance;
    public static HapticIntegration Instance { get { return _instance; } }
    
    /// <summary>
    /// Static, so every caller shares one command queue; it is null until the first Awake.
    /// </summary>
    private static Worker executor;

    private bool x86Proc;
    /// <summary>
    /// Target of the current find call, read by LookForItem; it only has meaning during that call.
    /// </summary>
    private GameEvent lookingFor;
    /// <summary>
    /// Incremented by each MuteEffects start, so only the newest mute clears patternsMuted.
    /// </summary>
    private int mutorId;

    void Awake() {
        if(_instance == null) {
            // Created before _instance is assigned, so the static API never sees an instance
            // without a worker.
            executor = new Worker(this);
            _instance = this;

            // One slot per GameEvent value from 0 through Last, so effects[(int)evt] is valid for
            // any enum member.
            effects = new Effect[(int)GameEvent.Last + 1];
            for(GameEvent g = 0; g <= GameEvent.Last; ++g) {
                effects[(int)g] = toEffect(g);
            }
        }
    }

    void Start() {
        // Chooses the output path for built-in effects: on x86 _PlayBuiltinEffect uses
        // Handheld.Vibrate, otherwise TouchSense.instance.
        x86Proc = SystemInfo.processorType.IndexOf("x86") >= 0;
        if(!x86Proc) {
            var touchSense = TouchSense.instance;
            if(touchSense)
                touchSense.Void();
        }
    }

    private Effect[] effects;

    // vibra control
    public enum VibraMode
    {
        DR4x4,
        Patterns
    };
    public VibraMode vibraMode;
    /// <summary>
    /// Entries are sorted by ascending priority; the last entry is the one sent to the worker.
    /// </summary>
    private List<RunnedEffect> patternsStack = new List<RunnedEffect>();

    /// <summary>
    /// Off until RestoreRaceEffects runs; while it is off, SetEvent and PlayBuiltinEffect drop
    /// events up to LastRaceEvent.
    /// </summary>
    private bool raceMode = false;

    // effects generator keypoints
    private List<Events> toEvent(GameEvent gevt) {
        // Returns the built-in effect list that one effect is picked from at random; events
        // without their own list share deflt.
        switch (gevt)
        {
            case GameEvent.Collision: return collisionEffects;
            case GameEvent.ButtonPress: return Race.IsRace() ? buttonPressesInGame : buttonPresses;
            case GameEvent.GearSwitch: return gearSwitchEffects;
            case GameEvent.NearMiss: return nearMisses;
            case GameEvent.UpgradePut: return upgradePut;
            case GameEvent.Shoot: return shoot;
            case GameEvent.Landing: return landing;
            default: return deflt;
        }

    }

    /// <summary>
    /// Makes millis and millisHi the same length by copying the shorter array and appending the
    /// tail of the longer one. It then resets an out-of-range repeat index to 0. Example: millis
    /// {1,80} with millisHi {8,40,5,9} gives millis {1,80,5,9}.
    /// </summary>
    private void CheckPattern(GameEvent gevt, ref int[] millis, ref int[] millisHi, ref int repeat) {
        if (millis.Length != millisHi.Length)
        {
            Debug.Log("Wrong size for vibra descr " + gevt.ToString());
        }
        int[] little, bigger;
        bool littleIsFirst = millis.Length < millisHi.Length;

        if (littleIsFirst)
        {
            little = millis;
            bigger = millisHi;
        }
        else
        {
            bigger = millis;
            little = millisHi;
        }

        List<int> res = new List<int>(little);
        while (res.Count < bigger.Length)
        {
            res.Add(bigger[res.Count]);
        }

        if (littleIsFirst)
        {
            millis = res.ToArray();
        }
        else
        {
            millisHi = res.ToArray();
        }

        // Any repeat index of at least the length is reset to 0; -1 passes unchanged.
        if (millis.Length <= repeat)
        {
            Debug.Log("Invalid repeat index for " + gevt.ToString());
            repeat = 0;
        }
    }

    Effect toEffect(GameEvent gevt) {
        Effect result = new Effect() { gameEvt = gevt};
        // Only these four events get a pattern and so count as Custom; every other event plays a
        // built-in effect.
        switch (gevt)
        {
            case GameEvent.Slip: result.descr = slippingPattern; break;
            case GameEvent.Warmup: result.descr = rpmPattern; break;
            case GameEvent.Redzone: result.descr = redzonePattern; break;
            case GameEvent.Nitro: result.descr = nitroPattern; break;
        }


        if (result.descr != null)
        {
            CheckPattern(gevt, ref result.descr.millis, ref result.descr.millisHi, ref result.descr.repeatFrom);

            // The restart pair is normalized only when the pattern declares one.
            if (result.descr.restartPatterns)
            {
                CheckPattern(gevt, ref result.descr.millis_restart, ref result.descr.millisHi_restart, ref result.descr.repeatFrom_restart);
            }
        }

        return result;
    }
    int find(GameEvent item)
    {
        lookingFor = item;
        return patternsStack.FindIndex(LookForItem);
    }
    bool LookForItem(RunnedEffect item)
    { return item.gameEvt == lookingFor; }

    /// <summary>
    /// Removes the event's entry. The worker is only touched if that entry was on top, because
    /// lower entries are not playing.
    /// </summary>
    void StopPatternEffect(GameEvent evt) {
        int where = find(evt);
        bool needUpdateExec = false;
        if(where != -1) {
            needUpdateExec = where == patternsStack.Count - 1;
            patternsStack.RemoveAt(where);
        }

        if(needUpdateExec && !patternsMuted) {
            // When the stack is now empty, stops at once and arms a second stop 0.1 s later
            // through FixedUpdate.
            if (!_PlayTop(false))
            {
                secondOff = 0.1f;
                executor.PushStop();
            }
        }
    }

    // Process by top (last) 'playing' effect
    // needed after state update on vibra-pattern input or update of muting state
    private bool _PlayTop(bool firstPlay) {
        // firstPlay selects the first-play arrays; otherwise the restart arrays are used when the
        // entry has them. On an empty stack this only arms the delayed stop, and the caller must
        // push the immediate stop.
        int lastPlaying = patternsStack.Count - 1;
        if (lastPlaying < 0)
        {
            secondOff = 0.1f;
            return false;
        }
        
        if(firstPlay || patternsStack[lastPlaying].millis_restart == null) {
            executor.PushPattern(patternsStack[lastPlaying].repeatFrom, patternsStack[lastPlaying].millis);
        } else {
            executor.PushPattern(patternsStack[lastPlaying].repeatFrom_restart, patternsStack[lastPlaying].millis_restart);
        }
        // Cancels a pending delayed stop so it cannot cut off the pattern just sent.
        secondOff = 0;
        return true;
    }
    private void PlayEffect(VibraPattern pattern, GameEvent evt, float relativeValue, bool forced = false /*ignore \equal patterns [vibra will resume]*/) {
        // An existing entry is updated in place; a new one is inserted by priority and its arrays
        // are filled by interpolation.
        int where = find(evt);
        bool needUpdateExec = false;
        bool newEffect = false;
        if (where != -1) {
            needUpdateExec = where == (patternsStack.Count - 1);
        } else {
            needUpdateExec = true;
            where = patternsStack.Count;
            // Walks back past higher priorities, so on a tie the new entry goes above the existing
            // one. Example: priorities [1,3] with a new 2 stops at index 1, giving [1,2,3]; the
            // new entry is not on top, so nothing is sent.
            while (where > 0 && pattern.priority < patternsStack[where - 1].priority)
            {
                where--;
                needUpdateExec = false;
            }

            // The new arrays start zeroed, so the first fill counts as an update whenever any
            // value is non-zero.
            patternsStack.Insert(where, new RunnedEffect(evt, new int[pattern.millis.Length], pattern.repeatFrom
                , pattern.restartPatterns ? new int[pattern.millis_restart.Length] : null, pattern.repeatFrom_restart, 
            pattern.priority));
            newEffect = true;
        }

        bool someUpdated = false;
        if (pattern.millisHi != null)
        {
            // With a restart pair, an existing entry keeps its first-play values and only its
            // restart values follow the intensity.
            if (newEffect || !pattern.restartPatterns)
            {
                for (int i = 0; i < patternsStack[where].millis.Length; ++i)
                {
                    int was = patternsStack[where].millis[i];
                    // Mathf.Lerp clamps relativeValue to 0..1 and the cast truncates: rpmPattern
                    // {1,80}/{8,40} at 0.5 gives {4,60}.
                    patternsStack[where].millis[i] = (int)Mathf.Lerp(pattern.millis[i], pattern.millisHi[i], relativeValue);
                    someUpdated |= was != patternsStack[where].millis[i];
                }
            }

            if (pattern.restartPatterns)
            {
                for (int i = 0; i < patternsStack[where].millis_restart.Length; ++i)
                {
                    int was = patternsStack[where].millis_restart[i];
                    patternsStack[where].millis_restart[i] = (int)Mathf.Lerp(pattern.millis_restart[i], pattern.millisHi_restart[i], relativeValue);
                    // For a new entry, only the first-play values decide whether to send.
                    if (!newEffect)
                        someUpdated |= was != patternsStack[where].millis_restart[i];
                }
            }
        }

        // Sends only when the entry is on top and its values changed, unless forced is set.
        needUpdateExec = needUpdateExec && (someUpdated || forced);
        if (needUpdateExec && !patternsMuted)
        {
            _PlayTop(newEffect);
        }
    }

    // muting is skip one vibra pulse for better UX
    bool patternsMuted = false;
    /// <summary>
    /// Blocks pattern sends for muteDuration so the built-in effect is not overridden, then replays
    /// the top entry with its restart arrays.
    /// </summary>
    System.Collections.IEnumerator MuteEffects() {
        patternsMuted = true;
        var uid = ++mutorId;
        yield return new WaitForSeconds(muteDuration);
        if(mutorId == uid) {        // only the latest mute request resumes patterns
            patternsMuted = false;
            _PlayTop(false);
        }
    }

    /// <summary>
    /// Each frame, logs the stack's event order whenever it differs from the previous frame.
    /// </summary>
    System.Collections.IEnumerator EffectsList() {
        List<GameEvent> prev = new List<GameEvent>();

        while(true) {
            yield return null;

            // stack can be mutated in a middle-time
            List<GameEvent> curr = new List<GameEvent>();
            // Copies the event ids because the stack can change between frames.
            foreach(var e in patternsStack)
                curr.Add(e.gameEvt);

            bool not_similar = !(curr.Count == prev.Count);
            if(!not_similar)
                for(int i = 0; i < curr.Count; ++i)
                    not_similar |= !(curr[i] == prev[i]);
            if(not_similar) {
                string s = string.Empty;
                for(int i = 0; i < curr.Count; ++i)
                    s += curr[i].ToString() + ", ";
                Debug.Log("Vibra effects: " + s);

                prev = curr;
            }
        }
    }
}
