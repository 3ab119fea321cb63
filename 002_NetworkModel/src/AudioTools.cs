/*
 * Picks and plays random clips from lists while avoiding the same index twice in a row for a given
 * list, and copies playback settings from one AudioSource to another. The shared randomer
 * remembers the last index it returned for each list, keyed by the list's hash code. The
 * PlayRandomSound overloads default volume and pitch to 1 and all funnel into the three-argument
 * version, which hands the chosen clip to NGUITools.
 */
using System.Collections.Generic;
using UnityEngine;

public static class AudioTools
{
	//-----------------------------------------------------------------------------------------------
	//  class Randomer
	//-----------------------------------------------------------------------------------------------
	public static Randomer			randomer = new Randomer();
	public class Randomer
	{
		/// <summary>
		/// Last index returned for each list, keyed by the list's hash code; entries are never
		/// removed.
		/// </summary>
		private Dictionary<int, int>      lastValues = new Dictionary<int, int>();
		public int							GetNextIdx(System.Collections.IList list)
		{
			// Integer Random.Range excludes the upper bound, so this yields 0 to Count-1.
			int ret = Random.Range(0, list.Count);
			int key = list.GetHashCode();
            if (lastValues.ContainsKey(key))
            {
                if (lastValues[key] == ret)
                {
                    // On a repeat, steps to the next index and wraps: with 3 items and a repeated
                    // 2 it returns 0. A one-item list always gives 0.
                    ret = (ret == list.Count - 1) ? 0 : ret + 1;
                }
                lastValues[key] = ret;
            }
            else
            {
                lastValues.Add(key, ret);
            }
			return ret;
		}
	}

//-----------------------------------------------------------------------------------------------
// static 
//-----------------------------------------------------------------------------------------------
	public static void						PlayRandomSound(List<AudioClip> sounds)
	{
		PlayRandomSound(sounds, 1.0f, 1.0f);
	}
	public static void						PlayRandomSound(List<AudioClip> sounds, float volume)
	{
		PlayRandomSound(sounds, volume, 1.0f);
	}
	public static void						PlayRandomSound(List<AudioClip> sounds, float volume, float pitch)
	{
		// Null or empty lists play nothing. A null entry at the chosen index is skipped without
		// picking again.
		if (sounds != null && sounds.Count > 0)
		{
			int idx = randomer.GetNextIdx(sounds);
			if (sounds[idx] != null) NGUITools.PlaySound(sounds[idx], volume, pitch);
		}
	}
    /// <summary>
    /// Extension method that copies spatial, mixing, bypass and priority settings plus the playback
    /// position from src to trg; the clip is copied only when setClip is true.
    /// </summary>
    public static void CopyTo(this AudioSource src, AudioSource trg, bool setClip = true)
    {
        trg.dopplerLevel = src.dopplerLevel;
        trg.maxDistance = src.maxDistance;
        trg.minDistance = src.minDistance;

        if (setClip)
            trg.clip = src.clip;

        trg.panStereo = src.panStereo;
        trg.spatialBlend = src.spatialBlend;
        trg.pitch = src.pitch;
        trg.volume = src.volume;
        trg.playOnAwake = src.playOnAwake;
        trg.spread = src.spread;
        trg.loop = src.loop;
        trg.rolloffMode = src.rolloffMode;

        trg.bypassEffects = src.bypassEffects;
        trg.bypassListenerEffects = src.bypassListenerEffects;
        trg.bypassReverbZones = src.bypassReverbZones;
        trg.ignoreListenerPause = src.ignoreListenerPause;
        trg.ignoreListenerVolume = src.ignoreListenerVolume;

        trg.mute = src.mute;
        trg.priority = src.priority;
        // Both time and timeSamples set the playback position, so the sample-based value assigned
        // second is the one that takes effect.
        trg.time = src.time;
        trg.timeSamples = src.timeSamples;
        trg.velocityUpdateMode = src.velocityUpdateMode;
        trg.volume = src.volume;
    }
}
