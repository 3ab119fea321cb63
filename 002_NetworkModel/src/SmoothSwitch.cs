using UnityEngine;

/// <summary>Marks the object a train jumper switches smoothly; looked up by TrainJumper.</summary>
public class SmoothSwitch : MonoBehaviour
{
}
