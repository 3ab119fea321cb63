/*
 * Keeps the race's parallel spline tracks and answers lane questions for cars: which track a point
 * belongs to, how far it is to the finish, which neighbouring tracks can be switched to, and where
 * a lane switch is forced. InitRaceDistance is the entry point. It places the end marker, calls
 * BuildJoints, builds the rearrange tables from objects passed to Register, lets TrackProgress
 * build its distances, and then finds start points, main tracks, race length and direction.
 * DistanceToFinish, AvailableTracks, CheckForRearrange and the tangent helpers read what that call
 * builds, so it must run before them.
 */
using UnityEngine;
using dependency;
using System.Collections.Generic;
using System;

/// <summary>
/// Scene singleton; positions along a track are CachedSpline parameters, and every per-track array
/// below uses the same index as tracks.
/// </summary>
public class TrackControl : MonoBehaviour {
    //as TrackControl used as singleton for any events generated before initialisation of this object
    // For example - start marker use this in start.
    public static TrackControl Instance {
        get;
        private set;
    }

    /// <summary>
    /// Stored per track in tracksSurface and turned into a surface effect by TrackEffect.
    /// </summary>
    public enum TrackSurface {
      Asphalt = 0,
      Sand = 1,
      Gravel = 2,
      Metal = 3
    }

    /// <summary>
    /// The index of a spline in this array is the track id used by joints, breaks, rearranges,
    /// start points and progress queries.
    /// </summary>
    public CachedSpline[] tracks;
    /// <summary>
    /// Searched only by the traffic variants of the lookups; Awake replaces null with an empty
    /// array so those loops run zero times.
    /// </summary>
    public CachedSpline[] trafficTracks;
    /// <summary>
    /// May be shorter than tracks; InitRaceDistance() pads it, and padded entries get the enum
    /// default, Asphalt.
    /// </summary>
    public TrackSurface[] tracksSurface;
    /// <summary>
    /// Recomputed in InitRaceDistance when null or not the same length as tracks; only main tracks
    /// add to race length and direction.
    /// </summary>
    public bool[] isMain;

    /// <summary>
    /// One start position per track, found by projecting that track's start marker; filled by
    /// InitRaceDistance.
    /// </summary>
    private CachedSpline.SplinePosition[] startPoints;
    /// <summary>
    /// World position of the end marker, read after any drag-distance shift and passed to
    /// TrackProgress.BuildProgress.
    /// </summary>
    private Vector3 endPosition;

    /// <summary>
    /// Radius used by GetTrack*: a point farther than this from every track gets track -1, and the
    /// current track is kept while it is within half of it.
    /// </summary>
    public float maxDistToTrack = 4f;
    private TrackDirection direction;
    /// <summary>
    /// Holds the raw value DistanceByRange gave for the last main track, not just its sign;
    /// tangents from the GetTrack* helpers are scaled by it, and it stays 0 when no main track
    /// reports a distance.
    /// </summary>
    private float directionMul;

    public TrackDirection Direction => direction;
    public float DirectionMul {
      get { return directionMul; }
    }

    public TrackEffects trackEffects;

    /// <summary>
    /// Container of all obstacles on track. Used to predict and find tracks ejections. The one registered as
    /// "TrackObstacles" replaces the one set here; a track with neither has no obstacles.
    /// </summary>
    public GameObject obstaclesRoot;

    /// <summary>
    /// Supplies distance-to-finish per track and parameter; the dependency overload of
    /// InitRaceDistance replaces it with the instance it is given.
    /// </summary>
    TrackProgress progress;

    /// <summary>
    /// Fills the collaborators through the dependency resolver; TrackProgress is looked up with
    /// false as the last argument, as are the markers in InitRaceDistance.
    /// </summary>
    void ResolveDependencies () {
      trackEffects = this.ResolveType<TrackEffects> ();
      obstaclesRoot = this.ResolveTypeDef<GameObject>(obstaclesRoot, "TrackObstacles");

      progress = this.ResolveType<TrackProgress>(string.Empty, false);
    }

    void Awake () {
      // Set in Awake so objects whose Start runs before this one's can already reach it.
      Instance = this;

      if (trafficTracks == null) trafficTracks = new CachedSpline[0];
    }

    /// <summary>
    /// Only queues the object; rearranges registered after InitRaceDistance has built its tables
    /// are not used until it runs again.
    /// </summary>
    public void Register (Rearrange r) {
      if (r.trackProgress) {
        if (r.mode == Rearrange.Mode.Auto) {
          // Auto mode asks progress.Distance for both points, but progress rearranges are built
          // before progress.BuildProgress runs in InitRaceDistance.
          Debug.LogError("Invalid mode for progress rearrange, use FromTo or ToFrom.");
          return;
        }
        progressRearrange.Add (r);
      } else {
        rearrange.Add (r);
      }
    }

    void OnDestroy () {
      Instance = null;
    }

    void Start () {
      float raceDist = -1;
      // A negative raceLength means InitRaceDistance has not run yet; once it runs, raceLength is
      // 0 or more, so an earlier explicit call makes Start skip this.
      if (Settings.Instance.levelData != null && raceLength < 0f) {
        if (Settings.Instance.levelData.raceType == LevelData.RaceType.Drag) {
          // For drag races the length comes from the shared distance table, and InitRaceDistance
          // moves the end marker to it; other race types pass -1 and keep the marker where it is.
          raceDist = Opponents.Distance.Lengths[(int)Settings.Instance.levelData.dragDistance];
        }
        InitRaceDistance (raceDist);
        if (Settings.Instance.levelData.raceType == LevelData.RaceType.Slalom) {
          CheckRaceDistance ();
        }
      }
    }

    /// <summary>
    /// Rearrange objects from Register, split by their trackProgress flag; BuildRearranges turns
    /// each list into per-track tables.
    /// </summary>
    List<Rearrange> rearrange = new List<Rearrange> ();
    List<Rearrange> progressRearrange = new List<Rearrange> ();

