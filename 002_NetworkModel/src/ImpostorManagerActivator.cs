using UnityEngine;

/// <summary>
/// Turns impostors off on scenes containing this component. Requires the ImpostorManager instance
/// to exist before this Start runs.
/// </summary>
public class ImpostorManagerActivator : MonoBehaviour {
	// Use this for initialization
    void Start () 
    {
        ImpostorManager.Instance.Disable();  
	}
}
