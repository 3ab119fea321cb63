/*
 * Inspector-set nitro sound settings: fade-in and fade-out times, a domination factor, an optional
 * pitch curve, and clip lists for starting, running and stopping.
 */
using System.Collections.Generic;
using UnityEngine;
using static CarSound;

public class NitroSounds : MonoBehaviour
{
    public bool forPlayer;
    public float fadeIn = 0.5f;
    public float fadeOut = 0.33f;
    public float nitroDomination = 1f;
    public bool usePitch;
    public AnimationCurve pitch;
    public List<AudioClipExt> start;
    public List<AudioClipExt> works;
    public List<AudioClipExt> stop;
}
