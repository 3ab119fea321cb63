/*
 * Wraps a networked car customization record for editing paint, tint, rims and decals, and
 * converts it back with ToThrift. The constructor copies decals, stock paint, custom paints, tint
 * and rims from the record, resolving ids against the Customizations catalogue passed alongside
 * it. Paint slots and decal views are arrays indexed by casting enum values to int, sized by
 * counting those enums. Stock paint and custom paints interact: selecting a valid stock paint
 * clears custom paints, and painting the ALL part drops the stock paint id. Colors are stored as
 * packed integers with red in the lowest byte.
 */
using System;
using System.Collections.Generic;
using dr3d.model;
using UnityEngine;

public class CarCustomizationData
{
    public class DecalViewInfo
    {
        public List<DecalLayer> layers = new List<DecalLayer>();
    }

    /// <summary>
    /// Nested wrapper over the model paint record, where a null info means the slot is disabled;
    /// setting Color or FinishType creates the record on demand.
    /// </summary>
    public class PaintInfo
    {
        public dr3d.model.PaintInfo info;

        public Color Color
        {
            // A disabled slot reads as black rather than throwing.
            get { return info == null ? Color.black : ToColor(info.Color); }
            set
            {
                if (info == null)
                {
                    info = new dr3d.model.PaintInfo();
                }
                info.Color = FromColor(value);
            }
        }

        public PaintFinishType? FinishType
        {
            get { return info == null ? null : (PaintFinishType?)info.FinishType; }
            set
            {
                if (info == null)
                {
                    info = new dr3d.model.PaintInfo();
                }
                info.FinishType = value.Value;
            }
        }

        public bool IsDisabled()
        {
            return info == null;
        }

        public void Disable()
        {
            info = null;
        }
    }

    public class Tint
    {
        public Color Color;
        /// <summary>
        /// Stock stays true and id stays -1 unless the constructor finds a matching stock tint in
        /// the catalogue.
        /// </summary>
        public bool Stock = true;
        public int id = -1;
        public override string ToString()
        {
            return
                "{Stock: " + Stock + ", id: " + id + ", Color: " + Color + "}";
        }
    }

    private CarCustomizationData.PaintInfo _stockPaintInfo = null;
    private int? _stockPaintId = null;
    public Tint tint;
    public Rims rims;
    private Customizations _carCustomizations;
    /// <summary>
    /// Arrays are indexed by (int) of the enum, so the enum values must run from 0 to Count - 1.
    /// </summary>
    public DecalViewInfo[] decals = new DecalViewInfo[DecalViewCount];
    public PaintInfo[] paint = new PaintInfo[PaintDetailCount];

    public CarCustomizationData(Customization customization, Customizations carCust)
    {
        // Must be assigned before stockPaintId is set below, because that setter looks up the
        // catalogue through carCustomizations.
        _carCustomizations = carCust;
        for (int i = 0; i < DecalViewCount; ++i)
        {
            decals[i] = new DecalViewInfo();
            if (customization != null && customization.Decals != null)
            {
                if (customization.Decals.ContainsKey((DecalView)i))
                {
                    // The dictionary's list is assigned by reference, so later layer edits here
                    // also change the record's list.
                    decals[i].layers = customization.Decals[(DecalView)i];
                }
            }
        }

        if (customization != null && customization.__isset.stockPaintId)
        {
            // Runs before the paint loop: a found stock paint clears the custom paint slots, and
            // the loop then fills them again from the record, so both survive loading.
            stockPaintId = customization.StockPaintId;
        }

        for (int i = 0; i < PaintDetailCount; ++i)
        {
            paint[i] = new PaintInfo();
            if (customization != null)
            {
                if (customization.Paint != null)
                {
                    if (customization.Paint.ContainsKey((PaintDetail)i))
                    {
                        paint[i].info = customization.Paint[(PaintDetail)i];
                    }
                }
            }
        }

        this.tint = new Tint();
        if (customization != null)
        {
            if (customization.__isset.stockTintId)
            {
                // Tint becomes non-stock only when the id exists in the catalogue; an unknown id
                // leaves the default stock tint.
                foreach (var c in carCustomizations.StockTints)
                {
                    if (c.Id == customization.StockTintId)
                    {
                        tint.id = customization.StockTintId;
                        tint.Stock = false;
                        tint.Color = CarCustomizationData.ToColor(c.Color);
                    }
                }
            }
        }
        this.rims = null;
        if (customization != null)
        {
            if (customization.__isset.rims)
            {
                this.rims = customization.Rims;
            }
        }
    }

