/*
 * Base component that looks up its GameObject and Transform once and hands back the stored
 * references after that.
 */
using UnityEngine;

public class MonoBehaviourCached : MonoBehaviour {

    GameObject _cachedGO;

    /**************************************************************
    * CACHED GameObject

        return a cached version of cachedGameObject;

    **************************************************************/
    public GameObject cachedGameObject{
        get {
            // Unity's null comparison is also true once the object is destroyed, so the lookup
            // repeats in that case.
            if (_cachedGO == null)
                _cachedGO = gameObject;
            return _cachedGO;
        }
    }

    Transform _cachedTransform;

    /**************************************************************
    * CACHED TRANSFORM

        return a cached version of base.transform;

    **************************************************************/
    public Transform cachedTransform{
        get{
            // This is the same lazy lookup as cachedGameObject.
            if (_cachedTransform == null)
                _cachedTransform = transform;
            return _cachedTransform;
        }
    }
}
