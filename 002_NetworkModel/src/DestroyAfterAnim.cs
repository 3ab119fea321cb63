/*
 * Plays the object's Animation component on start, then destroys the whole object once that
 * animation stops playing.
 */
using UnityEngine;

public class DestroyAfterAnim : MonoBehaviour
{
    private Animation _animation;

    void Awake()
    {
        _animation = GetComponent<Animation>();
    }

    private void Start()
    {
        if (_animation)
        {
            _animation.Play();
        }
    }

    private void Update()
    {
        // Objects without an Animation component are never destroyed here.
        if (_animation != null && !_animation.isPlaying)
        {
            DestroyImmediate(gameObject);
        }
    }
}
