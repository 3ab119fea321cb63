using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// How upgrade-part cards look: per grade the colours, background and grade badge, per category the
/// part icon. GetStyle combines the two for one card.
/// </summary>
public class UpgradePartPaintData : ScriptableObject
{
    [Serializable]
    public class Style
    {
        public string icon;
        public string iconGrade;
        public string bkg;
        public Color color = Color.white;
        public Color mainColor = Color.white;
    }

    [Serializable]
    public class GradeStyle
    {
        public UpgradeData2.UpgradeGrade grade;
        public string iconGrade;
        public string bkg;
        public Color color = Color.white;
        public Color mainColor = Color.white;
    }

    [Serializable]
    public class CategoryIcon
    {
        public UpgradeData2.UpgradeCategory category;
        public string icon;
    }

    public List<GradeStyle> grades = new List<GradeStyle>();
    public List<CategoryIcon> categories = new List<CategoryIcon>();

    /// <summary>A grade or category missing from the lists keeps the defaults (white, no sprite).</summary>
    public Style GetStyle(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        var style = new Style();
        var g = grades.Find(a => a.grade == grade);
        if (g != null)
        {
            style.iconGrade = g.iconGrade;
            style.bkg = g.bkg;
            style.color = g.color;
            style.mainColor = g.mainColor;
        }
        var c = categories.Find(a => a.category == category);
        if (c != null)
            style.icon = c.icon;
        return style;
    }
}
