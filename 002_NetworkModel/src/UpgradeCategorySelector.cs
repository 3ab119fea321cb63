using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The category tabs of the upgrade screen: one toggle per category (categories[i] belongs to
/// toggles[i]); each tab's "new" icon shows while the current car can get an upgrade in that category.
/// </summary>
public class UpgradeCategorySelector : ToggleSelector
{
    [Serializable]
    public class Section
    {
        public UpgradeData2.UpgradeCategory category;
        public UIWidget iconNew;
    }

    public List<UpgradeData2.UpgradeCategory> categories = new List<UpgradeData2.UpgradeCategory>();
    /// <summary>Same order as categories.</summary>
    public List<Section> sections = new List<Section>();

    /// <summary>The selected tab's category (the first one while none is selected); setting an unlisted one is ignored.</summary>
    public UpgradeData2.UpgradeCategory currentCategory
    {
        get
        {
            if (selected >= 0 && selected < categories.Count)
                return categories[selected];
            return categories.Count > 0 ? categories[0] : UpgradeData2.UpgradeCategory.Engine;
        }
        set
        {
            int idx = categories.IndexOf(value);
            if (idx >= 0)
                Select(idx);
        }
    }

    public void Repaint()
    {
        foreach (var section in sections)
        {
            if (section.iconNew)
                section.iconNew.gameObject.SetActive(UpgradeData2.GetAvailableUpgrade(section.category) != UpgradeData2.UpgradeGrade.Nothing);
        }
    }
}
