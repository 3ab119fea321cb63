using UnityEngine;

/// <summary>A car's garage model (Resources "CarGarage/&lt;car&gt;"), referenced by the car's static data.</summary>
public class CarGarage : MonoBehaviour
{
}
