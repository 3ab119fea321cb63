/*
 * Loads the configured next scene, "Start" by default, as soon as the object starts.
 */
using UnityEngine;

public class Intro : MonoBehaviour
{
    [SerializeField]
    string nextScene = "Start";

    private void Awake()
    {
    }

    private void Start()
    {
        ActionButton.LoadScene(nextScene);
    }
}
