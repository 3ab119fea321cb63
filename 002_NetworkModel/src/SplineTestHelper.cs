/*
 * An editor gizmo tool for checking spline lookups and track switching around this object's
 * position. It snaps the object onto the owner spline and shows reachable tracks from TrackControl
 * up to two steps deep. It also compares the cached spline lookup with and without a position
 * hint.
 */
using UnityEngine;

public class SplineTestHelper : MonoBehaviour
{
    public TrackControl track;
    public CachedSpline owner;
    public CachedSpline spline;
    /// <summary>
    /// Holds the last hinted lookup and is passed back as the hint on the next draw.
    /// </summary>
    CachedSpline.SplinePosition pos;
    public GUIText distance;

    public int itersNum = 10;
    public int pointsToDraw = 10;

    public float currPoss;

    public bool drawCachedPoints;

    public float virtualSpeed = 50.0f;

    /// <summary>
    /// A track index of -1 gives 0. Otherwise the speed is divided by the track length, so
    /// virtualSpeed 50 on a track of length 200 gives 0.25.
    /// </summary>
    private float speed(int t)
    {
        if (t == -1)
        {
            return 0.0f;
        }

        return virtualSpeed / track.Track(t).Length;
    }

    void OnDrawGizmos()
    {
        if (spline == null)
        {
            return;
        }

        // Builds the cache before the cached lookups below.
        spline.CreateCache();

        if (owner != null)
        {
            CachedSpline.SplinePosition splinePosition = null;
            // The object is moved onto the owner spline, so every later query starts from a point
            // on it.
            transform.position = owner.GetPointOnSpline(transform.position, ref splinePosition);
            if (track)
            {
                var info = track.GetTrack(transform.position);
                var tracks = track.AvailableTracks(info._1, splinePosition.globalPosition, speed(info._1));
                
                foreach(var availableTrack in tracks)
                {
                    Gizmos.color = availableTrack.available ? Color.yellow : Color.gray;

                    Vector3 trackPos, trackTan;
                    float trackDist;
                    var tInfo = track.GetTrackInfo(transform.position, availableTrack.trackId, out trackDist, out trackPos, out trackTan);

                    Gizmos.DrawCube(trackPos, Vector3.one);
                    Gizmos.DrawLine(trackPos, transform.position);

                    // Tracks reachable from each available track are queried one level further,
                    // from that track's own spline position.
                    var chained = track.AvailableTracks(availableTrack.trackId, tInfo.globalPosition, speed(availableTrack.trackId));

                    foreach (var chainTrack in chained)
                    {
                        // The colour follows the first-level track's availability, not that of
                        // chainTrack.
                        Gizmos.color = availableTrack.available ? Color.green : Color.black;

                        track.GetTrackInfo(transform.position, chainTrack.trackId, out trackDist, out trackPos, out trackTan);

                        Gizmos.DrawCube(trackPos, Vector3.one * 0.5f);
                        Gizmos.DrawLine(trackPos, transform.position);
                    }

                }
            }
        }

        currPoss = spline.spline.GetClosestPointParam(transform.position, itersNum, 0.0f, 1.0f, 0.01f);
        var p = spline.spline.GetPositionOnSpline(currPoss);

        Vector3 pos2, tan;
        float dist;
        // This lookup is given the previous result as a hint; the one below starts without one.
        pos = spline.GetPositionOnSpline(transform.position, out dist, out pos2, out tan, pos);

        Vector3 pos3, tan3;
        float dist3;
        var newpos = spline.GetPositionOnSpline(transform.position, out dist3, out pos3, out tan3);

        if (drawCachedPoints)
        {
            DrawCachedPoints(newpos.globalPosition);
        }

        Gizmos.color = Color.blue;
        Gizmos.DrawSphere(transform.position, 0.5f);
        Gizmos.DrawLine(p, transform.position);
        // Green means the hinted and unhinted lookups agree. Otherwise red marks the hinted point
        // and cyan the unhinted one.
        if (newpos.Equals(pos))
        {
            Gizmos.color = Color.green;
            Gizmos.DrawLine(transform.position, pos2);
            Gizmos.DrawSphere(pos2, 0.5f);
        }
        else
        {
            Gizmos.color = Color.red;
            Gizmos.DrawLine(transform.position, pos2);
            Gizmos.DrawSphere(pos2, 0.5f);

            Gizmos.color = Color.cyan;
            Gizmos.DrawLine(transform.position, pos3);
            Gizmos.DrawSphere(pos3, 0.5f);
        }

        if (distance)
        {
            // Shows the distance from the hinted lookup.
            distance.text = dist.ToString();
        }
    }

    /// <summary>
    /// Maps currPoss to a point index by its fraction through the part. In a part from 0.2 to 0.4
    /// with 100 points, 0.3 gives index 50, and with pointsToDraw 10 indices 45 to 54 are drawn,
    /// each one bounds-checked.
    /// </summary>
    void DrawCachedPoints(float currPoss)
    {
        Gizmos.color = Color.yellow;
        foreach (var part in spline.parts)
        {
            if (part.SegmentStart <= currPoss && currPoss <= part.SegmentEnd)
            {
                var i = (int)((currPoss - part.SegmentStart) / (part.SegmentEnd - part.SegmentStart) * part.points.Length);
                for (int j = -pointsToDraw / 2; j < pointsToDraw / 2; ++j)
                {
                    if (0 <= i + j && i + j < part.points.Length)
                    {
                        Gizmos.DrawSphere(part.points[i + j].p, 0.5f);
                    }
                }
            }
        }
    }
}
