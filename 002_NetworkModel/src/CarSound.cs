using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A car's sounds: the engine loop follows the rpm (scaled by masterVolume/masterPitch, which the race sets when
/// it pauses or the music fades the cars), and one-shots play for collisions, near misses and passing traffic.
/// </summary>
public class CarSound : MonoBehaviour
{
    /// <summary>A clip with its level (dB) and pitch, put on an AudioSource by <see cref="Apply"/>.</summary>
    [Serializable]
    public class AudioClipExt
    {
        public AudioClip clip;
        public float volume;           // dB
        public float pitch = 1f;
        public float pitchRandom;      // +- spread used when Apply is asked for variation

        /// <summary>Decibels to a linear volume factor (0 dB = 1, -6 dB ~ 0.5).</summary>
        public static float VolumeConvert(float db)
        {
            return Mathf.Pow(10f, db / 20f);
        }

        public void Apply(AudioSource source, float volumeScale, float dopplerLevel, bool vary = false)
        {
            source.clip = clip;
            source.volume = VolumeConvert(volume) * volumeScale;
            source.pitch = pitch + (vary ? UnityEngine.Random.Range(-pitchRandom, pitchRandom) : 0f);
            source.dopplerLevel = dopplerLevel;
        }
    }

    /// <summary>A 0..1 level moving to full (FadeIn) or to silence (FadeOut) over a time.</summary>
    public class Fading
    {
        public enum State { Stopped, FadeIn, Play, FadeOut }

        State state;
        float value, speed;
        Action onDone;

        public Fading(State state, float value)
        {
            this.state = state;
            this.value = value;
        }

        public bool IsActive { get { return state != State.Stopped; } }
        public bool IsChanging { get { return state == State.FadeIn || state == State.FadeOut; } }

        public void FadeIn(float time, Action done = null, bool fromZero = false)
        {
            if (fromZero)
                value = 0f;
            Start(State.FadeIn, time, done);
        }

        public void FadeOut(float time, Action done = null)
        {
            Start(State.FadeOut, time, done);
        }

        void Start(State s, float time, Action done)
        {
            state = s;
            speed = time > 0f ? 1f / time : float.PositiveInfinity;
            onDone = done;
        }

        /// <summary>Advances the fade by dt seconds and gives the level.</summary>
        public float Update(float dt)
        {
            if (IsChanging)
            {
                bool up = state == State.FadeIn;
                value = Mathf.Clamp01(value + (up ? 1f : -1f) * speed * dt);
                if (value >= 1f && up || value <= 0f && !up)
                {
                    state = up ? State.Play : State.Stopped;
                    var d = onDone;
                    onDone = null;
                    if (d != null)
                        d();
                }
            }
            return value;
        }
    }

    public AudioSource soundSource;
    public AudioClipExt engine;
    public float idlePitch = 0.6f;
    public float maxPitch = 2f;
    public List<AudioClipExt> collisionSounds = new List<AudioClipExt>();
    public List<AudioClipExt> nearMissSounds = new List<AudioClipExt>();

    [NonSerialized] public float masterVolume = 1f;
    [NonSerialized] public float masterPitch = 1f;
    /// <summary>Keeps the tyre sound on whatever the wheels do (set by CarDragRace.SetForceTyreSound).</summary>
    [NonSerialized] public bool isForceTyre;

    CarDragRace car;
    AudioSource oneShot;

    void Awake()
    {
        car = GetComponent<CarDragRace>();
        if (!soundSource)
            soundSource = new GameObject("_EngineSound").AddComponent<AudioSource>();
        soundSource.transform.parent = transform;
        soundSource.transform.localPosition = Vector3.zero;
        soundSource.loop = true;
        if (engine != null && engine.clip)
        {
            engine.Apply(soundSource, 1f, 1f);
            if (Settings.Instance.soundEnabled)
                soundSource.Play();
        }
        oneShot = gameObject.AddComponent<AudioSource>();
        oneShot.playOnAwake = false;
    }

    void Update()
    {
        if (!car || engine == null)
            return;
        var carX = car.carX;
        float limit = Mathf.Max(carX.engineIdleRPM + 1f, carX.engineRevLimiter);
        float t = Mathf.Clamp01((carX.rpm - carX.engineIdleRPM) / (limit - carX.engineIdleRPM));
        soundSource.pitch = Mathf.Lerp(idlePitch, maxPitch, t) * masterPitch;
        soundSource.volume = AudioClipExt.VolumeConvert(engine.volume) * masterVolume;
    }

    void Play(List<AudioClipExt> sounds)
    {
        if (sounds == null || sounds.Count == 0 || !Settings.Instance.soundEnabled || oneShot.isPlaying)
            return;
        sounds[UnityEngine.Random.Range(0, sounds.Count)].Apply(oneShot, masterVolume, 1f, true);
        oneShot.Play();
    }

    public void PlayCollisionSound() { Play(collisionSounds); }
    public void OnNearMiss() { Play(nearMissSounds); }
    /// <summary>Plays one of the passing car's sounds (TrafficAgent.GetPassSound gives null when it has none).</summary>
    public void StartPass(List<AudioClipExt> passSounds) { Play(passSounds); }
}
