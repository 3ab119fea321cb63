using UnityEngine;

/// <summary>
/// Moves the garage orbit (look-at point, distance, polar and azimuth angles) from one placement to
/// another over a set time with ease-in-out.
/// </summary>
public class GarageCameraMover
{
    public delegate void OnMoverFinished();

    public struct Placement
    {
        public Vector3 poi;
        public float distance;
        public float polar;
        public float azimuth;
    }

    private readonly Placement _from;
    private readonly Placement _to;
    private readonly float _duration;
    private float _time;

    public GarageCameraMover(Placement from, Placement to, float duration)
    {
        _from = from;
        _to = to;
        _duration = duration;
    }

    /// <summary>
    /// Advances by dt and returns the placement reached; the azimuth takes the shorter way round.
    /// </summary>
    public Placement Update(float dt)
    {
        _time += dt;
        float t = _duration > 0f ? Mathf.Clamp01(_time / _duration) : 1f;
        float k = Mathf.SmoothStep(0f, 1f, t);
        return new Placement
        {
            poi = Vector3.Lerp(_from.poi, _to.poi, k),
            distance = Mathf.Lerp(_from.distance, _to.distance, k),
            polar = Mathf.Lerp(_from.polar, _to.polar, k),
            azimuth = LerpAngle(_from.azimuth, _to.azimuth, k),
        };
    }

    /// <summary>Interpolates angles in degrees the shorter way round (350 to 10 passes 0).</summary>
    public static float LerpAngle(float a, float b, float t)
    {
        float delta = Mathf.Repeat(b - a + 180f, 360f) - 180f;
        return a + delta * Mathf.Clamp01(t);
    }
}
