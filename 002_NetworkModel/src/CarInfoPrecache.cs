using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Ratings and drag times worked out ahead for shop cars with every slot at installUpgrades, so
/// screens can show them without simulating.
/// </summary>
public class CarInfoPrecache : ScriptableObject
{
    [Serializable]
    public class Item
    {
        public string carId;
        public float rating;
        /// <summary>Drag time by distance index.</summary>
        public List<float> raceTimes = new List<float>();
    }

    public UpgradeData2.UpgradeGrade installUpgrades;
    public List<Item> cache = new List<Item>();
}
