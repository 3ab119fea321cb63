using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The current car's part slots for the category shown on the upgrade screen. fixedUpgrades holds what is
/// installed (a copy of the car's upgrades), upgradeList the parts put in the slots and not paid for yet.
/// A card dropped on a slot (or clicked, on TV) goes into upgradeList; the screen's install pays for them.
/// </summary>
public class CarUpgradeSlots : MonoBehaviour
{
    [SerializeField] private UpgradeCategorySelector categorySelector;
    [SerializeField] private UpgradePartSelector partSelector;
    [SerializeField] private UpgradePartPaintData paintData;
    public List<UpgradeSlot> slots = new List<UpgradeSlot>();

    public List<EventDelegate> onUpgradeListChanged = new List<EventDelegate>();
    public event Action OnRepaintCost;

    private UpgradeData2.UpgradeList _fixed;
    private NetworkModel.Upgrades _fixedSource;
    private UpgradeData2.UpgradeList _pending;

    /// <summary>Selected slot, -1 for none.</summary>
    public int selected { get; private set; } = -1;

    /// <summary>The installed parts; reloaded when the current car (or its upgrades) changed.</summary>
    public UpgradeData2.UpgradeList fixedUpgrades
    {
        get
        {
            var upgrades = Settings.Instance.currentCar.Upgrades;
            if (_fixed == null || (upgrades != _fixedSource && upgrades != _fixed.ToNetworkModel()))
                _fixed = new UpgradeData2.UpgradeList(upgrades);
            _fixedSource = upgrades;
            return _fixed;
        }
    }

    /// <summary>Parts waiting to be installed, by slot; Nothing marks an untouched slot.</summary>
    public UpgradeData2.UpgradeList upgradeList
    {
        get { return _pending ?? (_pending = new UpgradeData2.UpgradeList(false)); }
    }

    private UpgradeData2.UpgradeCategory category
    {
        get { return categorySelector.currentCategory; }
    }

    public int fixedNum
    {
        get { return fixedUpgrades.CountNot(category, UpgradeData2.UpgradeGrade.Nothing); }
    }

    public int numToInstall
    {
        get { return upgradeList.CountNot(category, UpgradeData2.UpgradeGrade.Nothing); }
    }

    /// <summary>Usable slots with neither an installed nor a waiting part.</summary>
    public int freeSlotNum
    {
        get
        {
            var installed = fixedUpgrades.values(category);
            var waiting = upgradeList.values(category);
            int free = 0;
            for (int i = 0; i < fixedUpgrades.maxUpgradeCount; i++)
            {
                if (installed[i].Grade == (int)UpgradeData2.UpgradeGrade.Nothing && waiting[i].Grade == (int)UpgradeData2.UpgradeGrade.Nothing)
                    ++free;
            }
            return free;
        }
    }

    private void Awake()
    {
        if (categorySelector == null || partSelector == null)
        {
            var screen = GetComponentInParent<UpgradeScreen>();
            if (screen != null)
            {
                categorySelector = categorySelector ?? screen.upgradeCategorySelector;
                partSelector = partSelector ?? screen.upgradePartSelector;
            }
        }
        if (partSelector != null)
        {
            partSelector.onDragEnd.Add(new EventDelegate(OnDragEnd));
            partSelector.OnPartClick += OnPartClick;
        }
        for (int i = 0; i < slots.Count; i++)
        {
            int idx = i;
            if (slots[i].delete)
                slots[i].delete.onClick.Add(new EventDelegate(() => PutPart(idx, UpgradeData2.UpgradeGrade.Nothing)));
        }
    }

    public void Select(int slotIdx)
    {
        selected = slotIdx;
        Repaint();
    }

    /// <summary>Drops the waiting parts and the slot selection and takes the installed parts from the car again.</summary>
    public void ResetSlots()
    {
        _fixed = null;
        upgradeList.Fill(UpgradeData2.UpgradeGrade.Nothing);
        selected = -1;
        Repaint();
        if (OnRepaintCost != null)
            OnRepaintCost();
    }

    /// <summary>Puts a part (Nothing = takes the waiting one out) into a slot of the current category.</summary>
    public void PutPart(int slotIdx, UpgradeData2.UpgradeGrade grade)
    {
        if (slotIdx < 0 || slotIdx >= fixedUpgrades.maxUpgradeCount)
            return;
        upgradeList.SetUpgrade(category, grade, slotIdx);
        EventDelegate.Execute(onUpgradeListChanged);
        Repaint();
        if (OnRepaintCost != null)
            OnRepaintCost();
    }

    public void Repaint()
    {
        if (categorySelector == null)
            return;
        var installed = fixedUpgrades.values(category);
        var waiting = upgradeList.values(category);
        int count = fixedUpgrades.maxUpgradeCount;
        for (int i = 0; i < slots.Count; i++)
        {
            var slot = slots[i];
            slot.SetActive(i < count);
            if (i >= count)
                continue;
            bool isWaiting = waiting[i].Grade != (int)UpgradeData2.UpgradeGrade.Nothing;
            var grade = (UpgradeData2.UpgradeGrade)(isWaiting ? waiting[i].Grade : installed[i].Grade);
            if (paintData != null)
            {
                var style = paintData.GetStyle(category, grade);
                if (slot.icon)
                    slot.icon.spriteName = style.icon;
                if (slot.gradeIcon)
                    slot.gradeIcon.spriteName = style.iconGrade;
                if (slot.bkg)
                {
                    slot.bkg.spriteName = style.bkg;
                    slot.bkg.color = style.color;
                }
                if (slot.mainbkg)
                    slot.mainbkg.color = style.mainColor;
            }
            if (slot.icon)
                slot.icon.gameObject.SetActive(grade != UpgradeData2.UpgradeGrade.Nothing);
            if (slot.delete)
                slot.delete.gameObject.SetActive(isWaiting);
            if (slot.animator && slot.animator.isActiveAndEnabled)
            {
                slot.animator.SetBool("selected", i == selected);
                slot.animator.SetBool("new", isWaiting);
            }
        }
    }

    private void OnDragEnd()
    {
        var part = partSelector.dragPart;
        if (!part || part.category != category)
            return;
        Vector3 pos = part.transform.position;
        for (int i = 0; i < slots.Count && i < fixedUpgrades.maxUpgradeCount; i++)
        {
            var root = slots[i].root;
            var col = root ? root.GetComponent<Collider>() : null;
            if (col != null && col.bounds.Contains(pos))
            {
                PutPart(i, part.grade);
                return;
            }
        }
    }

    /// <summary>TV: the clicked card goes into the selected slot, else the first free one, else the first without a waiting part.</summary>
    private void OnPartClick(UpgradePart part)
    {
        int idx = selected;
        if (idx < 0)
        {
            var installed = fixedUpgrades.values(category);
            var waiting = upgradeList.values(category);
            int count = fixedUpgrades.maxUpgradeCount;
            for (int i = 0; i < count && idx < 0; i++)
                if (installed[i].Grade == 0 && waiting[i].Grade == 0)
                    idx = i;
            for (int i = 0; i < count && idx < 0; i++)
                if (waiting[i].Grade == 0)
                    idx = i;
        }
        PutPart(idx, part.grade);
    }
}