    /// <summary>
    /// Returns one list per source track (null where a track has none), each sorted by zone start.
    /// Pairs whose splines are the same or are not in tracks are dropped, and so are Auto pairs
    /// whose distances progress cannot give.
    /// </summary>
    List<RearrangeInfo>[] BuildRearranges (List<Rearrange> rearrangesObjects) {
      var rearranges = new List<RearrangeInfo>[tracks.Length];
      foreach (var rr in rearrangesObjects) {
        var idFrom = FindTrack (rr.from);
        var idTo = FindTrack (rr.to);
        if (idFrom == idTo || idFrom == -1 || idTo == -1)
          continue;

        float posFrom, posTo;
        bool from_ok, to_ok;
        // Auto compares the real distances to finish of both points; FromTo and ToFrom fix the
        // answer with constants 1/0 so that the comparison below picks the direction.
        if (rr.mode == Rearrange.Mode.Auto) {
          from_ok = progress.Distance (idFrom, rr.Point (rr.from), directionMul, out posFrom);
          to_ok = progress.Distance (idTo, rr.Point (rr.to), directionMul, out posTo);
        } else if (rr.mode == Rearrange.Mode.FromTo) {
          posFrom = 1f;
          posTo = 0f;
          from_ok = to_ok = true;
        } else {
          posFrom = 0f;
          posTo = 1f;
          from_ok = to_ok = true;
        }
        
        if (!from_ok || !to_ok) {
          Debug.Log ("Unable setup rearrange from " + rr.gameObject.name);
          continue;
        }

        var rinfo = new RearrangeInfo ();
        rinfo.bySelfPos = rr.byCarPosition;
        // The side with the larger distance to finish is farther back, so the switch is stored as
        // leaving that track toward the other one.
        if (posFrom > posTo) {
          rinfo.from = idFrom;
          rinfo.to = idTo;

          // Activation distance is converted to a spline parameter and centred on the entry point:
          // 20 units on a 400-unit track gives 0.05, so an entry at 0.30 gives a zone of 0.275 to
          // 0.325.
          var splineProgress = rr.activationDistance / tracks[idFrom].Length;
          rinfo.fromParam = rr.Point (rr.from);
          rinfo.toParam = rr.Point (rr.to);
          rinfo.zoneStart = rinfo.fromParam - splineProgress * 0.5f;
          rinfo.zoneEnd = rinfo.zoneStart + splineProgress;
        } else {
          rinfo.from = idTo;
          rinfo.to = idFrom;

          var splineProgress = rr.activationDistance / tracks[idTo].Length;
          rinfo.fromParam = rr.Point (rr.to);
          rinfo.toParam = rr.Point (rr.from);
          rinfo.zoneStart = rinfo.fromParam - splineProgress * 0.5f;
          rinfo.zoneEnd = rinfo.zoneStart + splineProgress;
        }

        // Lists are created only for tracks that receive an entry, which is why CheckForRearrange
        // tests for null.
        if (rearranges[rinfo.from] == null) {
          rearranges[rinfo.from] = new List<RearrangeInfo>();
        }
        rearranges[rinfo.from].Add(rinfo);
      }

      foreach (var rr in rearranges) {
        if (rr != null) {
          // The difference is scaled by 1000 and cast to int, so zone starts less than 0.001 apart
          // compare as equal and keep no guaranteed order.
          rr.Sort((t1, t2) => { return (int)((t1.zoneStart - t2.zoneStart) * 1000f); });
        }
      }
      return rearranges;
    }

    /// <summary>
    /// One directed lane switch: a car on track from inside the zoneStart to zoneEnd span is sent
    /// to track to at toParam; bySelfPos changes the window CheckForRearrange tests.
    /// </summary>
    public struct RearrangeInfo {
      public int from;
      public int to;
      public float zoneStart;
      public float zoneEnd;
      public float fromParam;
      public float toParam;
      public bool bySelfPos;
    }

    /// <summary>
    /// Built by InitRaceDistance; until then CheckForRearrange has no table to index.
    /// </summary>
    List<RearrangeInfo>[] trackRearranges;
    List<RearrangeInfo>[] progressRearranges;

    /// <summary>
    /// Returns the target track of the first zone (in zoneStart order) that the travelled span
    /// pFrom..pTo touches, and its entry parameter in shiftedTo; returns -1 with shiftedTo 0 when
    /// nothing matches.
    /// </summary>
    public int CheckForRearrange (int desiredTrack, float pFrom, float pTo, out float shiftedTo, bool progress = false) {
      var rr = progress ? progressRearranges : trackRearranges;
      shiftedTo = 0f;
      if (rr[desiredTrack] == null) {
        return -1;
      }
      // The span is made ascending so movement in either direction is tested the same way.
      if (pTo < pFrom) {
        var tmp = pTo;
        pTo = pFrom;
        pFrom = tmp;
      }

      foreach (var r in rr[desiredTrack]) {
        float from = pFrom;
        float to = pTo;
        if (r.bySelfPos) {
          // With bySelfPos the window becomes the equal-length span behind pFrom: pFrom 0.2 and
          // pTo 0.3 give 0.1 to 0.2.
          from = pFrom - (pTo - pFrom);
          to = pFrom;
        }
        // Matches when the zone starts inside the window or the window starts inside the zone. For
        // window 0.2 to 0.3 and zone 0.25 to 0.35 the first test hits; the window 0.1 to 0.2
        // misses both.
        if (from <= r.zoneStart && r.zoneStart <= to || r.zoneStart <= from && from <= r.zoneEnd) {
          shiftedTo = r.toParam;
          return r.to;
        }
      }
      return -1;
    }

    public TrackEffects.SurfaceEffect TrackEffect (int i) {
      // A negative id, as GetTrack returns for a point near no track, gives no effect.
      if (i < 0) return null;
      return trackEffects.Get (tracksSurface[i]);
    }

    public CachedSpline Track (int n) { return tracks[n]; }
    public CachedSpline TrafficTrack (int n) { return trafficTracks[n]; }

    public int TracksNum {
      get {
        return tracks.Length;
      }
    }

    public int TrafficTracksNum {
      get {
        return trafficTracks.Length;
      }
    }

    public CachedSpline.SplinePosition StartPosition (int track) { return startPoints[track]; }

    public int FindTrack (CachedSpline spl) { return FindTrack_Impl (spl, tracks); }
    public int FindTrafficTrack (CachedSpline spl) { return FindTrack_Impl (spl, trafficTracks); }
    /// <summary>
    /// Scans from the last element down, so the highest index wins if a spline appears twice; -1
    /// when absent.
    /// </summary>
    static int FindTrack_Impl (CachedSpline spl, CachedSpline[] splines) {
      for (var i = splines.Length; i > 0; i--)
        if (splines[i - 1] == spl) return i - 1;
      return -1;
    }

