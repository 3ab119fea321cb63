/*
 * Exposes an isPlaying flag whose check always returns false.
 */
using UnityEngine;

public class ExternalMusicPlayer
{
    public static bool isPlaying { get { return checkMusicPlayer(); } }

    private static bool checkMusicPlayer()
    {
        return false;
    }
}
