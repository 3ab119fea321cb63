/*
 * On Start, detaches its GameObject from any parent so it becomes a scene root.
 */
using UnityEngine;

public class BeFree : MonoBehaviour
{
	private void Start()
	{
		base.transform.parent = null;
	}
}