    /// <summary>
    /// Negative until InitRaceDistance runs; it then holds the longest distance to finish among
    /// main start points and is the denominator of GetProgress.
    /// </summary>
    float raceLength = -1;
    /// <summary>
    /// Resolves collaborators and markers before delegating, then makes sure tracksSurface covers
    /// every track and that a TrackEffects component exists for TrackEffect.
    /// </summary>
    public void InitRaceDistance (float dist = -1f) {
      ResolveDependencies ();
      var gstart = this.ResolveType<StartMarker>(string.Empty, false);
      var gend = this.ResolveType<EndMarker>(string.Empty, false);

      InitRaceDistance(gstart, gend, progress, dist);

      // Existing surfaces are copied at the same indices; tracks beyond them get Asphalt.
      if (tracksSurface.Length < tracks.Length) {
        var replace = new TrackSurface[tracks.Length];
        if (tracksSurface != null) {
          for (int i = 0; i < tracksSurface.Length; i++)
            replace[i] = tracksSurface[i];
        }
        tracksSurface = replace;
      }
      if (trackEffects == null) {
        trackEffects = gameObject.AddComponent<TrackEffects>();
      }
    }

    /// <summary>
    /// Order matters: joints and breaks first, then progress rearranges, then
    /// progress.BuildProgress, then track rearranges (Auto entries need the progress distances),
    /// and last the start points, which need progress.DistanceByRange.
    /// </summary>
    public void InitRaceDistance (StartMarker gstart, EndMarker gend, TrackProgress progressIn, float dist = -1f) {
      progress = progressIn;
      // Only the end marker's local x is moved, so the finish sits dist units along its parent's x
      // axis.
      if (dist > 0) {
        var pos = gend.transform.localPosition;
        pos.x = dist;
        gend.transform.localPosition = pos;
      }
      endPosition = gend.transform.position;

      BuildJoints();

      progressRearranges = BuildRearranges (progressRearrange);
      progress.BuildProgress(endPosition, this, true);

      trackRearranges = BuildRearranges (rearrange);
      raceLength = 0f;

      // Despite the name, true means isMain must be recomputed because it is missing or does not
      // match the track count.
      var isMainAssigned = isMain == null || isMain.Length != tracks.Length;
      if (isMainAssigned)
        isMain = new bool[tracks.Length];

      startPoints = new CachedSpline.SplinePosition[tracks.Length];
      var dists = new float[tracks.Length];
      float directionRnd = 0f;
      for (int i = 0; i < tracks.Length; i++) {
        tracks[i].CreateCache (null);
        // Each track may have its own start marker registered under its index as a string; gstart
        // is passed as the fallback.
        var ps = this.ResolveTypeDef<StartMarker>(gstart, "" + i, true);
        Vector3 tmp, nearPos;
        float posFrom;
        // The marker's fromStart flag picks the spline's start or end position as the starting
        // hint for the projection.
        startPoints[i] = tracks[i].GetPositionOnSpline (ps.transform.position, out posFrom, out nearPos, out tmp, ps.fromStart ? tracks[i].startSplinePos : tracks[i].endSplinePos);
        if (isMainAssigned) {
          // A track counts as main when its nearest point lies within 20 units of the marker,
          // compared here as the squared value 400.
          isMain[i] = nearPos.Distance2XZ(ps.transform.position) < 20 * 20;
        }

        float distFromCur;
        // For main tracks that progress can measure, the race length keeps the largest distance,
        // and the direction sample is overwritten, so the last such track sets it.
        if (isMain[i] && progress.DistanceByRange (i, startPoints[i].globalPosition, out distFromCur, out dists[i])) {
          directionRnd = dists[i];
          raceLength = Mathf.Max (raceLength, distFromCur);
        }
      }
      // A positive sample means forward; zero, including the case of no main track, falls to
      // REVERSE.
      direction = directionRnd > 0f ? TrackDirection.FORWARD : TrackDirection.REVERSE;
      directionMul = directionRnd;
    }

    public void CheckRaceDistance () {
      // Compares the built length with the table length for the level's distance and only warns
      // when they differ by 0.01 or more.
      if (Mathf.Abs(Opponents.Distance.Lengths[Settings.Instance.levelData.RaceDistance]-GetRaceLength()) >= 0.01f) {
        Debug.LogWarning (string.Format("Actual race length {0} is non equal to LevelData race length {1}", GetRaceLength(), Opponents.Distance.Lengths[Settings.Instance.levelData.RaceDistance]));
      }
    }

    public Vector3 EndMarker {
      get {
        return endPosition;
      }
    }

    /// <summary>
    /// Returns 1 when the given direction matches the track's, otherwise -1.
    /// </summary>
    public int DirectionMultiplyer (TrackDirection relativeDirection = TrackDirection.FORWARD) {
      return relativeDirection == direction ? 1 : -1;
    }

    public float DistanceToFinish (int track, float trackPosition) {
      float ret;
      // Unknown track or a failed lookup reports the full race length, so such a car reads as
      // still at the start.
      if (track == -1 || !progress.Distance (track, trackPosition, directionMul, out ret))
        return raceLength;
      return ret;
    }

    public float PositionByDistanceToFinish (int track, float distance) {
      float ret;
      // Returns -1 when the track is unknown or progress cannot map the distance to a parameter.
      if (track == -1 || !progress.Position(track, out ret, directionMul, distance))
        return -1;
      return ret;
    }

    public float DistanceToFinish (IObstacle obj) {
      float distance;
      if (obj.TrackId () == -1 || !progress.Distance (obj.TrackId (), obj.Position (), directionMul, out distance))
        return raceLength;
      return distance;
    }

    /// <summary>
    /// Progress runs from 0 at the start to 1 at the finish: race length 400 and 100 left gives 1 -
    /// 100/400 = 0.75.
    /// </summary>
    public float GetProgress (IObstacle obj) => 1 - DistanceToFinish (obj) / raceLength;
    public float GetProgress (int track, float distance) => 1 - DistanceToFinish (track, distance) / raceLength;
    public float GetRaceLength() { return raceLength; }

    /// <summary>
    /// A car without an obstacle reports no progress.
    /// </summary>
    public float GetProgress (CarDragRace obj) => obj.obstacle != null ? GetProgress(obj.obstacle) : 0f;

    /// <summary>
    /// Flags: Both equals Left | Right, so filters are tested with bitwise and.
    /// </summary>
    public enum Arrangement {
      None = 0,
      Right = 1,
      Left = 2,
      Both = 3
    }

    public struct NeigbourTrack {
      public int trackId;
      public bool available;
      public Arrangement arrangement;
      /// <summary>
      /// available is the opposite of the joint's blocked flag; trackId is copied as is.
      /// </summary>
      internal NeigbourTrack (Joint j, Arrangement arr) {
        trackId = j.track;
        available = !j.blocked;
        arrangement = arr;
      }
    }

