/*
 * Keeps this object's distance to the finish and its race progress for each track of TrackControl.
 * Both are recomputed only after the object moves, and it is optionally kept snapped onto an owner
 * spline.
 */
using System.Collections.Generic;
using UnityEngine;


public class TrackProgressHelper : MonoBehaviour
{
    public List<float> distance;
    public List<float> progress;

    public TrackControl tracks;
    public CachedSpline owner;

    CachedSpline.SplinePosition prev;
    Vector3 processed;

    void Start()
    {
        tracks = TrackControl.Instance;
        distance = new List<float>();
        progress = new List<float>();
        for (int i=0; i<tracks.tracks.Length; i++)
        {
            distance.Add(0f);
            progress.Add(0f);
        }
    }

    void Update()
    {
        // Skips work while Distance2 to the last processed position is below 1.
        if (transform.position.Distance2(processed) < 1)
            return;
        if(owner!=null)
            transform.position = owner.GetPointOnSpline(transform.position, ref prev);
        for (int i = 0; i < tracks.TracksNum; i++)
        {
            var pos = tracks.GetPositionOnTrack(transform.position, i);
            distance[i] = tracks.DistanceToFinish(i, pos.globalPosition);
            progress[i] = tracks.GetProgress(i, pos.globalPosition);
        }

        processed = transform.position;
    }
}
