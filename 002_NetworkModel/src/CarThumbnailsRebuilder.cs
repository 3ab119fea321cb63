/*
 * Component that resets a static finished flag on start and runs a rebuild coroutine that ends at
 * once; the static Rebuild has an empty body.
 */
using UnityEngine;
using System.Collections;

public class CarThumbnailsRebuilder : MonoBehaviour {
    public static bool isFinished = false;

    public CarThumbnails carThumbnails;
    public bool onlyNew = false;
    
    [HideInInspector]
    public string carForRend = string.Empty;
    
    private void Start() {
        isFinished = false;
        StartCoroutine(_Rebuild());
    }

    private IEnumerator _Rebuild() {
        yield break;
    }

    public static void Rebuild(string carName = "") {
    }
}
