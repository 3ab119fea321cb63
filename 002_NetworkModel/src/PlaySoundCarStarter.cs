/*
 * Plays the car starter sound through a sound object that destroys itself after playing, loading
 * the clip on first use and caching it statically.
 */
using UnityEngine;

public class PlaySoundCarStarter
{
	public static void Play(string carName = "")
	{
        if (starterClip == null) {
            starterClip = ResourcesLoader.Load<AudioClip>("car_starter");
        }

        if (starterClip != null) {
            UndestroyableSound obj = new GameObject("StarterSound").AddComponent<UndestroyableSound>();
            obj.sound = starterClip;
            obj.destroyAfterPlay = true;
        }
    }

    static AudioClip starterClip = null;
}
