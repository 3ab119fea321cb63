// Stand-in for the Unity engine (UnityEngine): AnimationCurve (keyframes, cubic Hermite evaluation) and Keyframe.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct Keyframe
    {
        public float time, value, inTangent, outTangent;
    }

    [Serializable]
    public class AnimationCurve
    {
        [SerializeField] List<Keyframe> m_Keys = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { if (keys != null) { m_Keys.AddRange(keys); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); } }

        public Keyframe[] keys
        {
            get => m_Keys.ToArray();
            set { m_Keys = new List<Keyframe>(value ?? new Keyframe[0]); m_Keys.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        /// <summary>Adds a key with smooth tangents (the slope through its neighbours, flat at the ends); -1 if a key
        /// already sits at that time.</summary>
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe { time = time, value = value });
            if (i < 0) return i;
            for (int k = Math.Max(0, i - 1); k <= Math.Min(m_Keys.Count - 1, i + 1); k++) SmoothTangents(k);
            return i;
        }
        int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Keys.Count && m_Keys[i].time < key.time) i++;
            if (i < m_Keys.Count && m_Keys[i].time == key.time) return -1;
            m_Keys.Insert(i, key);
            return i;
        }
        void SmoothTangents(int i)
        {
            var k = m_Keys[i];
            float slope = 0f;
            if (i > 0 && i < m_Keys.Count - 1)
            {
                Keyframe p = m_Keys[i - 1], n = m_Keys[i + 1];
                slope = (n.value - p.value) / (n.time - p.time);
            }
            k.inTangent = k.outTangent = slope;
            m_Keys[i] = k;
        }

        /// <summary>Value at time: cubic Hermite between the surrounding keys (a key with an infinite tangent holds its
        /// value), clamped to the first/last key outside the keyed range.</summary>
        public float Evaluate(float time)
        {
            int n = m_Keys.Count;
            if (n == 0) return 0f;
            if (time <= m_Keys[0].time) return m_Keys[0].value;
            if (time >= m_Keys[n - 1].time) return m_Keys[n - 1].value;
            int i = 1;
            while (m_Keys[i].time < time) i++;
            Keyframe a = m_Keys[i - 1], b = m_Keys[i];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