    /// <summary>
    /// Projects the car onto its track and uses speed times predictionParam as the look-ahead
    /// length passed to the general overload.
    /// </summary>
    public List<NeigbourTrack> AvailableTracks (int trackFrom, CarDragRace car, Arrangement filter = Arrangement.Both, float predictionParam = 1, float predictFrom = 0.5f, float predictTo = 1) {
      return AvailableTracks (trackFrom, GetPositionOnTrack (car.transform.position, trackFrom).globalPosition, car.obstacle.Velocity () * predictionParam, filter, predictFrom, predictTo);
    }

    /// <summary>
    /// Looks at the joints covering position + rearragmentDist * predictFrom to position +
    /// rearragmentDist * predictTo on each requested side and lists those with a real neighbour.
    /// Example: position 10, distance 4 and the defaults give 12 to 14.
    /// </summary>
    public List<NeigbourTrack> AvailableTracks (int currentTrack, float position, float rearragmentDist, Arrangement filter = Arrangement.Both, float predictFrom = 0.5f, float predictTo = 1) {
      var res = new List<NeigbourTrack> ();
      Arrangement filterL = Arrangement.Left, filterR = Arrangement.Right;
      // On a reversed race the driver's left is the spline's right, so the filter bits are swapped
      // while the lookup and the result still use spline sides.
      if (direction == TrackDirection.REVERSE) {
        filterL = Arrangement.Right;
        filterR = Arrangement.Left;
      }
      if ((filter & filterL) != 0) {
        var joint = GetJoint (currentTrack, Arrangement.Left, position + rearragmentDist * predictFrom, position + rearragmentDist * predictTo);
        // Joints with track below 0 (no neighbour or blocked) are left out; null means no joint
        // reaches the window.
        if (joint != null && joint.track >= 0)
          res.Add (new NeigbourTrack (joint, Arrangement.Left));
      }
      if ((filter & filterR) != 0) {
        var joint = GetJoint (currentTrack, Arrangement.Right, position + rearragmentDist * predictFrom, position + rearragmentDist * predictTo);
        if (joint != null && joint.track >= 0)
          res.Add (new NeigbourTrack (joint, Arrangement.Right));
      }
      return res;
    }

    public Tuple<int, CachedSpline.SplinePosition, float> GetTrack (Vector3 point, int currentTrack = -1, bool unlimitedMaxDist = false) {
      Vector3 quao;
      return GetTrackWithPos (point, out quao, currentTrack, unlimitedMaxDist);
    }

    public Tuple<int, CachedSpline.SplinePosition, float> GetTrafficTrack (Vector3 point, int currentTrack = -1, bool unlimitedMaxDist = false) {
      Vector3 quao;
      return GetTrafficTrackWithPos (point, out quao, currentTrack, unlimitedMaxDist);
    }

    public Tuple<int, CachedSpline.SplinePosition, float> GetTrafficTrackWithPos (Vector3 point, out Vector3 posOut, int currentTrack = -1, bool unlimitedMaxDist = false) {
      return GetTrackWithPos_Impl (trafficTracks, maxDistToTrack, point, out posOut, currentTrack, unlimitedMaxDist);
    }
    public Tuple<int, CachedSpline.SplinePosition, float> GetTrackWithPos (Vector3 point, out Vector3 posOut, int currentTrack = -1, bool unlimitedMaxDist = false) {
      return GetTrackWithPos_Impl (tracks, maxDistToTrack, point, out posOut, currentTrack, unlimitedMaxDist);
    }

    /// <summary>
    /// Returns (track id, spline position, signed distance). With no current track and nothing
    /// within maxDistToTrack it returns (-1, null, maxDistToTrack); the unlimited flag removes that
    /// radius.
    /// </summary>
    public static Tuple<int, CachedSpline.SplinePosition, float> GetTrackWithPos_Impl (CachedSpline[] tracks, float maxDistToTrack, Vector3 point, out Vector3 posOut, int currentTrack, bool unlimitedMaxDist) {
      float minimalDist = unlimitedMaxDist ? float.MaxValue : maxDistToTrack;
      float minimalDistAbs = unlimitedMaxDist ? float.MaxValue : maxDistToTrack;
      posOut = point;

      CachedSpline.SplinePosition spl = null;
      // The current track gets hysteresis: with maxDistToTrack 4 it is kept outright under 2
      // units; otherwise its own distance is the bar others must beat.
      if (currentTrack != -1) {
        Vector3 tanToSpl;
        spl = tracks[currentTrack].GetPositionOnSpline (point, out minimalDist, out posOut, out tanToSpl, spl);
        minimalDistAbs = Mathf.Abs (minimalDist);
        //curr track still better, it will be 'best' in "for" loop
        if (minimalDistAbs < maxDistToTrack / 2f) {
          return Tuple.Create (currentTrack, spl, minimalDist);
        }
      }
      for (int i = 0; i < tracks.Length; i++) {
        if (i == currentTrack)
          continue;
        CachedSpline.SplinePosition spl_1 = null;
        float distToSpl = 0f;
        Vector3 closestPt, tanToSpl;
        spl_1 = tracks[i].GetPositionOnSpline (point, out distToSpl, out closestPt, out tanToSpl, spl_1);

        float absDist = Mathf.Abs (distToSpl);
        // Strictly closer only, so on ties the current track or the lower index wins. If the
        // current track was 3 units away and another is 2.5, the other is chosen; even a track
        // beyond maxDistToTrack wins when it beats a farther current track.
        if (absDist < minimalDistAbs) {
          posOut = closestPt;
          minimalDist = distToSpl;
          minimalDistAbs = absDist;
          currentTrack = i;
          spl = spl_1;
        }
      }
      return Tuple.Create (currentTrack, spl, minimalDist);
    }

    public CachedSpline.SplinePosition GetPositionOnTrack (Vector3 position, int desiredTrack, CachedSpline.SplinePosition from = null) {
      return tracks[desiredTrack].GetPositionOnSpline (position, from);
    }

    public CachedSpline.SplinePosition GetTrackInfo (Vector3 position,
      int desiredTrack,
      out float signedDistance, out Vector3 posOnTrack, out Vector3 tangent,
      CachedSpline.SplinePosition from = null) {
      from = tracks[desiredTrack].GetPositionOnSpline (position, out signedDistance, out posOnTrack, out tangent, from);
      // Scaling by directionMul turns the spline tangent into the race direction, which also
      // carries the magnitude of directionMul.
      tangent = tangent * directionMul;
      return from;
    }

    public void GetTrackInfo (float position, int desiredTrack, out Vector3 posOnTrack, out Vector3 tangent, CachedSpline.SplinePosition positionContainer = null) {
      tracks[desiredTrack].GetPositionOnSpline (position, out posOnTrack, out tangent, positionContainer);
      tangent = tangent * directionMul;
    }

