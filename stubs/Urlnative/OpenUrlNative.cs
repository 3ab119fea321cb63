// Stand-in for the Urlnative WebGL plugin (Urlnative.OpenUrlNative): the URL is opened through the
// engine's Application.OpenURL instead of a new browser tab.
using UnityEngine;

namespace Urlnative
{
    public static class OpenUrlNative
    {
        public static void OpenUrlNativeInNewTab(string url) => Application.OpenURL(url);
    }
}
