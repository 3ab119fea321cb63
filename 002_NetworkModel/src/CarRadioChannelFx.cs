using UnityEngine;

/// <summary>
/// A beam linking two cars (the radio car and the car it talks to): stretched every frame from
/// source to destination along its z axis, and removed when either end is gone.
/// </summary>
public class CarRadioChannelFx : MonoBehaviour
{
    public GameObject source;
    public GameObject destination;
    /// <summary>Height of both ends above the cars' origins.</summary>
    public float height = 1.2f;

    private void LateUpdate()
    {
        if (source == null || destination == null)
        {
            Destroy(gameObject);
            return;
        }
        Vector3 from = source.transform.position + Vector3.up * height;
        Vector3 to = destination.transform.position + Vector3.up * height;
        Vector3 d = to - from;
        transform.position = from;
        if (d.sqrMagnitude > 1e-6f)
            transform.rotation = Quaternion.LookRotation(d);
        transform.localScale = new Vector3(1f, 1f, d.magnitude);
    }
}
