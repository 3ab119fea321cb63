using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for code that is not a MonoBehaviour, on a hidden object that lives across
/// scene loads.
/// </summary>
public class CoroutineStarter : MonoBehaviour
{
    static CoroutineStarter runner;

    static CoroutineStarter Runner
    {
        get
        {
            if (runner == null)
            {
                var go = new GameObject("CoroutineStarter");
                DontDestroyOnLoad(go);
                runner = go.AddComponent<CoroutineStarter>();
            }
            return runner;
        }
    }

    public static new Coroutine StartCoroutine(IEnumerator routine)
    {
        return ((MonoBehaviour)Runner).StartCoroutine(routine);
    }

    public static new void StopCoroutine(Coroutine routine)
    {
        if (routine != null)
            ((MonoBehaviour)Runner).StopCoroutine(routine);
    }
}
