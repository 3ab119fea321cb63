using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Makes an object follow the pointer while the press that started the drag is held; when it is let go,
/// onRelease runs once (the object is then where it was dropped).
/// </summary>
public class DragElement : MonoBehaviour
{
    public List<EventDelegate> onRelease = new List<EventDelegate>();

    private bool _released;

    private void Update()
    {
        if (_released)
            return;

        bool held = Input.GetMouseButton(0) || Input.touchCount > 0;
        var cam = UICamera.currentCamera;
        if (held && cam != null)
        {
            Vector3 world = cam.ScreenToWorldPoint(Input.mousePosition);
            world.z = transform.position.z;
            transform.position = world;
        }

        if (!held)
        {
            _released = true;
            EventDelegate.Execute(onRelease);
        }
    }
}
