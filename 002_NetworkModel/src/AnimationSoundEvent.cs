/*
 * Plays this component's clips through NGUITools, either one picked by index or a random one via
 * AudioTools.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimationSoundEvent : MonoBehaviour
{
    public float volume = 1.0f;
    public List<AudioClip> audioClips = new List<AudioClip>();

    public void Play(int clipNumber)
    {
        // Out-of-range indices and empty slots play nothing.
        if (clipNumber >= 0 && clipNumber < audioClips.Count && audioClips[clipNumber] != null)
        {
            NGUITools.PlaySound(audioClips[clipNumber], volume);
        }
    }

    public void PlayRandom()
    {
        AudioTools.PlayRandomSound(audioClips, volume);
    }
}
