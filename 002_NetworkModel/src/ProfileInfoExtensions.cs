using NetworkModel;

/// <summary>Named values kept in the profile's Info map (counters, flags, last choices).</summary>
public static class ProfileInfoExtensions
{
    public static string GetInfo(this Profile profile, string key)
    {
        string value;
        return profile.Info != null && profile.Info.TryGetValue(key, out value) ? value : null;
    }

    /// <summary>The value as an int, or defaultValue when it is missing or not a number.</summary>
    public static int TryGetInfo(this Profile profile, string key, int defaultValue)
    {
        int result;
        return int.TryParse(profile.GetInfo(key), out result) ? result : defaultValue;
    }

    public static void SetInfo(this Profile profile, string key, string value)
    {
        if (profile.Info == null)
            profile.Info = new System.Collections.Generic.Dictionary<string, string>();
        profile.Info[key] = value;
    }
}