    public Vector3 GetPositionOnTrack (float position, int desiredTrack) {
      Vector3 tangent, posOnTrack;
      tracks[desiredTrack].GetPositionOnSpline (position, out posOnTrack, out tangent);
      return posOnTrack;
    }

    public void GetPositionOnTrack (float position, int desiredTrack, out Vector3 posOnTrack) {
      Vector3 tangent;
      tracks[desiredTrack].GetPositionOnSpline (position, out posOnTrack, out tangent);
    }

    public void GetTrackDirection (float position, int desiredTrack, out Vector3 tangent) {
      Vector3 posOnTrack;
      tracks[desiredTrack].GetPositionOnSpline (position, out posOnTrack, out tangent);
      tangent = tangent * directionMul;
    }

    public void GetPointOnTrack (CachedSpline.SplinePosition coord, int trackN, out Vector3 position, out Vector3 tangent) {
      tracks[trackN].GetExactPosition (coord, out position, out tangent);
      tangent = tangent * directionMul;
    }

    /// <summary>
    /// Draws a yellow sphere at each track's start position once InitRaceDistance has filled
    /// startPoints.
    /// </summary>
    void OnDrawGizmos () {
      if (startPoints != null) {
        Gizmos.color = Color.yellow;
        var point = Vector3.zero;
        var tangent = Vector3.zero;
        for (int i = 0; i < tracks.Length; i++) {
          tracks[i].GetExactPosition (startPoints[i], out point, out tangent);
          Gizmos.DrawSphere (point, 0.5f);
        }
      }
    }

    /// <summary>
    /// A run along a track's side, from and to in its parameter, next to neighbour track; -1 means
    /// no neighbour, and -2 is the start value BuildJoint uses to force a first run.
    /// </summary>
    [Serializable]
    public class Joint {
      public int track;
      public bool blocked;

      public float from;
      public float to;
      public Joint (int t) {
        track = t;
        blocked = false;
      }
      /// <summary>
      /// A blocked joint always stores track -1, so callers that filter on track &gt;= 0 also skip
      /// blocked spans.
      /// </summary>
      public Joint (int t, float from, float to, bool blocked) { track = blocked ? -1 : t; this.blocked = blocked; this.from = from; this.to = to; }
    }

    /// <summary>
    /// A parameter span on one track where switching to track wayTo is not allowed.
    /// </summary>
    [Serializable]
    public class Break {
      public float from;
      public float to;
      public int wayTo;

      public Break () { }

      /// <summary>
      /// Projects the collider's bounds corners and widens the span by delta on each side: delta 6
      /// on a 600-unit track is 0.01, so corners at 0.40 and 0.42 give 0.39 to 0.43.
      /// </summary>
      public Break (CachedSpline track, Collider obstacle, int tto, float delta) {
        wayTo = tto;
        float normDelta = delta / track.Length;
        CachedSpline.SplinePosition min = track.GetPositionOnSpline (obstacle.bounds.min);
        CachedSpline.SplinePosition max = track.GetPositionOnSpline (obstacle.bounds.max);
        from = Mathf.Min (min.globalPosition - normDelta, max.globalPosition - normDelta);
        to = Mathf.Max (min.globalPosition + normDelta, max.globalPosition + normDelta);
      }

      public Break (int wayTo, float f, float t) { this.wayTo = wayTo; from = f; to = t; }
    }

    /// <summary>
    /// Left and right neighbour runs of one track, in ascending parameter order, as built by
    /// BuildJoint and cut by ApplyBreaks.
    /// </summary>
    [Serializable]
    public class Joints {
      public List<Joint> left = new List<Joint> ();
      public List<Joint> right = new List<Joint> ();

      /// <summary>
      /// Обновить состояния границ по обе стороны дороги.
      /// </summary>
      /// <param name="currT">Айди текущего трэка, сбоку от которого находится текущая точка</param>
      /// <param name="pos">Текущая позиция на сплайне</param>
      public void Update (List<Joint> joints, ref Joint inProgress, float pos, int currT) {
        // The running joint is always stretched to pos; when the neighbour changes a new run
        // starts at the same pos, so consecutive runs share their boundary.
        inProgress.to = pos;
        if (inProgress.track != currT) {
          inProgress = new Joint (currT);
          inProgress.from = pos;
          joints.Add (inProgress);
        }
      }

      /// <summary>
      /// The enumerator is a struct, so it is taken by ref; advancing a copy would leave the
      /// caller's position unchanged.
      /// </summary>
      void Inc<T> (ref List<T>.Enumerator it, ref bool valid) {
        valid = it.MoveNext ();
      }

      /// <summary>
      /// Reference wrapper so the struct enumerator can be advanced while it is stored in a
      /// dictionary value.
      /// </summary>
      private class BreakIter {
        internal List<Break>.Enumerator iter;
        internal bool valid;
      }

      /// <summary>
      /// Merges sorted joints with breaks grouped by target track and returns a new list where each
      /// overlap becomes a blocked span. Example: a run to track 2 from 0 to 0.5 and a break to 2
      /// from 0.2 to 0.3 give 0 to 0.2 open, 0.2 to 0.3 blocked and 0.3 to 0.5 open.
      /// </summary>
      internal List<Joint> ApplyBreaks (List<Joint> joints, List<Break> brks) {
        // Grouping keeps each target's breaks in the order given, which CalculateBreaks sorts by
        // start.
        var brksByTo = new Dictionary<int, List<Break>> ();
        foreach (var b in brks) {
          List<Break> brksTo;
          if (!brksByTo.TryGetValue (b.wayTo, out brksTo)) {
            brksTo = new List<Break> ();
            brksByTo[b.wayTo] = brksTo;
          }
          brksTo.Add (b);
        }

        var its = new Dictionary<int, BreakIter> ();
        foreach (var kv in brksByTo) {
          var en = kv.Value.GetEnumerator ();
          var valid = en.MoveNext ();
          its[kv.Key] = new BreakIter () { iter = en, valid = valid };
        }

        var newJoints = new List<Joint> ();
        var itrs = joints.GetEnumerator ();
        bool iv = itrs.MoveNext ();
        // Stops once every break stream is used up; the remaining joints are copied unchanged
        // below.
        while (iv && its.Keys.Count > 0) {
          Joint jnt = itrs.Current;
          BreakIter curIt;
          if (!its.TryGetValue (jnt.track, out curIt)) {
            newJoints.Add (jnt);
            Inc (ref itrs, ref iv);
          } else {
            var br = curIt.iter.Current;
            // Breaks ending at or before this run's start cannot touch it or any later run on the
            // same target, so that stream advances and is dropped when empty.
            if (br.to <= jnt.from + Mathf.Epsilon) {
              //skip unuseful
              Inc (ref curIt.iter, ref curIt.valid);
              if (!curIt.valid) {
                its.Remove (jnt.track);
              }
            } else if (jnt.to < br.from) {
              //normal
              newJoints.Add (jnt);
              Inc (ref itrs, ref iv);
            } else {
              //bound
              if (jnt.from + Mathf.Epsilon < br.from) {
                newJoints.Add (new Joint (jnt.track, jnt.from, br.from, false));
              }
              // The blocked span takes the break's full range even when it reaches beyond the
              // joint.
              newJoints.Add (new Joint (jnt.track, br.from, br.to, true));
              // When the break ends inside the run, the original joint object is trimmed to start
              // after it and tested again against the next break.
              if (br.to <= itrs.Current.to) {
                itrs.Current.from = br.to;
              } else {
                Inc (ref itrs, ref iv);
              }
            }
          }
        }
        while (iv) {
          var tail = itrs.Current;
          newJoints.Add (tail);
          Inc (ref itrs, ref iv);
        }
        return newJoints;
      }
    }

