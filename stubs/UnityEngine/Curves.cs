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
        [SerializeField] List<Keyframe> m_Curve = new List<Keyframe>();

        public AnimationCurve(params Keyframe[] keys) { if (keys != null) { m_Curve.AddRange(keys); m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); } }

        public Keyframe[] keys
        {
            get => m_Curve.ToArray();
            set { m_Curve = new List<Keyframe>(value ?? new Keyframe[0]); m_Curve.Sort((a, b) => a.time.CompareTo(b.time)); }
        }

        /// <summary>Adds a key with smooth tangents (the slope through its neighbours, flat at the ends); -1 if a key
        /// already sits at that time.</summary>
        public int AddKey(float time, float value)
        {
            int i = AddKey(new Keyframe { time = time, value = value });
            if (i < 0) return i;
            for (int k = Math.Max(0, i - 1); k <= Math.Min(m_Curve.Count - 1, i + 1); k++) SmoothTangents(k);
            return i;
        }
        int AddKey(Keyframe key)
        {
            int i = 0;
            while (i < m_Curve.Count && m_Curve[i].time < key.time) i++;
            if (i < m_Curve.Count && m_Curve[i].time == key.time) return -1;
            m_Curve.Insert(i, key);
            return i;
        }
        void SmoothTangents(int i)
        {
            var k = m_Curve[i];
            float slope = 0f;
            if (i > 0 && i < m_Curve.Count - 1)
            {
                Keyframe p = m_Curve[i - 1], n = m_Curve[i + 1];
                slope = (n.value - p.value) / (n.time - p.time);
            }
            k.inTangent = k.outTangent = slope;
            m_Curve[i] = k;
        }

        /// <summary>Value at time: cubic Hermite between the surrounding keys (a key with an infinite tangent holds its
        /// value), clamped to the first/last key outside the keyed range.</summary>
        public float Evaluate(float time)
        {
            int n = m_Curve.Count;
            if (n == 0) return 0f;
            if (time <= m_Curve[0].time) return m_Curve[0].value;
            if (time >= m_Curve[n - 1].time) return m_Curve[n - 1].value;
            int i = 1;
            while (m_Curve[i].time < time) i++;
            Keyframe a = m_Curve[i - 1], b = m_Curve[i];
            if (float.IsInfinity(a.outTangent) || float.IsInfinity(b.inTangent)) return a.value;
            float dt = b.time - a.time, s = (time - a.time) / dt, s2 = s * s, s3 = s2 * s;
            return (2 * s3 - 3 * s2 + 1) * a.value + (s3 - 2 * s2 + s) * dt * a.outTangent
                 + (-2 * s3 + 3 * s2) * b.value + (s3 - s2) * dt * b.inTangent;
        }
    }
}
