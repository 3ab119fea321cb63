/*
 * Counts delay down each frame. When it reaches zero, it sets every listed object active or
 * inactive to match state, then deactivates its own object so it fires only once.
 */
using System.Collections.Generic;

using UnityEngine;

public class GameObjectActivator : MonoBehaviour
{
    public List<GameObject> objects;
    public float delay;
    public bool state = true;

    void Update()
    {
        delay -= Time.deltaTime;
        if (delay <= 0)
        {
            foreach (var obj in objects)
            {
                obj.SetActive(state);
            }
            gameObject.SetActive(false);
        }
    }
}
