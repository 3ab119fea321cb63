using System.Collections.Generic;

/// <summary>
/// Lookup of a car's presets and paints by id, falling back to the first entry for an id the car
/// does not have (e.g. another player's custom preset).
/// </summary>
public static class CarPaintDescHelper
{
    /// <summary>Null only for an empty list.</summary>
    public static CarVisualPreset Get(List<CarVisualPreset> presets, int id)
    {
        var found = presets.Find(p => p.Id == id);
        return found ?? (presets.Count > 0 ? presets[0] : null);
    }

    /// <summary>Null only for an empty list.</summary>
    public static CarPaintDesc Get(List<CarPaintDesc> paints, int id)
    {
        var found = paints.Find(p => p.Id == id);
        return found ?? (paints.Count > 0 ? paints[0] : null);
    }
}
