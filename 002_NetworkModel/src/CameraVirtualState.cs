/*
 * Component holding a single public virtualState flag for other code to read or set.
 */
using UnityEngine;

public class CameraVirtualState : MonoBehaviour
{
	public bool virtualState;
}
