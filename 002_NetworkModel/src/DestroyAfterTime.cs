/*
 * Adds frame time every Update and destroys its own GameObject at once when elapsed reaches time.
 */
using UnityEngine;

public class DestroyAfterTime : MonoBehaviour
{
    private float elapsed = 0;

    public float time = 1;


	void Update ()
    {
        elapsed += Time.deltaTime;

        if (elapsed >= time)
        {
            DestroyImmediate(gameObject);
        }
	}
}
