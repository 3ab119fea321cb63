using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An upgrade-part card: which part (category, grade, car class), how many of it the player holds, and
/// whether it is premium. Repaint draws it from the paint data; onPress runs when it is pressed and
/// onDrag once when a press turns into a drag (the card is then dragged to a slot).
/// </summary>
public class UpgradePart : UIButton
{
    public UpgradeData2.UpgradeCategory category;
    public UpgradeData2.UpgradeGrade grade;
    public InfoCarData.CarClass carClass;
    public int count = 1;
    public bool isPremium;

    public UpgradePartPaintData paintData;
    public UISprite icon;
    public UISprite gradeIcon;
    public UISprite bkg;
    public UISprite mainBkg;
    public UILabel countLabel;
    public UILabel classLabel;
    public GameObject premiumMark;

    public List<EventDelegate> onPress = new List<EventDelegate>();
    public List<EventDelegate> onDrag = new List<EventDelegate>();

    private bool _dragStarted;

    public void Repaint()
    {
        if (paintData != null)
        {
            var style = paintData.GetStyle(category, grade);
            if (icon)
                icon.spriteName = style.icon;
            if (gradeIcon)
                gradeIcon.spriteName = style.iconGrade;
            if (bkg)
            {
                bkg.spriteName = style.bkg;
                bkg.color = style.color;
            }
            if (mainBkg)
                mainBkg.color = style.mainColor;
        }
        if (countLabel)
        {
            // A single card shows no count.
            countLabel.gameObject.SetActive(count > 1);
            countLabel.text = "x" + count;
        }
        if (classLabel)
            classLabel.text = InfoCarData.CarClassToClassName(carClass);
        if (premiumMark)
            premiumMark.SetActive(isPremium);
    }

    private void OnPress(bool pressed)
    {
        _dragStarted = false;
        if (pressed && isEnabled)
            EventDelegate.Execute(onPress);
    }

    private void OnDrag(Vector2 delta)
    {
        if (_dragStarted || !isEnabled)
            return;
        _dragStarted = true;
        EventDelegate.Execute(onDrag);
    }
}
