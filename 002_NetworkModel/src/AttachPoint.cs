/*
 * Registers named scene markers in a static name-to-Transform table and derives an angle from
 * where one marker sits horizontally among all of them. Each marker is shifted by its
 * displacement, scaled by screen aspect, and then added to the table in Awake. It is removed again
 * in OnDestroy; the table is dropped when the last marker goes and is rebuilt by the next Awake.
 * GetTransformByName and GetAngle only read the table, so they return null or 0 before any marker
 * has woken.
 */
using System.Collections.Generic;
using UnityEngine;

public class AttachPoint : MonoBehaviour
{
    /// <summary>
    /// Shared by every AttachPoint and keyed by GameObject name, so names must be unique; a second
    /// object with a name already taken logs an error and is neither moved nor registered.
    /// </summary>
    private static Dictionary<string, Transform> nameToTransform;

    public Vector3 displacement;

    /// <summary>
    /// Bounds of the angle GetAngle returns; they are static, so changing them affects every
    /// lookup.
    /// </summary>
    public static float minAngle = 70f;
    public static float maxAngle = 80f;

    private void Awake()
    {
        if (nameToTransform == null)
            nameToTransform = new Dictionary<string, Transform>();

        if (nameToTransform.ContainsKey(this.name))
        {
            Debug.LogError($"AttachPoint error! Game Object {this.name} already registered!");
            return;
        }

        var pos = transform.position;
        // The displacement is scaled by a factor that is 1 at an aspect ratio of 1.3333 or
        // narrower and falls to 0 at 1.7778, clamped at 0 beyond that. A 1024x768 screen gives
        // (1.7778 - 1.3333) / 0.4444 = 1 and the full offset, 1920x1080 gives 0, and 1600x1000
        // (1.6) gives about 0.4.
        pos += displacement * Mathf.Max(0, (1.7777778f - Mathf.Max((float) Screen.width / Screen.height, 1.33333334f))/(1.77777778f - 1.333333333f));
        transform.position = pos;

        nameToTransform.Add(this.name, this.transform);
    }

    private void OnDestroy()
    {
        if (nameToTransform != null)
        {
            nameToTransform.Remove(this.name);
        
            // Setting the table to null when it is empty lets the next Awake start a fresh
            // dictionary.
            if (nameToTransform.Count == 0)
                nameToTransform = null;
        }
    }

    public static Transform GetTransformByName(string nameTransform)
    {
        Transform transform = null;

        if (nameToTransform != null)
        {
            nameToTransform.TryGetValue(nameTransform, out transform);
        }
        
        return transform;
    }

    public static float GetAngle(string nameTS)
    {
        float angle = 0f;

        var ts = GetTransformByName(nameTS);
        if (ts != null)
        {
            // Scans every registered marker, the named one included, for the smallest and largest
            // x; 1000 and -1000 are starting values that positions inside that range replace.
            float minX = 1000;
            float maxX = -1000;

            foreach (var attachPoint in nameToTransform.Values)
            {
                minX = attachPoint.transform.position.x < minX ? attachPoint.transform.position.x : minX;
                maxX = attachPoint.transform.position.x > maxX ? attachPoint.transform.position.x : maxX;
            }

            if (ts.position.x > maxX)
            {
                angle = maxAngle;
            }
            else if (ts.position.x < minX)
            {
                angle = minAngle;
            }
            else
            {
                // Linear interpolation: with minAngle 70, maxAngle 80, markers spanning x from -2
                // to 2 and the named one at 0, the result is 70 + 10 * 2 / 4 = 75.
                angle = minAngle + (maxAngle - minAngle) * (ts.position.x - minX) / (maxX - minX);
            }
        }
        else
        {
            // An unknown name logs an error and returns the initial 0.
            Debug.LogError($"{nameTS} not found!");
        }

        return angle;
    }

    /// <summary>
    /// Editor gizmos: a magenta sphere at the marker and a black sphere at its position plus the
    /// unscaled displacement, joined by a line.
    /// </summary>
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.magenta;
        Gizmos.DrawSphere(transform.position, 0.025f);

        var endPos = transform.position;
        endPos += displacement;
        Gizmos.color = Color.black;
        Gizmos.DrawSphere(endPos, 0.01f);

        Gizmos.DrawLine(transform.position, endPos);
    }
}
