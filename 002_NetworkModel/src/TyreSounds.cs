/*
 * Inspector settings for tyre sounds: pitch and volume curves, and steering clip variants.
 */
using UnityEngine;
using System.Collections.Generic;
using static CarSound;

public class TyreSounds : MonoBehaviour
{
    public bool forPlayer;
    public AnimationCurve pitch;
    public AnimationCurve volume;
    public List<AudioClipExt> steering;
}
