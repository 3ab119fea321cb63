/*
 * Enables and plays the assigned AudioSource once, at the end of the first frame in which a source
 * is set and playOnStart is true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SimpleMusic : MonoBehaviour
{

    public AudioSource source;
    private bool started = false;
    public bool playOnStart = true;

    private void Update()
    {
        if (source != null && playOnStart && !started)
        {
            // Set before the coroutine starts, so Update launches it only once.
            started = true;
            StartCoroutine(StartMusic());
        }
    }

    IEnumerator StartMusic()
    {
        yield return new WaitForEndOfFrame();
        source.enabled = true;
        source.Play();
    }
}
