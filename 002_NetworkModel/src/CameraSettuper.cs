/*
 * Declares an empty MonoBehaviour that holds no fields and runs no code.
 */
using System;
using UnityEngine;
using Object = UnityEngine.Object;

public class CameraSettuper : MonoBehaviour
{
}
