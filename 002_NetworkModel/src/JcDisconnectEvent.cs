/*
 * A UnityEvent that passes one bool to each listener. Being non-generic, it can be serialized by
 * Unity.
 */
using UnityEngine.Events;

public class JcDisconnectEvent : UnityEvent<bool>
{
}
