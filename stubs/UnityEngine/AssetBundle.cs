// Stand-in for the Unity engine (UnityEngine): asset bundles. A bundle's content is Unity's own binary format, which is
// not read here: a bundle loaded from a file holds the file's bytes under its name, and loading finishes at the frame's end.
using System.IO;

namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest();
            request.m_OnFinish = () =>
            {
                if (File.Exists(path)) request.assetBundle = new AssetBundle { name = Path.GetFileName(path) };
            };
            PlayerLoop.AddPendingOperation(request);
            return request;
        }
    }

    public partial class AssetBundleCreateRequest : AsyncOperation
    {
        public AssetBundle assetBundle { get; internal set; }
    }
}