    /// <summary>
    /// Directed track pair named by spline, used for forbiddenPairs.
    /// </summary>
    [Serializable]
    public class FromTo {
      public CachedSpline from;
      public CachedSpline to;
    }

    /// <summary>
    /// Tracks listed here get no joints and are never taken as anyone's neighbour.
    /// </summary>
    public List<CachedSpline> forbidden = new List<CachedSpline> ();
    /// <summary>
    /// One-way: the from track never sees the to track as a neighbour, but the reverse may still be
    /// found.
    /// </summary>
    public List<FromTo> forbiddenPairs = new List<FromTo> ();

    public const float TrackDist = 6f;
    /// <summary>
    /// Square of TrackDist, compared with squared distances in BuildJoint.
    /// </summary>
    public const float TrackDist2 = 36f;
    public const float DrawStep = 5f;

    /// <summary>
    /// Per-track breaks, rebuilt by CalculateBreaks, sorted by target then start, with overlaps
    /// merged.
    /// </summary>
    [SerializeField]
    List<Break>[] breakes;
    public float BreakDelta = TrackDist;

    /// <summary>
    /// Serialized so joints built in the editor survive; BuildJoints reuses them unless asked to
    /// rebuild.
    /// </summary>
    [SerializeField]
    Joints[] trackJoints;

    /// <summary>
    /// Track ids sorted so that each left neighbour comes before the track on its right.
    /// </summary>
    [SerializeField]
    int[] order;

    public int[] TrackOrder { get { return order; } }

    /// <summary>
    /// Returns false when any break from from toward to overlaps the span, ends included, whichever
    /// way posF and posT are given.
    /// </summary>
    bool IsAllowed (int from, int to, float posF, float posT) {
      if (posT < posF) {
        var tmp = posT;
        posT = posF;
        posF = tmp;
      }
      foreach (var b in breakes[from]) {
        if (b.wayTo == to && !(posT < b.from) && !(b.to < posF))
          return false;
      }
      return true;
    }

    void CalculateBreaks () {
      // Only colliders whose top (centre plus half height) lies above y = 0 count as obstacles.
      var obstacles = obstaclesRoot != null
        ? obstaclesRoot.GetAllChildrenByType<Collider> ().FindAll (c => c.bounds.center.y + c.bounds.extents.y > Mathf.Epsilon)
        : new List<Collider> ();
      var trackIds = new Dictionary<CachedSpline, int> ();
      breakes = new List<Break>[tracks.Length];
      for (int i = 0; i < breakes.Length; i++) {
        trackIds[tracks[i]] = i;
        breakes[i] = new List<Break> ();
      }

      //restricted zones
      var zones = FindObjectsOfType<TrackRestrictedZone> ();
      // Zones are grouped by the spline they sit on and kept sorted by parameter, which the
      // pairing below relies on.
      var zonesBySpline = new Dictionary<CachedSpline, List<Tuple<float, CachedSpline, TrackRestrictedZone>>> ();
      foreach (var zone in zones) {
        List<Tuple<float, CachedSpline, TrackRestrictedZone>> list;
        if (!zonesBySpline.TryGetValue (zone.from, out list)) {
          list = new List<Tuple<float, CachedSpline, TrackRestrictedZone>> ();
          zonesBySpline[zone.from] = list;
        }
        list.Add (Tuple.Create (zone.from.GetPositionOnSpline (zone.transform.position, null).globalPosition, zone.to, zone));
        // The same 1000-scaled int comparison as the rearrange sort, so zones closer than 0.001
        // may swap.
        list.Sort ((a, b) => (int)((a._1 - b._1) * 1000f));
      }

      foreach (var kv in zonesBySpline) {
        int fromId;
        if (!trackIds.TryGetValue (kv.Key, out fromId)) {
          Debug.LogWarning ("Spline with restrictions not from track " + kv.Key.name);
          continue;
        }
        var list = kv.Value;
        for (int m = 0; m < list.Count; m++) {
          var start = list[m];
          var end = start;
          // Each zone is closed by the next later zone on the same spline pointing to the same
          // target, which is removed from the list. Zones at 0.2 and 0.5 toward B and 0.3 and 0.6
          // toward C give breaks 0.2 to 0.5 and 0.3 to 0.6.
          for (int p = m + 1; p < list.Count; p++) {
            if (list[p]._2 == start._2) {
              end = list[p];
              list.RemoveAt (p);
              break;
            }
          }
          // Nothing later matched, so a lone zone makes no break.
          if (ReferenceEquals (end, start)) {
            Debug.LogWarning ("Unpaired restricted zone start " + start._3.name);
            continue;
          }
          int toId;
          if (!trackIds.TryGetValue (start._2, out toId)) {
            Debug.LogWarning ("Restricted spline  not from track " + start._2.name);
            continue;
          }
          Debug.Log (string.Format ("Add break from {0} to {1} at range [{2}, {3}]", fromId, toId, start._1, end._1));
          // Restricted zones block only the direction from the zone's spline to its target.
          breakes[fromId].Add (new Break (toId, start._1, end._1));
        }
      }

      //obstacles between tracks
      var dists = new float[tracks.Length];
      // Shared as a hint between SignedDistanceToSpline calls.
      CachedSpline.SplinePosition splPos = null;
      foreach (var obstacle in obstacles) {
        for (int i = 0; i < tracks.Length; i++) {
          if (tracks[i] == null)
            dists[i] = 0f;
          else
            dists[i] = tracks[i].SignedDistanceToSpline (obstacle.bounds.center, ref splPos);
        }
        // Picks the track pair on opposite sides of the obstacle whose product of signed distances
        // is closest to zero. For -1, 2 and 5 the products are -2 and -5, so tracks 0 and 1 win;
        // products of -100 or lower never count.
        float best = -100f;
        var pair = Tuple.Create (-1, -1);
        for (int i = 0; i < tracks.Length; i++) {
          for (int j = i + 1; j < tracks.Length; j++) {
            var d = dists[i] * dists[j];
            if (d < 0f && best < d) {
              best = d;
              pair._1 = i;
              pair._2 = j;
            }
          }
        }
        if (pair._1 != -1) {
          // Obstacle breaks block switching in both directions, padded by BreakDelta.
          breakes[pair._1].Add (new Break (tracks[pair._1], obstacle, pair._2, BreakDelta));
          breakes[pair._2].Add (new Break (tracks[pair._2], obstacle, pair._1, BreakDelta));
        }
      }

      //merge overlapping breaks
      for (int i = 0; i < breakes.Length; i++) {
        // Sorted by target, then start; starts are scaled by 1e6 before the int cast.
        breakes[i].Sort ((b1, b2) => b1.wayTo != b2.wayTo ? b1.wayTo - b2.wayTo : (int)((b1.from - b2.from) * 1e6f));
        var last = new Break (-1, -1f, -1f);
        var merged = new List<Break> ();
        foreach (var b in breakes[i]) {
          // The sentinel target -1 forces a new span for the first break; overlapping or touching
          // spans toward one target merge, so 0.1 to 0.3 and 0.25 to 0.4 become 0.1 to 0.4.
          if (b.wayTo != last.wayTo || last.to < b.from) {
            last = new Break (b.wayTo, b.from, b.to);
            merged.Add (last);
          } else {
            last.to = Mathf.Max (last.to, b.to);
          }
        }
        breakes[i] = merged;
      }
    }

