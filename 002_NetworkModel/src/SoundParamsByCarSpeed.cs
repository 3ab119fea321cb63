/*
 * On Start, plays one random clip from the list on this object's AudioSource, with volume and
 * pitch scaled by curves evaluated at the player car's speed in km/h. The static last-played clip
 * is shared by all instances, so the next pick avoids repeating it when there is more than one
 * clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundParamsByCarSpeed : MonoBehaviour
{
    public AnimationCurve volume;
    public AnimationCurve pitch;
    public List<AudioClip> sounds = new List<AudioClip>();
    private static AudioClip lastPlayed;
    void Start()
    {
        AudioSource source = GetComponent<AudioSource>();
        if (!source || !Settings.Instance.soundEnabled)
            return;

        float speed = CarDragRace.holder.Resolve("player").carX.speedKMH;
        if (sounds.Count < 1)
        {
            source.Stop();
            return;
        }

        float volume = this.volume.Evaluate(speed);
        float pitch = this.pitch.Evaluate(speed);

        int choice = Random.Range(0, sounds.Count);
        if (lastPlayed == sounds[choice] && sounds.Count > 1)
        {
            int avoid = Random.Range(0, sounds.Count - 1);
            // Draws from the other Count-1 indices: with 3 clips and a repeated choice of 1, avoid
            // 0 stays 0 and avoid 1 becomes 2.
            choice = avoid < choice ? avoid : avoid + 1;
        }
        lastPlayed = sounds[choice];

        source.clip = lastPlayed;
        // Multiplies rather than assigns, so the source's own volume and pitch act as the base.
        source.volume *= CarSound.AudioClipExt.VolumeConvert(volume);
        source.pitch *= CarSound.AudioClipExt.VolumeConvert(pitch);
        source.Play();
    }
}
