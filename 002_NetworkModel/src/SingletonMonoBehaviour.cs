using UnityEngine;

/// <summary>
/// Base of the game's scene singletons: the first enabled or started instance becomes
/// SingletonMonoBehaviour&lt;T&gt;.instance; until then the scene is searched for one.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : SingletonMonoBehaviour<T>
{
    static T _instance;

    public static T instance
    {
        get
        {
            if (_instance == null)
                _instance = FindObjectOfType<T>();
            return _instance;
        }
    }

    protected virtual void OnEnable()
    {
        if (_instance == null)
            _instance = (T)this;
    }

    protected virtual void Start()
    {
        if (_instance == null)
            _instance = (T)this;
    }

    protected virtual void OnDestroy()
    {
        if (_instance == this)
            _instance = null;
    }
}
