/*
 * Runs the assigned action, if one is set, when this component is destroyed.
 */
using UnityEngine;

public class OnLateDestroy : MonoBehaviour
{
    public delegate void OnDestroyAction();
    public OnDestroyAction action;

    private void OnDestroy()
    {
        if (action != null)
            action();
    }
}
