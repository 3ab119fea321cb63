/*
 * Per-track registry of moving obstacles, plus a query that estimates how soon a vehicle closes on
 * the nearest obstacle ahead on a track. The lazily created singleton builds its own GameObject
 * and, in Init, one slot per track from TrackControl: regular tracks first, traffic tracks after
 * them. Road indices passed to OnEnter, OnLeave and GetSafeTime must follow that order. Obstacles
 * register and unregister per road. GetSafeTime scans one road's list, projecting the vehicle onto
 * that track when it is on another, and returns the smallest positive closing time.
 * TrackControl.Instance must be usable when the manager is first reached.
 */
using System;
using System.Collections.Generic;
using Random = UnityEngine.Random;

using UnityEngine;

public class Obstacles : MonoBehaviour
    {
        private TrackControl tracks;
        /// <summary>
        /// Each tuple pairs a track's spline (_1) with the obstacles currently registered on it
        /// (_2).
        /// </summary>
        Tuple<CachedSpline, List<IObstacle>>[] obstacles;

        #region singleton

        private static Obstacles instance;

        public static Obstacles Instance
        {
            get
            {
                // Only this getter assigns instance and runs Init, so the track table exists
                // before any caller sees the manager.
                if (instance == null)
                {
                    var go = new GameObject("ObstaclesManager");
                    instance = go.AddComponent<Obstacles>();
                instance.Init();
                }

                return instance;
            }
        }

        void Init()
        { 
            tracks = TrackControl.Instance;
        // Traffic tracks take indices TracksNum and up; with 3 tracks and 2 traffic tracks,
        // traffic track 0 is slot 3.
        obstacles = new Tuple<CachedSpline, List<IObstacle>>[tracks.TracksNum + tracks.TrafficTracksNum];
        for ( int i = 0; i < tracks.TracksNum; i++ ) {
            obstacles[i] = Tuple.Create(tracks.Track(i), new List<IObstacle>() );
            }
        for (int i = 0; i < tracks.TrafficTracksNum; i++)
        {
            obstacles[i + tracks.TracksNum] = Tuple.Create(tracks.TrafficTrack(i), new List<IObstacle>());
        }
    }

        private void OnDestroy()
        {
            // Clears the static reference only when this object is the live instance, so the next
            // access builds a fresh manager.
            if (instance == this)
            {
                instance = null;
            }
        }

        #endregion

        #region Registration

        /// <summary>
        /// Creates the manager if needed. An index of -1 or one past the table is logged and
        /// ignored. Nothing stops duplicates, so the same obstacle entered twice is listed twice.
        /// </summary>
        public static void OnEnter(IObstacle o, int road)
        {
            var obstacles = Obstacles.Instance.obstacles;
            if (road == -1 || road >= obstacles.Length)
            {
                Debug.LogError("Invalid road");
                return;
            }
            obstacles[road]._2.Add(o);
        }

        /// <summary>
        /// Does not create the manager when none exists, and removes every entry equal to the
        /// obstacle.
        /// </summary>
        public static void OnLeave(IObstacle oo, int road)
        {
            if (instance == null)
                return;

            var obstacles = Obstacles.instance.obstacles;
            if (road == -1 || road >= obstacles.Length)
            {
                Debug.LogError("Invalid road");
                return;
            }
            obstacles[road]._2.RemoveAll(o => oo == o);
        }
        #endregion

        #region follow

        private CachedSpline Track(int n)
        {
            return obstacles[n]._1;
        }

        public enum ObstacleDirection : int
        {
          MovingAway = 0,
          Oncoming = 1,
        }

        /// <summary>
        /// Return pair with safe time and direction
        /// direction is 0 if obstacle move in away and 1 if obstacle move to us
        /// </summary>
        /// <param name="vehicle"></param>
        /// <param name="trackN"></param>
        /// <param name="timeShift">time when vehicle change the track</param>
        /// <returns></returns>
        public Tuple<float, ObstacleDirection, IObstacle, bool> GetSafeTime(IObstacle vehicle, int trackN, float timeShift = 0.0f)
        {
            var list = obstacles[trackN]._2;
            float pos = 0.0f;
            float speed = 0.0f;
            // On its own track the vehicle's along-track position is used. On another track its 3D
            // position is projected onto that spline. In both cases speed is scaled by 1.1.
            if (trackN == vehicle.TrackId()) {
                pos = vehicle.Position();
                speed = vehicle.Velocity() * 1.1f; // Slightly emulate turn
            } else {
               pos = Track(trackN).GetPositionOnSpline(vehicle.Position3D()).globalPosition;
               speed = vehicle.VelocityAt(Track(trackN)) * 1.1f; // Slightly emulate turn
            }
            // Distance covered during timeShift under constant acceleration, (v + a·t/2)·t; v 20,
            // a 2 and timeShift 1 give 21.
            float myPath = (speed + vehicle.Acceleration() * timeShift / 2) * timeShift;
            
            // 100 is the result when no obstacle closes; minObs then stays null.
            float minTime = 100.0f;
            ObstacleDirection minDir = ObstacleDirection.MovingAway;
            IObstacle minObs = null;
            bool overtaken = false;

            // Margin of 5 divided by the track length; skipped obstacles within it behind the
            // vehicle set the overtaken flag.
            float spos = 5 / Track(trackN).Length;

            int elems = list.Count;
            // Positive speed means travel toward larger positions, so obstacles ahead have larger
            // positions; the else branch mirrors every comparison.
            if (speed > 0) {
                for(int i = 0; i < elems; ++i) {
                    var o = list[i];
                    float opos = o.Position();
                    // Skipped obstacles set overtaken whenever their position is at least pos
                    // minus the margin, which includes non-concurrent obstacles ahead.
                    if (opos < pos || !vehicle.IsConcurrent(o))
                        { overtaken |= pos - spos <= opos; continue; }
                    float ospd = o.Velocity();
                    float spd = speed - ospd;

                    // Obstacles that keep pace or pull away are never reached, so they are
                    // skipped.
                    if (spd <= 0)
                        continue;

                    // Gap after both sides advance for timeShift, divided by the closing speed.
                    // pos 0, opos 30, speed 20, ospd 10 and timeShift 0 give t = 3.
                    float t = (opos + (ospd + o.Acceleration() * timeShift / 2) * timeShift - (pos + myPath)) / spd;
                    if (t < minTime && t > 0) {
                        // Velocities of the same sign mean the obstacle travels the same way, so
                        // it is recorded as MovingAway; otherwise it is Oncoming.
                        minDir = (speed * ospd > 0) ? ObstacleDirection.MovingAway : ObstacleDirection.Oncoming;
                        minObs = o;
                        minTime = t;
                    }
                }
            } else {
                for(int i = 0; i < elems; ++i) {
                    var o = list[i];
                    float opos = o.Position();
                    if (pos < opos || !vehicle.IsConcurrent(o))
                        { overtaken |= opos <= pos + spos; continue; }
                    float ospd = o.Velocity();
                    float spd = ospd - speed;
                    if (spd <= 0)
                        continue;

                    // Mirror of the forward case: the gap is measured from the obstacle up to the
                    // vehicle, which lies at the larger position.
                    float t = (pos + myPath - (opos + (ospd + o.Acceleration() * timeShift / 2) * timeShift)) / spd;
                    if (t < minTime && t > 0) {
                        minDir = (speed * ospd > 0) ? (ObstacleDirection.MovingAway) : ObstacleDirection.Oncoming;
                        minObs = o;
                        minTime = t;
                    }
                }
            }
            // timeShift is added back so the result counts from now. The fourth value tells
            // whether an obstacle sits just behind within the margin.
            return Tuple.Create(minTime + timeShift, minDir, minObs, overtaken);
        }
        #endregion

        #region Debug
        /// <summary>
        /// Cyan bar at each obstacle's along-track position on its road, magenta bar at its
        /// reported 3D position, so any mismatch between the two shows.
        /// </summary>
        void OnDrawGizmosSelected()
        {
            Vector3 dimMe = new Vector3(0.2f,7.0f,0.2f);
            Vector3 dimObs = new Vector3(0.3f,5.0f,0.3f);
            for (int i = 0; i < obstacles.Length; i++)
            {
                var track = obstacles[i]._1;
                for (int o = 0; o < obstacles[i]._2.Count; o++)
                {
                    var obs = obstacles[i]._2[o];
                    var pos = track.GetPositionOnSpline(obs.Position());
                    Gizmos.color = Color.cyan;
                    Gizmos.DrawCube(pos, dimMe);
                    Gizmos.color = Color.magenta;
                    Gizmos.DrawCube(obs.Position3D(), dimObs);
                }
            }
        }
        #endregion
    }
