/*
 * Every frame, and once at Start, turns the object toward the first perspective camera found, then
 * turns it 180 degrees about its own up axis.
 */
using UnityEngine;

public class FaceOnCam : MonoBehaviour {

    void Start () { Update(); }

    void Update ()
    {
        Camera[] cameraList = Camera.allCameras;
        foreach (Camera cam in cameraList)
        {
            if (!cam.orthographic)
            {
                transform.LookAt(cam.transform);
                transform.Rotate(Vector3.up, 180);
                break;
            }
        }
    }
}
