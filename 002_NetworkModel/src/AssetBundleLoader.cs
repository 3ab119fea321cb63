/*
 * Loads named asset bundles from the streaming assets folder into one cache that survives scene
 * loads. Require, and Prefetch, which only forwards to it, returns an operation at once and fills
 * it from a coroutine. Several operations can run side by side and share that cache.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// Makes the content bundles available before scenes that need them load: Require starts (or joins)
/// loading the named bundles from the streaming assets and reports progress and any error;
/// Prefetch does the same ahead of time without anyone waiting.
/// </summary>
public class AssetBundleLoader : MonoBehaviour
{
    /// <summary>
    /// Points at the most recently awakened loader; OnDestroy clears it only while it still refers
    /// to the object being destroyed.
    /// </summary>
    public static AssetBundleLoader instance { get; private set; }

    public class LoadingOperation
    {
        internal int total;
        internal int loaded;

        public bool isDone { get; internal set; }
        /// <summary>
        /// An empty list counts as complete, so 0 names gives 1. With 3 names and 2 loaded it gives
        /// 2/3 ≈ 0.67, and after an error it stays below 1 while isDone is true.
        /// </summary>
        public float progress { get { return total == 0 ? 1f : (float)loaded / total; } }
        public string error { get; internal set; }
    }

    readonly Dictionary<string, AssetBundle> bundles = new Dictionary<string, AssetBundle>();

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

    public bool IsLoaded(string bundleName)
    {
        return bundles.ContainsKey(bundleName);
    }

    public LoadingOperation Prefetch(string[] bundleNames)
    {
        return Require(bundleNames);
    }

    public LoadingOperation Require(string[] bundleNames)
    {
        var op = new LoadingOperation { total = bundleNames.Length };
        StartCoroutine(Load(bundleNames, op));
        return op;
    }

    IEnumerator Load(string[] bundleNames, LoadingOperation op)
    {
        foreach (var name in bundleNames)
        {
            if (!bundles.ContainsKey(name))
            {
                var path = Path.Combine(Application.streamingAssetsPath, name);
                if (!File.Exists(path))
                {
                    op.error = "Bundle not found: " + name;
                    op.isDone = true;
                    yield break;
                }
                var request = AssetBundle.LoadFromFileAsync(path);
                yield return request;
                // Checked again after the wait because another running Load may have cached this
                // name meanwhile; the stored entry is then kept.
                if (!bundles.ContainsKey(name))
                {
                    if (request.assetBundle == null)
                    {
                        op.error = "Bundle can't be loaded: " + name;
                        op.isDone = true;
                        yield break;
                    }
                    bundles[name] = request.assetBundle;
                }
            }
            // Already cached names are counted without yielding, so if every name is cached the
            // operation is done before Require returns.
            op.loaded++;
        }
        op.isDone = true;
    }
}
