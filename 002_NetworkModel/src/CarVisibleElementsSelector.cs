/*
 * Removes child objects tied to a race type when it wakes. In drag races it removes objects tagged
 * for slalom, and in slalom, tutorial and custom races it removes those tagged for drag. Other
 * race types, or missing settings or level data, remove nothing.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CarVisibleElementsSelector : MonoBehaviour
{
	private void Awake()
	{
		List<GameObject>  objects = new List<GameObject>();

		if (Settings.Instance != null && Settings.Instance.levelData != null)
		{
			switch (Settings.Instance.levelData.raceType)
			{
				case LevelData.RaceType.Drag:
				{
					CollectObjectsWithSuffix(objects, transform, "_slalom");
				}
				break;

				case LevelData.RaceType.Custom:
				{
					CollectObjectsWithSuffix(objects, transform, "_drag", "vfxnitro_");
				}
				break;

				case LevelData.RaceType.Slalom:
				case LevelData.RaceType.Tutorial:
				{
					CollectObjectsWithSuffix(objects, transform, "_drag");
				}
				break;

			}
		}

		// Destruction waits until collection is done, so the hierarchy is not changed while it is
		// being walked.
		foreach ( var obj in objects )
		{
			GameObject.DestroyImmediate(obj);
		}
	}

	/// <summary>
	/// A child whose name contains the text anywhere is taken along with its whole subtree, and its
	/// descendants are not searched.
	/// </summary>
	private void CollectObjectsWithSuffix(List<GameObject> list, Transform parent, string suffix)
	{
		foreach ( Transform child in parent )
		{
			if ( child.gameObject.name.Contains(suffix) )
			{
				list.Add(child.gameObject);
			}
			else
			{
				CollectObjectsWithSuffix(list, child, suffix);
			}
		}
	}

	private void CollectObjectsWithSuffix(List<GameObject> list, Transform parent, string suffix, string exclude)
	{
		foreach ( Transform child in parent )
		{
			// Children whose names start with the excluded prefix are skipped together with their
			// subtrees, so they and everything under them are kept.
			if (child.gameObject.name.StartsWith(exclude))
			{
				continue;
			}

			if ( child.gameObject.name.Contains(suffix) )
			{
				list.Add(child.gameObject);
			}
			else
			{
				CollectObjectsWithSuffix(list, child, suffix, exclude);
			}
		}
	}
}
