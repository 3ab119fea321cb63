/*
 * Draws editor gizmos for a root point and two points linked to it. It also writes two numbers to
 * optional text labels: ObjectExtensions.PseudoScalarXZNorm of the two offsets from the root, and
 * the dot product of two unit directions.
 */
using UnityEngine;

public class PseudoScalarTest : MonoBehaviour
{
    public Transform root;
    public Transform p1;
    public Transform p2;

    public GUIText text;
    public GUIText scalar;

    void OnDrawGizmos()
    {
        if (root == null || p1 == null || p2 == null)
        {
            return;
        }

        // The sphere radius is one twentieth of the longer arm, so the markers scale with the
        // layout; arms of 10 and 40 give a radius of 2.
        var scale = Mathf.Max((root.position - p1.position).magnitude, (root.position - p2.position).magnitude) / 20.0f;
        Gizmos.color = Color.green;
        Gizmos.DrawSphere(root.position, scale);
        Gizmos.DrawLine(root.position, p1.position);
        Gizmos.DrawLine(root.position, p2.position);

        Gizmos.color = Color.red;
        Gizmos.DrawSphere(p1.position, scale);
        Gizmos.color = Color.yellow;

        Gizmos.DrawSphere(p2.position, scale);

        if(text != null)
        {
            text.text = 
            ObjectExtensions.PseudoScalarXZNorm
                (p1.position - root.position, 
                 p2.position - root.position).ToString();
        }

        if(scalar != null)
        {
            // The first vector points from p1 into the root and the second from the root out to
            // p2, so a straight path p1, root, p2 shows 1 and a full turn back shows -1.
            scalar.text = Vector3.Dot((root.position - p1.position).normalized, (p2.position - root.position).normalized).ToString();
        }
    }
}
