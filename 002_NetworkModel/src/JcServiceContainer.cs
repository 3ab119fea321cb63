/*
 * On first access, creates one JcServices object that survives scene loads, with a child that
 * holds a JcLoginServiceWorker. Unity's null check also treats a destroyed object as null, so the
 * getter builds a new hierarchy in that case.
 */
using Soomla.Store;
using UnityEngine;
using UnityEngine.Events;

public class JcServiceContainer : MonoBehaviour
{
    private static GameObject _gameObject;
    public static GameObject GameObject
	{
		get
		{
			if (_gameObject == null)
			{
				var undestroyableHolder = new GameObject("JcServices");
				DontDestroyOnLoad(undestroyableHolder);
                _gameObject = undestroyableHolder;

                //login service
                var loginServiceHolder = new GameObject("JcLoginServiceWorker");
                loginServiceHolder.transform.SetParent(undestroyableHolder.transform);

                loginServiceHolder.AddComponent<JcLoginServiceWorker>();
			}

			return _gameObject;
		}
	}
}