    /// <summary>
    /// Each decal id is matched against the catalogue with a linear search; ids not found are
    /// logged and skipped, so the result can be shorter than the total layer count.
    /// </summary>
    public string[] GetAllDecalsAssetNames()
    {
        List<string> assetNames = new List<string>();
        foreach (DecalViewInfo decalViewInfo in decals)
        {
            foreach (DecalLayer decalLayer in decalViewInfo.layers)
            {
                CustomizationAsset foundDecal = null;
                foreach (CustomizationAsset asset in carCustomizations.Decals)
                {
                    if (decalLayer.DecalId == asset.Id)
                    {
                        foundDecal = asset;
                        break;
                    }
                }

                if (foundDecal != null)
                {
                    assetNames.Add(foundDecal.AssetName);
                }
                else
                {
                    Debug.Log("Decal with ID [" + decalLayer.DecalId + "] not found in Car Customizations");
                }
            }
        }
        return assetNames.ToArray();
    }

    public PaintInfo stockPaintInfo
    {
        get
        {
            return _stockPaintInfo;
        }
    }

    public int? stockPaintId
    {
        get
        {
            return _stockPaintId;
        }
        // For a non-null id, looks up the stock paint, builds its PaintInfo and clears custom
        // paints; if no entry matches, logs and resets the id to null. Setting null only stores
        // null.
        set
        {
            _stockPaintId = value;
            if (_stockPaintId != null)
            {
                _stockPaintInfo = null;
                if (_stockPaintId != null)
                {
                    foreach (var c in carCustomizations.StockPaints)
                    {
                        if (c.Id == _stockPaintId.GetValueOrDefault())
                        {
                            _stockPaintInfo = new CarCustomizationData.PaintInfo();
                            _stockPaintInfo.Color = CarCustomizationData.ToColor(c.Color);
                            _stockPaintInfo.FinishType = c.FinishType;
                            ClearAllCustomPaints();
                            return;
                        }
                    }
                }
                Debug.Log("!!! CustomizationColor for stockPaintID [" + _stockPaintId + "] not found!");
                _stockPaintId = null;
            }
        }
    }

    /// <summary>
    /// Returns the price id of the selected stock paint, or null (with a log) when none is selected
    /// or the id is missing from the catalogue.
    /// </summary>
    public int? stockPaintPriceId
    {
        get
        {
            if (_stockPaintId != null)
            {
                foreach (var c in carCustomizations.StockPaints)
                {
                    if (c.Id == _stockPaintId.GetValueOrDefault())
                    {
                        return c.PriceId;
                    }
                }
            }
            Debug.Log("Stock paint Id [" + _stockPaintId + "] not found PriceId in [" + carCustomizations.StockPaints + "]");
            return null;
        }
    }

    /// <summary>
    /// Returns the catalogue entry whose Id equals the selected rims id, or null when no rims are
    /// set or none matches.
    /// </summary>
    public CustomizationAsset GetRimsInfo()
    {
        if (rims != null)
        {
            foreach (var rim in carCustomizations.Rims)
            {
                if (rim.Id == rims.RimsId)
                {
                    return rim;
                }
            }
        }
        return null;
    }

    public DecalViewInfo GetDecalsForSide(DecalView side)
    {
        return decals[(int)side];
    }

    // Clears all custom paints without removing stock paint
    private void ClearAllCustomPaints()
    {
        for (int i = 0; i < PaintDetailCount; ++i)
        {
            paint[i] = new PaintInfo();
        }
    }