    /// <summary>
    /// Builds caches, breaks, per-track joints and the left-to-right track order; a non-empty
    /// serialized result is kept unless rebuild is set.
    /// </summary>
    public void BuildJoints (bool rebuild = false, bool buildOrder = true, LinearPart.UpdateHeight hmap = null) {
      if (trackJoints != null && trackJoints.Length != 0 && !rebuild) return;
      trackJoints = new Joints[tracks.Length];
      foreach (var c in tracks)
        c.CreateCache (hmap, rebuild);

      //forbidden tracks
      var forbTrack = new bool[tracks.Length];
      foreach (var f in forbidden) {
        var ind = FindTrack (f);
        if (ind >= 0) forbTrack[ind] = true;
      }
      // Indexed [from, to] and read the same way by BuildJoint, so a pair blocks only one
      // direction.
      var forbPairTrack = new bool[tracks.Length, tracks.Length];
      foreach (var fp in forbiddenPairs) {
        var ind1 = FindTrack (fp.from);
        var ind2 = FindTrack (fp.to);
        if (ind1 >= 0 && ind2 >= 0) forbPairTrack[ind1, ind2] = true;
      }

      // Must come before the joint loop, which cuts each side by breakes[i].
      CalculateBreaks ();

      // Collects (left neighbour, track) pairs seen while sampling; keys with -1 mean no left
      // neighbour and never match an order entry.
      var lefts = new Dictionary<Tuple<int, int>, Tuple<int, int>> ();
      for (int i = 0; i < tracks.Length; i++) {
        trackJoints[i] = new Joints ();
        BuildJoint (i, lefts, forbTrack, forbPairTrack);
        // Both sides are cut against the same list, since a break is keyed only by target track.
        trackJoints[i].left = trackJoints[i].ApplyBreaks (trackJoints[i].left, breakes[i]);
        trackJoints[i].right = trackJoints[i].ApplyBreaks (trackJoints[i].right, breakes[i]);
      }

      // Caps the number of passes of the sort below at the squared track count as a guard against
      // looping forever.
      var N = tracks.Length * tracks.Length;
      order = new int[tracks.Length];
      for (int i = 0; i < order.Length; i++)
        order[i] = i;

      if (buildOrder) {
        //find conflicts
        foreach (var p in lefts.Keys) {
          // If two tracks are each seen left of the other, no order exists; the error returns and
          // leaves the identity order.
          if (lefts.ContainsKey (Tuple.Create (p._2, p._1))) {
            //error - can't create order
            Debug.LogError ("Unbale build track order - splines " + p._1 + " and " + p._2 + " conflict ");
            return;
          }
        }

        //insert sort
        for (int i = 1; i < order.Length; i++) {
          // Each pass, including restarts after a shift, uses one unit of the budget.
          --N;
          if (N < 0) {
            Debug.LogError ("Unbale build track order!!!");
            break;
          }
          for (int j = 0; j < i; j++) {
            // If order[i] lies left of an earlier entry, it is rotated into that slot, pushing the
            // rest right.
            if (lefts.ContainsKey (Tuple.Create (order[i], order[j]))) {
              //shift
              for (int k = i; k > j; k--) {
                var tt = order[k];
                order[k] = order[k - 1];
                order[k - 1] = tt;
              }
              // The outer i++ then resumes just after the moved entry, so the shifted part is
              // checked again.
              i = j;
              break;
            }
          }
        }
      }
    }

    /// <summary>
    /// Returns -1 when a non-trigger collider blocks the line from f to t, raised 0.3 units, so a
    /// neighbour is kept only with a clear line between the tracks; -1 passes through.
    /// </summary>
    int check (int p, Vector3 f, Vector3 t) {
      if (p == -1) return p;
      var hr = t - f;
      var dist = hr.magnitude;
      var hits = Physics.RaycastAll (f + Vector3.up * 0.3f, hr / dist, dist);
      foreach (var hit in hits) {
        if (!hit.collider.isTrigger)
          return -1;
      }
      return p;
    }

