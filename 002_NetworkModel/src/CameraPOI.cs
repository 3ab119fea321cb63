/*
 * Empty marker component; QteAction uses its transform as the camera point of interest for a
 * quick-time event.
 */
using UnityEngine;

public class CameraPOI : MonoBehaviour {
}