    // Paints part with new colorRGBA. Also clears stock paint if part is ALL since we can't have with both
    public PaintInfo Paint(PaintDetail detail, PaintFinishType? materialType, Color color)
    {
        if (detail == PaintDetail.ALL)
        {
            ClearAllCustomPaints();
            stockPaintId = null;
        }
        var info = paint[(int)detail];
        if (materialType.HasValue)
        {
            info.FinishType = materialType;
        }
        info.Color = color;
        return info;
    }

    public PaintInfo GetPaintInfo(PaintDetail detail)
    {
        PaintInfo pi = paint[(int)detail];
        return pi;
    }

    public Customizations carCustomizations
    {
        get
        {
            return _carCustomizations;
        }
    }

    /// <summary>
    /// True as soon as any of these is set: a stock paint, an enabled paint slot, a non-stock tint,
    /// rims, or a decal view with at least one layer.
    /// </summary>
    public bool HasVisualCustomizations()
    {
        if (stockPaintId != null)
        {
            return true;
        }
        for (int i = 0; i < PaintDetailCount; ++i)
        {
            if (!paint[i].IsDisabled())
            {
                return true;
            }
        }
        if (!tint.Stock)
        {
            return true;
        }
        if (rims != null)
        {
            return true;
        }
        for (int i = 0; i < DecalViewCount; ++i)
        {
            if (decals[i].layers.Count > 0)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Builds a new record holding only what is set: dictionaries stay null when no slot or view
    /// has data, the stock paint id only when selected, and the tint id only when the tint is not
    /// stock. Rims are always copied, including null.
    /// </summary>
    public Customization ToThrift()
    {
        var customization = new Customization();
        for (int i = 0; i < DecalViewCount; ++i)
        {
            if (decals[i].layers.Count > 0)
            {
                if (customization.Decals == null)
                {
                    customization.Decals = new Dictionary<DecalView, List<DecalLayer>>();
                }
                customization.Decals[(DecalView)i] = decals[i].layers;
            }
        }
        for (int i = 0; i < PaintDetailCount; ++i)
        {
            if (!paint[i].IsDisabled())
            {
                if (customization.Paint == null)
                {
                    customization.Paint = new Dictionary<PaintDetail, dr3d.model.PaintInfo>();
                }
                customization.Paint[(PaintDetail)i] = paint[i].info;
            }
        }
        if (stockPaintId != null)
        {
            customization.StockPaintId = stockPaintId.Value;
        }
        customization.Rims = rims;
        if (!tint.Stock)
        {
            customization.StockTintId = tint.id;
        }
        return customization;
    }

    public static int PaintDetailCount
    {
        get { return Enum.GetValues(typeof(PaintDetail)).Length; }
    }

    public static int DecalViewCount
    {
        get { return Enum.GetValues(typeof(DecalView)).Length; }
    }

    public static int PaintFinishTypeCount
    {
        get { return Enum.GetValues(typeof(PaintFinishType)).Length; }
    }


    /// <summary>
    /// Red is the low byte: 0x336699 gives r = 0x99 (153), g = 0x66 (102), b = 0x33 (51), each
    /// divided by 255.
    /// </summary>
    public static Color ToColor(int c)
    {
        int r = (c & 0xff) >> 0;
        int g = (c & 0xff00) >> 8;
        int b = (c & 0xff0000) >> 16;

        return new Color(r / 255f, g / 255f, b / 255f);
    }

    /// <summary>
    /// Inverse of ToColor, but channels are truncated, not rounded: 0.5 * 255 = 127.5 becomes 127.
    /// </summary>
    public static int FromColor(Color c)
    {
        return ((int)(c.r * 255f) << 0 | (int)(c.g * 255f) << 8 | (int)(c.b * 255f) << 16);
    }

    /// <summary>
    /// Rounds each channel and writes it as two hex digits in r, g, b order, so 0.5 gives 128 and
    /// the output "#808080" for a mid grey.
    /// </summary>
    public static string ToHexString(Color color)
    {
        string hex = Mathf.RoundToInt(color.r * 255).ToString("X2");
        hex += Mathf.RoundToInt(color.g * 255).ToString("X2");
        hex += Mathf.RoundToInt(color.b * 255).ToString("X2");
        return "#" + hex;
    }

}
