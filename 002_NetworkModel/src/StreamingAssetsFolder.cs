/*
 * Builds the streaming assets location as a URL for the running platform, always ending in a
 * slash.
 */
using UnityEngine;

public static class StreamingAssetsFolder {
    public static string url {
        get{
            string url = string.Empty;
            if (Application.platform == RuntimePlatform.Android) {
                // On Android the folder sits inside the packaged archive, hence the jar scheme.
                url = "jar:file://" + Application.dataPath + "!/assets";
            } else if (Application.platform == RuntimePlatform.IPhonePlayer) {
                url = Application.dataPath + "/Raw";
            } else {
                url = "file://" + Application.streamingAssetsPath;
            }
            url += "/";
            return url;
        }
    }

}
