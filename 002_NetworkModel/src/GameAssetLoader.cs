using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// This class has responsibilities for loading assets
/// </summary>
public class GameAssetLoader : MonoBehaviour
{

    public struct CarXLoadedInfo
    {
        public bool isTC;
    }

    private static Dictionary<string, CarXLoadedInfo> loadedCarxInfo = new Dictionary<string, CarXLoadedInfo>();

    static GameAssetLoader instance;
    private Dictionary<string, UnityEngine.Object> loaded = new Dictionary<string, UnityEngine.Object>();
    /// <summary>
    /// Gets the instance (singleton pattern).
    /// </summary>
    /// <value>The instance.</value>
    public static GameAssetLoader Instance
    {
        get
        {
            // Unity's overloaded equality counts a destroyed component as null too, so a fresh one
            // is created.
            if (instance == null)
            {
                instance = new GameObject("__GameAssetLoader").AddComponent<GameAssetLoader>();
            }
            return instance;
        }
    }
    private void Awake()
    {
        // A second loader disables its own GameObject but still takes over the static instance
        // below, so the earlier one stops being returned.
        if (instance != null && instance != this)
        {
            Debug.LogWarning("GameAssetLoader Instance already created");
            gameObject.SetActive(false);
        }
        instance = this;
    }

     void OnDestroy()
    {
        // Clearing the cache and the static reference lets the next Instance access build a new
        // loader instead of returning a destroyed one.
        loaded.Clear();
        instance = null;
    }

    /// <summary>
    /// Load resource with specified relative path
    /// </summary>
    /// <param name="path">Relative path (from Resource folder ) </param>
    /// <returns></returns>
    public UnityEngine.Object Load(string path)
    {      UnityEngine.Object res;
        // Results are cached per path, including a null result, so a missing resource is not
        // loaded again on each call.
        if (!loaded.TryGetValue(path, out res))
        {   res = ResourcesLoader.Load(path);
            loaded[path] = res;
        }
        return res;
    }

    /// <summary>
    /// Load car
    /// </summary>
    /// <param name="carName">Car name</param>
    /// <returns></returns>
    public UnityEngine.Object LoadCar(string carName)
    {
        // Test races load from a separate folder, so the same car name can resolve to two
        // different assets.
        return Race.IsTestRace() ? Load("CarDragLite/" + carName) : Load("CarDragRace/" + carName);
    }

    /// <summary>
    /// Load CarX
    /// </summary>
    /// <param name="carName"></param>
    /// <returns></returns>
    public UnityEngine.Object LoadCarX(string carName)
    {
        return Load("CarX/" + carName);
    }

    /// <summary>
    /// The per-car info is kept in a static dictionary that outlives the loader, so it survives
    /// OnDestroy and is never cleared here.
    /// </summary>
    public CarXLoadedInfo CarXInfo(string name)
    {
        CarXLoadedInfo info;
        if (!loadedCarxInfo.TryGetValue(name, out info))
        {
            // Throws if the asset is missing, is not a GameObject or has no CarX.Car component;
            // nothing is cached in that case.
            var car = (LoadCarX(name) as GameObject).GetComponent<CarX.Car>();
            info = new CarXLoadedInfo()
            {
                isTC = car.engineTurboCharged,
            };
            loadedCarxInfo[name] = info;
        }
        return info;
    }

    /// <summary>
    /// Async load
    /// </summary>
    /// <param name="path">Path.</param>
    /// <param name="callback">Callback.</param>
    public IEnumerator LoadAsync(string path, Action<UnityEngine.Object> callback)
    {
        UnityEngine.Object res;
        // A cached asset is returned at once, but an asset loaded here is not added to the cache,
        // so repeated async loads of the same path go to the loader again.
        if (loaded.TryGetValue(path, out res)) { callback(res); yield break; }
        ResourcesLoaderRequest request = ResourcesLoader.LoadAsync(path);
        yield return request.request;
        callback(request.asset);
    }

    public IEnumerator LoadCarAsync(string carName, Action<UnityEngine.Object> callback)
    {
        // This always uses the drag-race folder, unlike LoadCar, which switches folders for test
        // races.
        yield return StartCoroutine(LoadAsync("CarDragRace/" + carName, callback));
    }

    public IEnumerator LoadCarXAsync(string carName, Action<UnityEngine.Object> callback)
    {
        yield return StartCoroutine(LoadAsync("CarX/" + carName, callback));
    }
}