    /// <summary>
    /// Samples the track about once per unit of length, parameter n / N for n = 0..N, finds the
    /// closest unforbidden track on each side within TrackDist, and records the runs through
    /// Joints.Update.
    /// </summary>
    void BuildJoint (int trackN,
      Dictionary<Tuple<int, int>, Tuple<int, int>> lefts,
      bool[] forbidden,
      bool[,] forbiddenPairs
      ) {
      // A forbidden track keeps the empty joint lists it was created with.
      if (forbidden[trackN]) return;

      var currSpline = tracks[trackN];
      var currJoints = trackJoints[trackN];
      currJoints.left.Clear ();
      currJoints.right.Clear ();
      // -2 differs from every real result (-1 or a track id), so the first sample always opens a
      // run on each side.
      var prev = new Joint (-2);
      var next = new Joint (-2);
      //маркируем боковины трека
      var N = (int)currSpline.Length;
      // N is the length cast to int, so a 250.7-unit spline gives 251 samples 1/250 apart.
      var normLen = 1 / (float)N;
      for (int n = 0; n <= N; n++) {
        var p = n * normLen;
        //текущее положение точки на сплайне
        var currPoint = currSpline.GetPositionOnSpline (p);
        //текущее направление сплайна
        var tangent = currSpline.GetTangentToSpline (p);
        //перпендикуляр к текущему сплайну
        var perp = Vector3.Cross (tangent, Vector3.up);
        //теоретическая ширина трека
        //Этот параметр понадобиться для того, чтобы гонщики не уезжали далеко от разметки трека. 
        //Если ограничение отсутствует, то при близком расположении трассы, могут возникать трудности с определением 
        //по какую строну сейчас гонщик или к какой трассе ему стоит возвращаться.
        var trackDist = TrackDist;
        var trackDist2 = trackDist * trackDist;
        var leftDist = trackDist;
        var rightDist = -trackDist;
        int rightV = -1, leftV = -1;
        var prevLP = currPoint;
        var prevRP = currPoint;
        for (int i = 0; i < tracks.Length; i++) {
          if (trackN == i || forbidden[i] || forbiddenPairs[trackN, i])
            continue;
          //положение трека, относительно которого производим расчет
          Vector3 checkPoint, checkTangent;
          float checkDist;
          tracks[i].GetPositionOnSpline (currPoint, out checkDist, out checkPoint, out checkTangent, null);
          // Tracks more than 6 units away (compared squared) or more than 2 units apart in height
          // are ignored.
          if (currPoint.Distance2 (checkPoint) > trackDist2 || Mathf.Abs (currPoint.y - checkPoint.y) > 2)
            continue; //случай, когда трассы находятся на далеком растоянии друг от друга
          // Cross(tangent, up) points to the left in Unity's left-handed space (forward × up =
          // left), so a positive dot product is a left neighbour; the nearest one on each side
          // wins.
          var currD = UnityEngine.Vector3.Dot (perp, checkPoint - currPoint);
          //попадание проверяемой точки трека в границы текущей размерности трека
          if (currD > 0 && currD < leftDist) {
            leftDist = currD;
            leftV = i;
            prevLP = checkPoint;
          }
          if (currD < 0 && currD > rightDist) {
            rightDist = currD;
            rightV = i;
            prevRP = checkPoint;
          }
        }
        // The line-of-sight test runs only on the chosen neighbours, so a blocked nearest track
        // leaves that side empty and a farther one is not tried.
        rightV = check (rightV, currPoint, prevRP);
        leftV = check (leftV, currPoint, prevLP);
        // Recorded at every sample, so one sample is enough for a pair to take part in the order.
        Tuple<int, int> key = Tuple.Create (leftV, trackN);
        if (!lefts.ContainsKey (key))
          lefts.Add (key, key);
        currJoints.Update (currJoints.left, ref prev, p, leftV);
        currJoints.Update (currJoints.right, ref next, p, rightV);
      }    
    }

    /// <summary>
    /// Finds the first run that ends after from and builds a joint over from..to. It is blocked
    /// only if every run it crosses is blocked, and its track comes from a run that starts before
    /// from and reaches past the window's middle; null if no run ends after from.
    /// </summary>
    private Joint GetJoint (int track, Arrangement arr, float from, float to) {
      var js = trackJoints[track];
      var iter = arr == Arrangement.Left ? js.left.GetEnumerator () : js.right.GetEnumerator ();
      while (iter.MoveNext ()) {
        if (from < iter.Current.to) {
          var middle = (from + to) / 2f;
          var ret = new Joint (iter.Current.track, from, to, iter.Current.blocked);
          do {
            ret.blocked &= iter.Current.blocked;
            // For runs 0 to 0.4 (track 2) and 0.4 to 1 (track 3) and window 0.1 to 0.3, the middle
            // 0.2 lies in the first run, so track 2 is kept.
            if (iter.Current.from < from && middle < iter.Current.to) {
              ret.track = iter.Current.track;
            }
          } while (iter.Current.to < to && iter.MoveNext ());
          return ret;
        }
      }
      return null;
    }

    /// <summary>
    /// Draws a short arrow mark a third of the way from a track point toward its neighbour, green
    /// when switching is allowed and red when it is not.
    /// </summary>
    private void DrawAllow (Vector3 from, Vector3 to, bool allowed) {
      Vector3 offsetFrom = from + Vector3.up * 0.2f;
      Vector3 offsetTo = to + Vector3.up * 0.2f;
      var dir = (to - from).normalized;
      Vector3 twodirl = Vector3.Cross (dir, Vector3.up);
      Vector3 L = (from + twodirl);
      Vector3 R = (from - twodirl);
      Gizmos.color = allowed ? Color.green : Color.red;
      var pos = (offsetFrom * 2f + offsetTo) / 3f;
      Gizmos.DrawLine (offsetFrom, pos);
      Gizmos.DrawLine (pos, (L + pos) / 2f);
      Gizmos.DrawLine (pos, (R + pos) / 2f);
    }

    void DrawSide (List<Joint> joints, CachedSpline track) {
      var curr = joints.GetEnumerator ();
      // Converts DrawStep units into a parameter step using the integer length.
      var step = DrawStep / (int)track.Length;
      var prevFrom = 0f;
      while (curr.MoveNext ()) {
        // Runs without a neighbour track or already covered by earlier drawing are skipped.
        if (curr.Current.to < prevFrom || curr.Current.track < 0)
          continue;
        prevFrom = Mathf.Max (prevFrom, curr.Current.from);
        while (prevFrom < curr.Current.to) {
          var p = track.GetPositionOnSpline (prevFrom);
          var t = tracks[curr.Current.track].GetPointOnSpline (p);
          DrawAllow (p, t, !curr.Current.blocked);
          prevFrom += step;
        }
      }
    }

    /// <summary>
    /// Draws both sides of every track's joints in the editor while the object is selected, once
    /// joints have been built.
    /// </summary>
    void OnDrawGizmosSelected () {
      if (tracks == null || trackJoints == null || trackJoints.Length == 0)
        return;
      for (int i = 0; i < tracks.Length; i++) {
        var track = tracks[i];
        if (track == null || trackJoints[i] == null)
          continue;
        DrawSide (trackJoints[i].left, track);
        DrawSide (trackJoints[i].right, track);
      }
    }
}
