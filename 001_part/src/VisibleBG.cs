/*
 * Each click on this object's collider flips myCheck and deactivates or reactivates BG to match,
 * hiding it first while myCheck starts true.
 */
using UnityEngine;

public class VisibleBG : MonoBehaviour
{
    public bool myCheck = true;
    public GameObject BG;

    public bool OnMouseDown()
    {
        if (myCheck == true)
        {
            BG.SetActive(false);
            myCheck = false;

            return myCheck;
        }
        else if (myCheck == false)
        {
            BG.SetActive(true);
            myCheck = true;
        }

        return myCheck;
    }
}
