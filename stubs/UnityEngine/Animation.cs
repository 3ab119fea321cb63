// Stand-in for the Unity engine (UnityEngine): legacy Animation with its states' play clocks, Animator parameters,
// AnimationClip, ParticleSystem. Nothing is posed or drawn: clips carry no curves here, only their length.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum PlayMode { StopSameLayer = 0, StopAll = 4 }

    public class Motion : Object { }

    public class AnimationClip : Motion
    {
        public float length { get; set; }
    }

    /// <summary>One clip's playback on an Animation. Its clock runs on scaled time from the moment it was started.</summary>
    public class AnimationState
    {
        internal AnimationState(string name, AnimationClip clip) { this.name = name; this.clip = clip; }
        public string name { get; set; }
        public AnimationClip clip { get; }
        public float length => clip != null ? clip.length : 0f;
        public int layer { get; set; }

        bool m_Enabled;
        float m_Time, m_Since, m_Speed = 1f; // time = m_Time + (Time.time - m_Since) * speed while enabled (not before m_Since)
        float Elapsed => m_Enabled ? Math.Max(0f, Time.time - m_Since) * m_Speed : 0f;
        void Rebase(float t) { m_Time = t; m_Since = Math.Max(Time.time, m_Since); }

        public bool enabled { get => m_Enabled && !Finished; set { if (value != m_Enabled) { Rebase(time); m_Since = Time.time; m_Enabled = value; } } }
        public float speed { get => m_Speed; set { Rebase(time); m_Speed = value; } }
        public float time { get => m_Time + Elapsed; set { m_Time = value; m_Since = Time.time; } }
        public float normalizedTime { get => length > 0 ? time / length : 0f; set => time = value * length; }

        /// <summary>The state stops (and rewinds) when it runs off its clip's end.</summary>
        internal bool Finished
        {
            get
            {
                if (!m_Enabled) return false;
                float t = time;
                if (m_Speed >= 0 ? t < length : t > 0) return false;
                m_Enabled = false; m_Time = 0f;
                return true;
            }
        }
        internal void Start(float delay) { m_Enabled = true; m_Since = Time.time + delay; }
        internal void Stop() { m_Enabled = false; m_Time = 0f; }
        internal float Remaining => enabled && m_Speed > 0 ? (length - time) / m_Speed : 0f;
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> m_States = new List<AnimationState>();
        AnimationClip m_Clip;

        /// <summary>The default clip; it gets a state under its own name.</summary>
        public AnimationClip clip { get => m_Clip; set { m_Clip = value; if (value != null && this[value.name] == null) AddClip(value, value.name); } }
        internal void AddClip(AnimationClip c, string newName) { m_States.RemoveAll(s => s.name == newName); m_States.Add(new AnimationState(newName, c)); }

        /// <summary>The state of the clip of that name, null if the component has no such clip.</summary>
        public AnimationState this[string name] => m_States.FirstOrDefault(s => s.name == name);
        public IEnumerator GetEnumerator() => m_States.ToList().GetEnumerator();

        public bool isPlaying => m_States.Any(s => s.enabled);
        public bool IsPlaying(string name) { var s = this[name]; return s != null && s.enabled; }

        public bool Play() => m_Clip != null && Play(m_Clip.name);
        /// <summary>Starts the named state (from where its time stands) and stops the others on its layer (or all).</summary>
        public bool Play(string animation) => Play(animation, PlayMode.StopSameLayer);
        public bool Play(string animation, PlayMode mode)
        {
            var st = this[animation];
            if (st == null || !isActiveAndEnabled) return false;
            foreach (var s in m_States) if (s != st && (mode == PlayMode.StopAll || s.layer == st.layer)) s.Stop();
            if (!st.enabled) st.Start(0f);
            return true;
        }
        /// <summary>Fades are not weighted here: the clip simply plays, like Play.</summary>
        public void CrossFade(string animation) => Play(animation);
        /// <summary>Plays the clip alongside the others (its weight is not mixed here).</summary>
        public void Blend(string animation) { var st = this[animation]; if (st != null && !st.enabled) st.Start(0f); }
        /// <summary>Starts the clip from its beginning once everything now playing has finished.</summary>
        public AnimationState PlayQueued(string animation)
        {
            var st = this[animation];
            if (st == null) return null;
            float wait = m_States.Where(s => s != st).Select(s => s.Remaining).DefaultIfEmpty(0f).Max();
            st.Stop(); st.Start(wait);
            return st;
        }
        public void Stop() { foreach (var s in m_States) s.Stop(); }
        public void Stop(string name) => this[name]?.Stop();
        /// <summary>Poses the object at the states' current times; clips have no curves here, so there is nothing to pose.</summary>
        public void Sample() { }
    }

    /// <summary>Animator with its parameters kept as set (no controller asset is loaded here to define or drive them).</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> m_Params = new Dictionary<int, object>();
        public bool logWarnings { get; set; } = true;

        static uint[] s_Crc;
        /// <summary>CRC-32 of the UTF-8 name, the id every parameter/state call can be given instead of the name.</summary>
        public static int StringToHash(string name)
        {
            if (s_Crc == null)
            {
                var t = new uint[256];
                for (uint n = 0; n < 256; n++) { uint c = n; for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1; t[n] = c; }
                s_Crc = t;
            }
            uint r = 0xFFFFFFFFu;
            foreach (var b in Encoding.UTF8.GetBytes(name ?? "")) r = s_Crc[(r ^ b) & 0xFF] ^ (r >> 8);
            return (int)(r ^ 0xFFFFFFFFu);
        }

        T Get<T>(int id) => m_Params.TryGetValue(id, out var v) && v is T t ? t : default;
        public void SetBool(string name, bool value) => m_Params[StringToHash(name)] = value;
        public void SetBool(int id, bool value) => m_Params[id] = value;
        public bool GetBool(string name) => Get<bool>(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => m_Params[StringToHash(name)] = value;
        public void SetFloat(int id, float value) => m_Params[id] = value;
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => m_Params[StringToHash(name)] = value;
        public void SetInteger(int id, int value) => m_Params[id] = value;
        public int GetInteger(string name) => Get<int>(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        /// <summary>A trigger stays set until a transition would consume it; with no controller, until ResetTrigger.</summary>
        public void SetTrigger(string name) => m_Params[StringToHash(name)] = true;
        public void SetTrigger(int id) => m_Params[id] = true;
        public void ResetTrigger(string name) => m_Params[StringToHash(name)] = false;

        /// <summary>Switches to a state of the controller; with no controller loaded there is no state to switch to.</summary>
        public void CrossFade(string stateName, float normalizedTransitionDuration) { }
        /// <summary>Steps the animator by deltaTime; there is no state machine here to step.</summary>
        public void Update(float deltaTime) { }
    }

    /// <summary>A particle system's play state and settings; no particles are simulated here, so none are alive.</summary>
    public class ParticleSystem : Component
    {
        bool m_Playing;
        public bool isPlaying => m_Playing;
        public int particleCount => 0;
        public float emissionRate { get; set; } = 10f;
        public float startLifetime { get; set; } = 5f;
        public float playbackSpeed { get; set; } = 1f;
        public void Play() => Play(true);
        public void Play(bool withChildren) { foreach (var p in Family(withChildren)) p.m_Playing = true; }
        public void Stop() => Stop(true);
        public void Stop(bool withChildren) { foreach (var p in Family(withChildren)) p.m_Playing = false; }
        IEnumerable<ParticleSystem> Family(bool withChildren) => withChildren ? GetComponentsInChildren<ParticleSystem>() : new[] { this };
    }

    public class ParticleSystemRenderer : Renderer { }
}
