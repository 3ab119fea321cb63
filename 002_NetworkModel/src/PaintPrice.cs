/*
 * Holds paint prices set up per car, a stock price, a custom price and one price per clear-coat
 * material, and looks them up by car name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PaintPrice: MonoBehaviour
{
    [Serializable]
    public class PaintPriceData
    {
        [Serializable]
        public class MaterialPrice
        {
            public ClearCoatType material;
            public Money price = new Money();

            public MaterialPrice(ClearCoatType mat)
            {
                material = mat;
            }
        }
        public string carName;
        public Money stockPrice = new Money();
        public Money customPrice = new Money();
        public List<MaterialPrice> materialPrices = new List<MaterialPrice>();

        public PaintPriceData(string name)
        {
            carName = name;
        }
    }

    public List<PaintPriceData> paintPrices = new List<PaintPriceData>();

    /// <summary>
    /// Returns the first entry whose name matches exactly, or null when none does.
    /// </summary>
    public PaintPriceData GetPriceByName(string carName)
    {
        return paintPrices.Find(a => a.carName == carName);
    }
}
