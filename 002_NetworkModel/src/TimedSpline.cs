/*
 * Keeps a ring buffer of positions sampled at a fixed time step by linearly resampling the points
 * it is given, so that a position some time back can be read. Init fills the buffer, AddPoint or
 * AddExactNextPoint append to it, and Evaluate interpolates backwards from the newest sample.
 */
using UnityEngine;

/// <summary>
/// Refreshable Positions for Positions for Spline instances
/// </summary>
public class TimedSpline
{
    float delta;
    int keysNum;

    Vector3[] keys;
    float unsavedDelta;
    Vector3 unsavedPoint = Vector3.zero;

    int current;

    public int pointsNum { get { return current; } }
    public Vector3 lastPoint { get { return keys[current]; } }

    public TimedSpline(float period, float delta = 0.002f)
    {
        this.delta = delta <= float.Epsilon ? Time.fixedDeltaTime : delta;
        // One slot per step plus one. For example, period 1 with delta 0.002 gives 501 slots. A
        // delta at or below float.Epsilon falls back to the fixed time step.
        keysNum = (int)(period / this.delta) + 1;
        keys = new Vector3[keysNum];
    }

    public void Init(Vector3 point)
    {
        unsavedDelta = 0;
        unsavedPoint = point;

        current = 0;

        for (int i = 0; i < keysNum; ++i)
        {
            keys[i] = point;
        }
    }

    public void AddExactNextPoint(Vector3 point)
    {
        current = (current + 1) % keysNum;
        keys[current] = point;
    }

    public void AddPoint(Vector3 point, float period)
    {
        period += unsavedDelta;
        float time = 0;
        var prev = keys[current];

        // Writes one sample per whole step along the line from the previous key to point, and
        // carries the leftover time into the next call. For example, with delta 0.002 and period
        // 0.005, samples are written at ratios 0.4 and 0.8 and 0.001 is carried.
        while (time + delta <= period)
        {
            current = (current + 1) % keysNum;

            time += delta;
            float ratio = time / period;

            keys[current] = ratio * point + (1 - ratio) * prev;
        }

        unsavedPoint = point;

        unsavedDelta = period - time;
    }

    public Vector3 Evaluate(float backTime)
    {
        // Within the leftover time, blends the newest stored key with the latest raw point.
        if (backTime < unsavedDelta)
        {
            float ratio = backTime / unsavedDelta;

            return keys[current] * ratio + (1 - ratio) * unsavedPoint;
        }

        backTime -= unsavedDelta;

        int point = (int)(backTime / delta);
        // Counts whole steps back from current and wraps around the ring.
        int first = (current - point % keysNum + keysNum) % keysNum;
        int second = (first - 1 + keysNum) % keysNum;

        float ratio1 = (backTime - delta * point) / delta;

        return ratio1 * keys[second] + (1 - ratio1) * keys[first];
    }
}
