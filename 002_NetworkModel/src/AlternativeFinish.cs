/*
 * Marks stretches of tracks as alternative finishes and tells whether a position on a track lies
 * in one. Start builds a table with one entry per track of TrackControl.Instance. For each
 * configured finish, it projects the finish transform onto every listed spline and stores a
 * position range with a pass or fail result. Finished and PredictFinish then read that table by
 * track index.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AlternativeFinish : MonoBehaviour
{
    [Serializable]
    public class FinishInfo
    {
        public Transform finish;
        public List<CachedSpline> okFinish;
        public List<CachedSpline> failFinish;
    }

    struct TrackInfo
    {
        internal bool settuped;
        internal float from;
        internal float to;
        internal bool result;
    }

    TrackInfo[] tracks;
    public List<FinishInfo> finishes;

    /// <summary>
    /// The first call for a track wins. The okFinish splines of a finish are set before its
    /// failFinish ones, and earlier finishes are set before later ones.
    /// </summary>
    void Set(Transform point, TrackControl control, CachedSpline track, bool status)
    {
        int trackId = control.FindTrack(track);
        if (trackId == -1)
            return;

        if (tracks[trackId].settuped)
        {
            Debug.Log("Track " + track.name + "already settuped");
            return;
        }

        var splinePoint = track.GetPositionOnSpline(point.position);

        tracks[trackId].settuped = true;
        tracks[trackId].result = status;
        // A forward run covers from the finish point up to 1, and any other direction covers 0 up
        // to it. For example, a point at 0.8 gives 0.8..1 forward and 0..0.8 otherwise.
        if (control.Direction == TrackDirection.FORWARD)
        {
            tracks[trackId].from = splinePoint.globalPosition;
            tracks[trackId].to = 1f;
        }
        else
        {
            tracks[trackId].from = 0f;
            tracks[trackId].to = splinePoint.globalPosition;
        }
    }

    void Start()
    {
        TrackControl control = TrackControl.Instance;

        tracks = new TrackInfo[control.tracks.Length];
        foreach (var finish in finishes)
        {
            foreach (var f in finish.okFinish)
                Set(finish.finish, control, f, true);

            foreach (var f in finish.failFinish)
                Set(finish.finish, control, f, false);
        }
    }

    public bool Finished(int track, float position, out bool succedded)
    {
        succedded = false;
        if (track == -1 || !tracks[track].settuped)
            return false;

        // The result is reported even when the position is outside the range.
        succedded = tracks[track].result;
        return tracks[track].from <= position && position <= tracks[track].to;
    }

    public bool PredictFinish(int track, float position, out bool succedded, out float distance)
    {
        distance = 0f;
        succedded = false;
        if (track == -1 || !tracks[track].settuped)
            return false;

        succedded = tracks[track].result;
        // This is the distance to the nearer bound: from 0.8, to 1 and position 0.5 give 0.3. The
        // method returns true whenever the track has a finish, even inside the range.
        distance = Mathf.Min(Mathf.Abs(tracks[track].from-position), Mathf.Abs(position - tracks[track].to));
        return true;
    }

}
