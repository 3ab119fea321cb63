/*
 * On start, activates a random min(objectsToActivate, childCount) of this object's children and
 * deactivates the rest.
 */
using UnityEngine;
using System.Collections.Generic;

public class RandomObjectActivation : MonoBehaviour {

	public int objectsToActivate = 1;
	
	// Use this for initialization
	void Start () {
		List<int> list = new List<int>();
		for ( int i = 0; i < transform.childCount; i++)
			list.Add( i );

		HashSet<int> activeSet = new HashSet<int>();
		for ( int i = 0; i < Mathf.Min(objectsToActivate, transform.childCount); i++)
		{
			int k = Random.Range( 0, list.Count );
			activeSet.Add(list[k]);
			// Swap-remove drops the picked index so no child is picked twice; for example, picking
			// 1 from [0,1,2,3] leaves [0,3,2].
			list[k] = list[list.Count - 1];
			list.RemoveAt(list.Count - 1);
		}

		for ( int i = 0; i < transform.childCount; i++)
		{
			var child = transform.GetChild(i);
			child.gameObject.SetActive( activeSet.Contains(i) );
		}
	}
}
