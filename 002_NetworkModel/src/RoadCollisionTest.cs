/*
 * Runs in the editor too, casting a 10-unit ray straight down from the object and recording the
 * hit point and collider object, which is drawn as a blue sphere gizmo.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class RoadCollisionTest: MonoBehaviour
{
	public List<int> layers = new List<int>() {9, 10};
	public GameObject collided;
	Vector3 collisionAt;
	bool collisionWas;
	Vector3 prev = Vector3.zero;

	void Update()
	{
		if(transform.position.Distance2(prev)<0.01f) return;

		// Builds a layer mask from layer indexes: the default {9, 10} gives 1<<9 | 1<<10 = 1536.
		int mask=0;
		foreach(int i in layers)
		{
			mask |= (1 << i);
		}

		// An empty list leaves the mask at 0, so the unmasked overload is used, which tests the
		// default raycast layers.
		if(mask!=0)
		{
			RaycastHit hit;
			collisionWas = Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, 10, mask);
			// On a miss, collided and collisionAt keep their last values; only the gizmo is
			// hidden.
			if(collisionWas)
			{
				collisionAt = hit.point;
				collided = hit.collider.gameObject;
			}
		}else
		{
			RaycastHit hit;
			collisionWas = Physics.Raycast(new Ray(transform.position, -Vector3.up), out hit, 10);
			if(collisionWas)
			{
				collisionAt = hit.point;
				collided = hit.collider.gameObject;
			}
		}
	}

	void OnDrawGizmos()
	{
		if(collisionWas)
		{
			Gizmos.color = Color.blue;
			Gizmos.DrawSphere(collisionAt, 0.3f);
		}
	}
}
