/*
 * Recursively activates or deactivates this object and every descendant whose name contains the
 * string anywhere, not only at the end, and keeps descending below objects it switches off.
 */
using UnityEngine;

[ExecuteInEditMode]
public class LowHighRemover : MonoBehaviour
{
	// Use this for initialization
	void Start()
	{
		if (!Application.isPlaying)
		{
			return;
		}
	}

	public void setAllObjectsWithSuffix(string suffix, bool enabled)
	{
		_setAllObjectsWithSuffix(gameObject, suffix, enabled);
	}

	static void _setAllObjectsWithSuffix(GameObject parent, string suffix, bool enabled)
	{
		if (parent.name.Contains(suffix))
		{
			parent.SetActive(enabled);
		}
		foreach (Transform child in parent.transform)
		{
			_setAllObjectsWithSuffix(child.gameObject, suffix, enabled);
		}
	}
}
