/*
 * Times spline lookups. Generate fills random test points, and Start evaluates each one and then
 * projects the result onto another spline, logging the total real time.
 */
using UnityEngine;

public class SplinesPerformanceTest : MonoBehaviour
{
    public TestPoint[] testPoints;
    public CachedSpline[] splines;

    [System.Serializable]
    public struct TestPoint
    {
        [SerializeField]
        public int t; // spline index
        [SerializeField]
        public float p; // position on spline
    }

    public void Generate(CachedSpline[] splines, int pointsNum)
    {
        this.splines = splines;
        this.testPoints = new TestPoint[pointsNum];
        for(int i = 0; i < pointsNum; ++i)
        {
            // The integer Random.Range excludes its upper bound, so t is always a valid index.
            testPoints[i].t = UnityEngine.Random.Range(0, splines.Length);
            testPoints[i].p = UnityEngine.Random.Range(0.0f, 1.0f);
        }
    }

    // Use this for initialization
    void Start ()
    {
        var startTime = Time.realtimeSinceStartup;
        foreach(var point in this.testPoints)
        {
            Vector3 pos, tan;
            splines[point.t].GetPositionOnSpline(point.p, out pos, out tan);
            float distOut;
            // The position is projected onto the spline half the array away: with 4 splines, t = 3
            // uses spline (3 + 2) % 4 = 1.
            splines[(point.t + splines.Length / 2) % splines.Length].GetPositionOnSpline(pos, out distOut, out pos, out tan);
        }
        var testTime = Time.realtimeSinceStartup - startTime;
        Debug.Log("Splines Test time: " + testTime);
    }
}
