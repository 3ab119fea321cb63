using UnityEngine;

/// <summary>
/// A rim model saved as an asset under Resources "Rims/Race/" or "Rims/Garage/", loaded by CarRimsLibrary.
/// </summary>
public class CarRimsAsset : ScriptableObject
{
    public CarRimsData rimsData;
}
