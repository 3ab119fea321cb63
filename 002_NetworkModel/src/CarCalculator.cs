using CarX;
using UnityEngine;

/// <summary>Works out the best engine speeds of a car from its description (torque curve and gear ratios).</summary>
public static class CarCalculator
{
    const float Step = 25f;

    /// <summary>Engine torque at an rpm: the description's samples, or a curve peaking at maxTorqueRPM without them.</summary>
    public static float TorqueAt(CarDesc desc, float rpm)
    {
        var e = desc.engine;
        var c = e.torqueCurveSamples;
        if (c == null || c.Length == 0)
        {
            float x = (rpm - e.maxTorqueRPM) / Mathf.Max(1f, e.revLimiter - e.idleRPM);
            return Mathf.Max(0f, e.maxTorque * (1f - x * x));
        }
        if (rpm <= c[0].rpm)
            return c[0].torque;
        for (int i = 1; i < c.Length; i++)
            if (rpm <= c[i].rpm)
                return Mathf.Lerp(c[i - 1].torque, c[i].torque, (rpm - c[i - 1].rpm) / Mathf.Max(1e-3f, c[i].rpm - c[i - 1].rpm));
        return c[c.Length - 1].torque;
    }

    /// <summary>
    /// Index 0: the launch rpm (where the engine gives most torque); index g: the rpm to shift up from gear g,
    /// the first past the launch rpm at which the next gear (with the rpm it falls to) pushes the wheels harder, or the rev limiter
    /// when it never does. The top gear gets the rev limiter.
    /// </summary>
    public static float[] OptimalLaunchAndShiftPointsRpm(CarDesc desc, float revLimiter)
    {
        var ratios = desc.gearBox.gearRatios;
        var points = new float[Mathf.Max(1, ratios.Length)];
        float idle = desc.engine.idleRPM;

        float best = -1f;
        points[0] = idle;
        for (float r = idle; r <= revLimiter; r += Step)
        {
            float t = TorqueAt(desc, r);
            if (t > best)
            {
                best = t;
                points[0] = r;
            }
        }

        for (int g = 1; g < points.Length; g++)
        {
            points[g] = revLimiter;
            if (g + 1 >= ratios.Length || ratios[g] <= 0f)
                continue;
            float drop = ratios[g + 1] / ratios[g];
            for (float r = points[0]; r <= revLimiter; r += Step)
                if (TorqueAt(desc, r * drop) * ratios[g + 1] > TorqueAt(desc, r) * ratios[g])
                {
                    points[g] = r;
                    break;
                }
        }
        return points;
    }
}
