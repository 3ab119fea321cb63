using UnityEngine;

/// <summary>
/// Put on a race scene's result layout to say how many player rows it has room for; it registers itself
/// (by its type) for the result screen to resolve.
/// </summary>
public class ResultScreenModificator : DependancyBehaviour
{
    public int maxRecords = 4;

    /// <summary>How many of driversCount rows are shown.</summary>
    public int RecordsNum(int driversCount)
    {
        return Mathf.Clamp(driversCount, 0, maxRecords);
    }
}
