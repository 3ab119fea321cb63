/*
 * Clicking this object's collider alternately stops and replays the Animation on camAnim's
 * GameObject, with myCheck tracking which action comes next.
 */
using UnityEngine;

public class StopCAM : MonoBehaviour
{
    public bool myCheck = true;
    public Animation camAnim;

    public bool OnMouseDown()
    {
        if (myCheck == true)
        {
            camAnim.GetComponent<Animation>().Stop();
            myCheck = false;

            return myCheck;
        }
        else
        {
            camAnim.GetComponent<Animation>().Play();
            myCheck = true;

            return myCheck;
        }
    }
}
