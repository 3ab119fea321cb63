/*
 * A UnityEvent with no arguments. Being non-generic, it can be serialized by Unity.
 */
using UnityEngine.Events;

public class JcAccountConfirmedEvent : UnityEvent
{
}
