/*
 * Snaps this object onto the given spline every frame, in edit mode too. It keeps the nearest
 * point and tangent in fields, and the gizmo draws them as a cyan cube with a line to a blue
 * sphere.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SplineInfoDrawer : MonoBehaviour
{
    public CachedSpline spline;
    public Vector3 position;
    public Vector3 tan;

    // Use this for initialization
    void Start ()
    {
    }
	
	// Update is called once per frame
	void Update ()
    {
        if (!spline)
        {
            return;
        }

        float normalizedPosition;
        // The projected point replaces the object's own position, so dragging it in the editor
        // makes it slide along the spline.
        spline.GetPositionOnSpline(transform.position, out normalizedPosition, out position, out tan);
        transform.position = position;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.cyan;
        Gizmos.DrawCube(position, Vector3.one * 1.0f);
        Gizmos.DrawLine(position, position + tan);
        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(position + tan, 0.5f);
    }
}
