// Stand-in for the NGUI toolkit: NGUITools — helpers for children, activity, visibility, cameras and UI sounds.
using UnityEngine;

public static class NGUITools
{
	/// <summary>Instantiates prefab under parent with a reset local transform and the parent's layer.</summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	public static void SetActive(GameObject go, bool state)
	{
		if (go != null) go.SetActive(state);
	}

	public static bool GetActive(Behaviour mb) { return mb != null && mb.enabled && mb.gameObject.activeInHierarchy; }

	public static bool GetActive(GameObject go) { return go != null && go.activeInHierarchy; }

	/// <summary>Active, its own widget (if any) enabled and shown, and no widget or panel from it up to the root fully transparent.</summary>
	public static bool IsVisibleWidget(GameObject go)
	{
		if (go == null || !go.activeInHierarchy) return false;
		UIWidget w = go.GetComponent<UIWidget>();
		if (w != null && (!w.enabled || !w.isVisible)) return false;
		for (Transform t = go.transform; t != null; t = t.parent)
			foreach (UIRect r in t.GetComponents<UIRect>())
				if (r.enabled && r.alpha < 0.001f) return false;
		return true;
	}

	/// <summary>The camera that draws the given layer, preferring UI cameras.</summary>
	public static Camera FindCameraForLayer(int layer)
	{
		int mask = 1 << layer;
		foreach (UICamera uc in Object.FindObjectsOfType<UICamera>())
		{
			Camera c = uc.cachedCamera;
			if (c != null && (c.cullingMask & mask) != 0) return c;
		}
		foreach (Camera c in Object.FindObjectsOfType<Camera>())
			if ((c.cullingMask & mask) != 0) return c;
		return null;
	}

	/// <summary>Plays the clip once through an audio source on the listener's object.</summary>
	public static AudioSource PlaySound(AudioClip clip, float volume = 1f, float pitch = 1f)
	{
		if (clip == null || volume < 0.01f) return null;
		AudioListener listener = Object.FindObjectOfType<AudioListener>();
		if (listener == null) return null;
		AudioSource source = listener.GetComponent<AudioSource>();
		if (source == null) source = listener.gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.volume = volume;
		source.pitch = pitch;
		source.Play();
		return source;
	}
}
