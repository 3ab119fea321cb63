/*
 * A persistent singleton, created on first use, that plays music for the top MusicController by
 * cross-fading between two AudioSources. Controllers sit in a static stack sorted by priority.
 * Pushing a new top, or popping the top, calls DoStart, which copies that controller's settings
 * and clips and then either starts a track or forces a switch. Each frame, Update checks whether
 * the current clip is near its end, starts a different random clip on the spare source, and swaps
 * the two sources and their fades. The player also fades car sounds during a race and turns on its
 * own AudioListener only when the camera in use has no enabled one.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MusicPlayer : MonoBehaviour
{
    public string               CurrentController = string.Empty;    // for debug only

    public float                fadeOut = 0.05f;
    public float                fadeIn = 0.05f;
    public float                longCarFadeOut = 0.40f;
    public float                carFadeIn = 0.05f;
    public float                pitchFade = -48.0f;
    public float                volume = 1.0f;
    public float                musicSwitchTime = 1.0f;

    public int                  priority = 100;       
    public int                  id = -1;


    public List<AudioClip>      musicClips;

    /// <summary>
    /// Fade envelopes for the two sources. They are swapped together with current and next, so
    /// currentTrackFading always drives current.
    /// </summary>
    private CarSound.Fading     currentTrackFading = new CarSound.Fading(CarSound.Fading.State.Play, 1.0f);
    private CarSound.Fading     nextTrackFading = new CarSound.Fading(CarSound.Fading.State.Stopped, 0.0f);
    private CarSound.Fading     carFading = new CarSound.Fading(CarSound.Fading.State.Play, 1.0f);

    static MusicPlayer          _instance;

    private AudioListener       listener;

    public bool                 loopSingle = false;

    private AudioSource         current;
    private AudioSource         next;
    private int                 currentClip;
    private bool                hasNext;

    /// <summary>
    /// Stays set for the rest of the run once the singleton is destroyed, so Instance never
    /// recreates the player.
    /// </summary>
    private static bool         _exiting = false;
    private bool                carFadingActive = false;

    public static MusicPlayer   Instance
    {
        get
        {
            if (_exiting) return null;
            if (_instance) return _instance;
            InitInstance();
            return _instance;
        }
    }

    private static void         InitInstance()
    {
        // Built on a new object that survives scene loads, with a disabled listener of its own and
        // the two child track sources.
        _instance = new GameObject("MusicPlayer").AddComponent<MusicPlayer>();
        DontDestroyOnLoad(_instance.gameObject);
        _instance.listener = _instance.gameObject.AddComponent<AudioListener>();
        _instance.listener.enabled = false;

        _instance.current = _instance.Create();
        _instance.next = _instance.Create();
    }

    void                        Start()
    {
    }

    void                        OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
            _exiting = true;
        }        
    }

    void                        OnEnable()
    {
    }
    void                        OnDisable()
    {
    }

    AudioSource                 Create()
    {
        GameObject go = new GameObject("track");
        go.transform.parent = transform;
        AudioSource audioSource = go.AddComponent<AudioSource>();
        audioSource.loop = false;
        // Takes the volume field's value at creation; Update overwrites the volume every frame
        // while a track plays.
        audioSource.volume = volume;
        audioSource.playOnAwake = false;
        audioSource.spatialBlend = 0.0f;
        // Lets music keep playing while AudioListener.pause is set.
        audioSource.ignoreListenerPause = true;
        return audioSource;
    }

    /// <summary>
    /// Sorted by ascending priority, so the last entry is the controller being played. It is static
    /// and shared across all player instances.
    /// </summary>
    private static List<MusicController> stack = new List<MusicController>();

    public static void          Push(MusicController ctrl)
    {
        var musicPlayer = Instance;
        if (!musicPlayer)
            return;

        musicPlayer._Push(ctrl);
    }

    private void                _Push(MusicController ctrl)
    {
        // Rejects a controller already present, and any controller with the same non-negative id.
        // An id of -1 skips the id check.
        if (stack.Contains(ctrl) || (ctrl.id >= 0 && stack.FindIndex(c => (c.id == ctrl.id)) != -1))
            return;

        int idx = stack.Count;
        while (idx > 0 && ctrl.priority < stack[idx - 1].priority) --idx;
        stack.Insert(idx, ctrl);
        // Only a new top controller restarts the music immediately.
        if (idx == stack.Count - 1)
        {
            _instance.DoStart(ctrl);
        }
        else if (!currentTrackFading.IsActive)
        {
            // start last; if a controller was stopped without fading
            DoStart(stack[stack.Count - 1]);
        }
    }

    public static void          Pop(MusicController ctrl)
    {
        var musicPlayer = Instance;
        if (!musicPlayer)
            return;

        musicPlayer._Pop(ctrl);
    }

    private MusicController     StackLastOrDefault()
    {
        if (stack.Count > 0)
            return stack[stack.Count - 1];
        return null;
    }

    /// <summary>
    /// Removing the top starts the new top, if any; removing a lower entry changes nothing audible.
    /// Popping the last controller leaves the current music playing.
    /// </summary>
    public void                 _Pop(MusicController ctrl)
    {
        if (StackLastOrDefault() == ctrl)
        {
            stack.Remove(ctrl);
            MusicController curCtrl = StackLastOrDefault();
            if (curCtrl != null)
            {
                DoStart(curCtrl);
            }
        }
        else
        {
            stack.Remove(ctrl);
        }
    }

    private void                DoStart(MusicController ctrl)
    {
        CurrentController = ctrl.name;
        // Copies the list, so later changes to the asset's list don't affect what this player
        // picks from.
        musicClips = new List<AudioClip>(ctrl.clips);

        fadeOut = ctrl.fadeOut;
        longCarFadeOut = ctrl.longCarFadeOut;
        carFadeIn = ctrl.carFadeIn;
        pitchFade = ctrl.pitchFade;
        volume = ctrl.volume;
        musicSwitchTime = ctrl.musicSwitchTime;
        loopSingle = ctrl.loopSingle;

        AudioSource src = ctrl.GetComponent<AudioSource>();
        if (src)                            // copy stereo, reverbs, spatial blend, etc.
        {
            // Routing settings come from an AudioSource on the controller, when it has one,
            // without replacing the track clips.
            src.CopyTo(current, false);
            src.CopyTo(next, false);
        }

        // Automatic switching needs several clips or loopSingle. A single clip without loopSingle
        // plays once and stops, because the sources don't loop.
        hasNext = (musicClips.Count > 1) || loopSingle;

        if (musicClips.Count == 0)
        {
            // An empty clip list fades out whatever is playing.
            currentTrackFading.FadeOut(musicSwitchTime);
        }
        else if (!current.isPlaying)
        {
            // Nothing is playing, so a random clip starts at volume 0 and fades in.
            currentClip = Random.Range(0, musicClips.Count);
            current.clip = musicClips[currentClip];
            current.volume = 0.0f;
            current.Play();
            currentTrackFading.FadeIn(musicSwitchTime, null, true);
        }
        else
        {
            // Something is already playing. A currentClip of -1 means any random pick counts as
            // different, and the forced CheckNext cross-fades to a clip from the new list.
            currentClip = -1;
            CheckNext(true);
        }
    }

    public void FadeIn(bool fadeCarSounds)
    {
        currentTrackFading.FadeIn(fadeIn);      // for true multi-track, only primary track should be faded in
        if (fadeCarSounds)
        {
            carFading.FadeIn(carFadeIn);
            StartCoroutine(FadeCarSounds());
        }
    }

    /// <summary>
    /// Fades both tracks and, when asked, the car sounds. Setting carFadingActive lets Update drive
    /// the car fade, and a FadeCarSounds started before it clears returns at once.
    /// </summary>
    public void FadeOut(bool fadeCarSounds)
    {
        currentTrackFading.FadeOut(fadeOut);
        nextTrackFading.FadeOut(fadeOut);
        if (fadeCarSounds)
        {
            carFading.FadeOut(longCarFadeOut);
            carFadingActive = true;
        }
    }

    /// <summary>
    /// Advances the car-sound fade in fixed-time steps while a race exists. The carFadingActive
    /// check keeps a second coroutine from starting while one runs.
    /// </summary>
    IEnumerator FadeCarSounds()
    {
        if (carFadingActive)
            yield break;

        Race race = Race.Instance;
        carFadingActive = true;
        while (race && carFading.IsChanging)
        {
            yield return new WaitForFixedUpdate();
            float volume = carFading.Update(Time.fixedDeltaTime);
            race.UpdateCarSounds(volume);
        }
        carFadingActive = false;
    }

    void Update()
    {
        if (current != null && current.isPlaying)
        {
            CheckNext();
            // Each volume is the player volume times its envelope, or 0 when music is disabled in
            // settings. Envelopes advance on unscaled time, so a zero time scale doesn't stall
            // them.
            current.volume = Settings.Instance.MusicEnabled ? volume * currentTrackFading.Update(Time.unscaledDeltaTime) : 0;
            next.volume = Settings.Instance.MusicEnabled ? volume * nextTrackFading.Update(Time.unscaledDeltaTime) : 0;
        }

        // Here the car fade advances by a fifth of the unscaled frame time and stops once there is
        // no race or the fade has settled.
        if (carFadingActive)
        {
            Race race = Race.Instance;
            if (race && carFading.IsChanging)
            {
                float volume = carFading.Update(Time.unscaledDeltaTime / 5.0f);
                race.UpdateCarSounds(volume);
            }
            else
            {
                carFadingActive = false;
            }
        }
    }

    void CheckNext(bool force=false)
    {
        // Switches once the clip is within musicSwitchTime of its end. For example, at 119.5 s of
        // a 120 s clip with a 1 s switch time, 119.5 > 119, so it switches.
        if (force || (hasNext && currentTrackFading.IsActive && current.time > musicClips[currentClip].length - musicSwitchTime))
        {
            int nextClip = Random.Range(0, musicClips.Count);
            // A repeated pick steps to the next clip, wrapping; with one clip this stays 0.
            if (nextClip == currentClip) nextClip = (currentClip + 1) % musicClips.Count;

            next.clip = musicClips[nextClip];
            next.volume = 0;
            next.Play();

            currentClip = nextClip;
            currentTrackFading.FadeOut(musicSwitchTime);
            nextTrackFading.FadeIn(musicSwitchTime);
            // After the swap, current is the newly started source and currentClip is its clip, so
            // the next check measures the right length.
            this.Swap(ref currentTrackFading, ref nextTrackFading);
            this.Swap(ref current, ref next);
        }
    }

    void LateUpdate()
    {
        // While a split-screen listener is enabled, this listener stays off. lastMain is cleared
        // so the camera is checked again afterwards.
        if (SplitScreenAudioListener.Instance && SplitScreenAudioListener.Instance.enabled)
        {
            listener.enabled = false;
            lastMain = null;
            return;
        }

        // Falls back to Camera.current when there is no main camera.
        var main = Camera.main ? Camera.main : Camera.current;
        // The listener choice is re-evaluated only when the camera object changes.
        if (lastMain != main)
        {
            lastMain = main;
            var al = main ? main.GetComponent<AudioListener>() : null;
            if (al && al.enabled)
            {
                listener.enabled = false;
            }
            else
            {
                // With no camera, or a camera without an enabled listener, this player's own
                // listener is used.
                listener.enabled = true;
            }
        }
    }

    private Camera              lastMain;
}
