/*
 * Plays named sequences of Animator commands set up in the inspector. Play starts one coroutine
 * for each timeline of every animation with the requested name, and all of them share one uid.
 * Each coroutine walks its elements in order, skips those whose layer fails the mask test, applies
 * the command to the element's animator and waits for its duration. A per-uid count of running
 * timelines makes onComplete fire once, after the last timeline ends.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Programator : MonoBehaviour
{
    public enum AnimType
    {
        Delay = 0,
        On,
        Off,
        SetTrigger,
        SetBool,
        SetInt,
        SetFloat,
        Marker,
    }

    public enum Layer
    {
        All = 0,
        Layer1,
        Layer2,
        Layer3,
        Layer4,
        Layer5,
        Layer6,
        Layer7,
        Layer8,
        Layer9,
        Layer10,
        /// <summary>
        /// Last is 32, above every numbered layer, so the default mask passes all LessOrEq
        /// elements.
        /// </summary>
        Last = 32
    }

    public enum LayerCheck
    {
        LessOrEq = 0,
        Equal
    }

    [System.Serializable]
    public class AnimElem
    {
        public Layer layer = Layer.All;
        public LayerCheck lcheck = LayerCheck.LessOrEq;
        public Animator animator;
        public string paramName;
        public float fvalue;
        public int ivalue;
        public bool bvalue;
        public float duration;

        public AnimType type = AnimType.SetTrigger;

        public AnimElem()
        {

        }

        /// <summary>
        /// The copy shares the animator reference rather than cloning it.
        /// </summary>
        public AnimElem(AnimElem src)
        {
            type = src.type;
            layer = src.layer;
            lcheck = src.lcheck;
            animator = src.animator;
            paramName = src.paramName;
            fvalue = src.fvalue;
            ivalue = src.ivalue;
            bvalue = src.bvalue;
            duration = src.duration;
        }
    }

    [System.Serializable]
    public class TimeLine
    {
        public List<AnimElem> timeline = new List<AnimElem>();

        public TimeLine()
        {

        }

        /// <summary>
        /// Builds a deep copy of the element list through AnimElem's copy constructor.
        /// </summary>
        public TimeLine(TimeLine src)
        {
            foreach (var elem in src.timeline)
            {
                timeline.Add(new AnimElem(elem));
            }
        }
    }

    [System.Serializable]
    public class Animation
    {
        public List<TimeLine> timeLines = new List<TimeLine>();
        public string name = string.Empty;

        public Animation()
        {

        }

        public Animation(Animation src)
        {
            foreach (var timeline in src.timeLines)
            {
                timeLines.Add(new TimeLine(timeline));
            }
            name = src.name;
        }
    }

    private int animUid = 0;
    /// <summary>
    /// Maps a uid to its remaining timeline count and completion callback.
    /// </summary>
    private Dictionary<int, Tuple<int, System.Action>> onCompleteDict = new Dictionary<int, Tuple<int, System.Action>>();

    public List<Animation> animations = new List<Animation>();

    public void Play(string animation, int mask = (int)Layer.Last, string marker = "", System.Action onComplete = null)
    {
        var uid = animUid++;
        var count = 0;
        foreach (var a in animations)
        {
            if (a.name == animation)
            {
                count += a.timeLines.Count;
            }
        }
        // With no matching timelines, the callback runs at once instead of waiting.
        if (onComplete != null && count > 0)
        {
            onCompleteDict[uid] = Tuple.Create(count, onComplete);
        } else if (onComplete != null)
        {
            onComplete();
        }
        foreach (var a in animations)
        {
            if (a.name == animation)
            {
                foreach (var tl in a.timeLines)
                {
                    StartCoroutine(ProgramatorAction(tl, mask, marker, uid));
                }
            }
        }
    }

    IEnumerator ProgramatorAction(TimeLine anim, int mask, string marker, int uid)
    {
        var idx = 0;
        // With a marker, playback starts just after the first Marker whose paramName matches; an
        // unknown marker plays from the start.
        if (marker.Length > 0)
        {
            var i = anim.timeline.FindIndex(elem => elem.type == AnimType.Marker && elem.paramName == marker);
            if (i >= 0)
            {
                idx = i + 1;
            }
        }
        for (; idx < anim.timeline.Count; ++idx)
        {
            var elem = anim.timeline[idx];
            switch (elem.lcheck)
            {
                // LessOrEq runs an element when its layer value is at most the mask, e.g. Layer3
                // (3) passes mask 5; Equal needs an exact match.
                case LayerCheck.LessOrEq:
                    if ((int)elem.layer > mask)
                        continue;
                    break;
                case LayerCheck.Equal:
                    if ((int)elem.layer != mask)
                        continue;
                    break;
            }

            // Delay and Marker have no case here, so they only wait; elements without an animator
            // still wait their duration.
            if (elem.animator)
            {
                switch (elem.type)
                {
                    case AnimType.Off:
                        elem.animator.enabled = false;
                        break;
                    case AnimType.On:
                        elem.animator.enabled = true;
                        break;
                    case AnimType.SetTrigger:
                        elem.animator.SetTrigger(elem.paramName);
                        break;
                    case AnimType.SetBool:
                        elem.animator.SetBool(elem.paramName, elem.bvalue);
                        break;
                    case AnimType.SetInt:
                        elem.animator.SetInteger(elem.paramName, elem.ivalue);
                        break;
                    case AnimType.SetFloat:
                        elem.animator.SetFloat(elem.paramName, elem.fvalue);
                        break;
                }
            }


            // A duration at or below Epsilon continues in the same frame.
            if (elem.duration > Mathf.Epsilon)
            {
                yield return new WaitForSeconds(elem.duration);
            }
        }

        // Each finished timeline decrements its uid's count; at zero the callback runs and the
        // entry is removed.
        Tuple<int, System.Action> act;
        if (onCompleteDict.TryGetValue(uid, out act))
        {
            act._1 -= 1;
            if (act._1 <= 0)
            {
                act._2();
                onCompleteDict.Remove(uid);
            }
        }
    }
}
