/*
 * Runs the three-slot upgrade bench of the workshop: the player clicks or drags parts from the
 * part selector, each accepted part is pushed onto stackCards, and the slots are redrawn from that
 * stack and from workShopElement. The first accepted card must have an upgradable grade; it
 * becomes workShopElement.UpgradingElement, fills the left slot, and the right slot previews the
 * same category one grade higher. Later cards stack up behind it, and only the top one is shown in
 * the middle slot. onUpgradeListChanged fires after every add or release so the owning screen can
 * recompute its state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorkShopSlots : MonoBehaviour
{
    public event Action onUpgradeListChanged;

    [SerializeField] Collider slotCollider;
    [SerializeField] GameObject decorMiddleGO;
    [SerializeField] WorkShopPartSelector partSelector;
    [SerializeField] UpgradePartPaintData paintData;

    [Header("Slots")]
    [SerializeField] UpgradeSlot leftSlot;
    [SerializeField] UpgradeSlot middleSlot;
    [SerializeField] UpgradeSlot rightSlot;

    [Header("Sounds")]
    [SerializeField] List<AudioClip> putSounds = new List<AudioClip>();

    /// <summary>
    /// Holds every card placed on the bench, including the left-slot card at the bottom. A Stack
    /// enumerates from top to bottom, so the left-slot card is always enumerated last.
    /// </summary>
    public Stack<NetworkModel.UpgradeCard> stackCards = new Stack<NetworkModel.UpgradeCard>();

    public InfoCarData.CarClass carClass { get; set; }

    public NetworkModel.WorkshopInfo workShopElement { get; set; }

    /// <summary>
    /// The left slot until an upgrading element exists, then the middle slot. The right slot is
    /// never returned because it only ever shows a preview.
    /// </summary>
    public UpgradeSlot freeSlot
    {
        get
        {
            UpgradeSlot slot = leftSlot;

            if (isSetLeftSlot == true)
            {
                slot = middleSlot;
            }

            return slot;
        }
    }

    /// <summary>
    /// Derived from workShopElement rather than from the stack, so assigning or clearing
    /// workShopElement changes this value directly.
    /// </summary>
    public bool isSetLeftSlot
    {
        get
        {
            return workShopElement != null && workShopElement.UpgradingElement != null;
        }
    }

    public bool fixedForTimer { get; set; }

    /// <summary>
    /// Counts cards on the bench with the given category and grade, comparing them as ints because
    /// the cards store both as plain integers.
    /// </summary>
    public int ExistInStackCount(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        int result = 0;

        foreach (NetworkModel.UpgradeCard upgradeCard in stackCards)
        {
            if (upgradeCard.Category == (int)category && upgradeCard.Grade == (int)grade)
            {
                result++;
            }
        }

        return result;
    }

    void Awake()
    {
        partSelector.onClick += PartSelector_onClick;
        partSelector.onDragStart += DragStart;
        partSelector.onDragEnd += DragEnd;

        // The delete buttons are wired once here; each lambda passes a slot that ReleaseUpgrade
        // compares against leftSlot to choose between a full clear and a single pop.
        leftSlot.delete.onClick.Add(new EventDelegate(() => ReleaseUpgrade(leftSlot)));
        middleSlot.delete.onClick.Add(new EventDelegate(() => ReleaseUpgrade(middleSlot)));
        rightSlot.delete.onClick.Add(new EventDelegate(() => ReleaseUpgrade(leftSlot)));
    }

    void PartSelector_onClick(UpgradePart part)
    {
        AudioTools.PlayRandomSound(putSounds);
            HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.UpgradePut);
        SetupUpgrade(part.category, part.grade);
    }

    void OnEnable()
    {
        Repaint();
    }

    void DragStart()
    {
        if (partSelector.Enable == false)
        { return; }

        // dragPart can be null, so the check below only blocks the highlight when a part exists.
        UpgradePart part = partSelector.dragPart;
        // get dragged part

        if (part && isSetLeftSlot == false && UpgradeData2.isUpgradable(part.grade) == false)
        {
            return;
        }

        ShowFreeSlots(true);
    }

    void DragEnd()
    {
        if (partSelector.Enable == false)
        { return; }

        UpgradePart part = partSelector.dragPart;

        if (part)
        {
            // The highlight is hidden on every drop that has a part, whether or not the drop lands
            // inside the collider.
            ShowFreeSlots(false);

            Vector3 mouse = part.transform.position;

            // A drop counts when the part's world position falls inside the collider's
            // axis-aligned bounds; the actual pointer position is not used.
            if (slotCollider.bounds.Contains(mouse))
            {
                AudioTools.PlayRandomSound(putSounds);
                HapticIntegration.PlayBuiltinEffect(HapticIntegration.GameEvent.UpgradePut);
                SetupUpgrade(part.category, part.grade);
            }
        }
    }

    public void CheckLeftSlotForUpgradable(UpgradePart part)
    {
        if (isSetLeftSlot == false)
        {
            bool result = UpgradeData2.isUpgradable(part.grade);

            leftSlot.animator.SetBool("block", !result);
        }
    }

    void ReleaseUpgrade(UpgradeSlot slot)
    {
        // Releasing the left slot empties the whole bench, because every other card only makes
        // sense on top of it.
        if (slot == leftSlot)
        {
            workShopElement = null;
            stackCards.Clear();
        }
        else
        {
            // On an empty stack the method returns early, so no repaint, selector reset or event
            // happens.
            if (stackCards.Count == 0)
            {
                return;
            }

            // Only the top card is removed. Repaint then shows the next card in the middle slot,
            // but only while more than one card remains.
            stackCards.Pop();
            DeactivateSlot(middleSlot);
        }

        Repaint();

        partSelector.ResetSlotsPosition();
        partSelector.Repaint();

        if (onUpgradeListChanged != null)
        { onUpgradeListChanged(); }
    }

    public void ShowFreeSlots(bool visibility)
    {
        // The free slot's object is switched on even when visibility is false; only the showFree
        // flag decides what the animator shows.
        freeSlot.animator.gameObject.SetActive(true);
        freeSlot.animator.SetBool("showFree", visibility);
    }

    void SetupUpgrade(UpgradeData2.UpgradeCategory category, UpgradeData2.UpgradeGrade grade)
    {
        NetworkModel.UpgradeCard setedUpgradeCard = new NetworkModel.UpgradeCard((int)category, (int)grade);

        // These steps run only for the first card: it must be upgradable, it becomes the upgrading
        // element, and a grade + 1 copy is previewed in the right slot. For example, a grade 2
        // card shows a grade 3 preview.
        if (isSetLeftSlot == false)
        {
            if (UpgradeData2.isUpgradable(grade) == false)
            { return; }

            if (workShopElement == null)
            {
                workShopElement = new NetworkModel.WorkshopInfo();
            }

            // An UpgradingElement that is already set is kept, so a repeated call never replaces
            // it.
            if (workShopElement.UpgradingElement == null)
            {
                workShopElement.UpgradingElement = setedUpgradeCard;
            }

            ActivateSlot((new NetworkModel.UpgradeCard((int)category, (int)grade + 1)), rightSlot);
        }

        // Every accepted card is pushed, including the first one, which therefore sits at the
        // bottom of the stack underneath the later cards.
        stackCards.Push(setedUpgradeCard);

        if (onUpgradeListChanged != null)
        {
            onUpgradeListChanged();
        }

        Repaint();
    }

    public void Repaint()
    {
        // When there is no upgrading element, every slot is cleared and stackCards is left as it
        // is.
        bool state = (workShopElement == null || workShopElement.UpgradingElement == null);

        if (state)
        {
            DeactivateAllSlots();
        }
        else
        {
            NetworkModel.UpgradeCard upgradeCard = workShopElement.UpgradingElement;

            ActivateSlot(upgradeCard, leftSlot);
            leftSlot.animator.SetBool("fixed", false);
            leftSlot.animator.SetBool("install", false);
            leftSlot.animator.SetBool("showFree", false);

            // While a timer runs, the middle slot stays empty and the right slot is rebuilt from
            // the saved element as grade + 1.
            if (fixedForTimer)
            {
                DeactivateSlot(middleSlot);
                ActivateSlot(new NetworkModel.UpgradeCard(workShopElement.UpgradingElement.Category, workShopElement.UpgradingElement.Grade + 1), rightSlot);
            }
            else
            {
                // A count of 1 means the stack holds only the left-slot card, so the middle slot
                // is left unchanged.
                if (stackCards.Count > 1)
                {
                    NetworkModel.UpgradeCard stackUpgradeCard = stackCards.Peek();
                    ActivateSlot(stackUpgradeCard, middleSlot);
                }
            }
        }

        // With a joystick the free slot stays highlighted, because there is no drag gesture to
        // reveal it.
        if (InputWrapper.isJoystickConnected)
        {
            ShowFreeSlots(true);
        }
    }

    public void ResetSlots()
    {
        workShopElement = null;
        DeactivateAllSlots();
        fixedForTimer = false;
        stackCards.Clear();
    }

    public void ShowMiddleSlot(bool state)
    {
        StartCoroutine(WaitAndShowMiddleSlot(state));
    }

    /// <summary>
    /// The change lands one frame later, after any Repaint made in the same frame. The middle slot
    /// and the middle decoration are always shown opposite to each other.
    /// </summary>
    IEnumerator WaitAndShowMiddleSlot(bool state)
    {
        yield return null;

        middleSlot.animator.gameObject.SetActive(state);
        decorMiddleGO.SetActive(!state);
    }

    void ActivateSlot(NetworkModel.UpgradeCard upgradeCard, UpgradeSlot slot)
    {


        // Fills the slot's sprites and colours from the paint style for the card's category and
        // grade. mainbkg is optional on a slot.
        string carClassString = InfoCarData.CarClassToClassName(carClass);

        UpgradePartPaintData.Style style = paintData.GetStyle((UpgradeData2.UpgradeCategory)upgradeCard.Category, (UpgradeData2.UpgradeGrade)upgradeCard.Grade);

        bool isPremium = UpgradeData2.IsPremiumGrade((UpgradeData2.UpgradeGrade)upgradeCard.Grade);

        slot.gradeIcon.spriteName = style.iconGrade;
        slot.bkg.color = style.color;
        slot.bkg.spriteName = style.bkg;
        if (slot.mainbkg)
        {
            slot.mainbkg.color = style.mainColor;
        }
        slot.icon.spriteName = style.icon;

        // The title shows the car class name and is hidden for premium grades.
        slot.title.text = carClassString;
        slot.title.gameObject.SetActive(!isPremium);

        slot.SetActive(true);

        // The fixed flag is set and cleared within the same frame, and the install flag is then
        // raised.
        slot.animator.SetBool("fixed", true);
        slot.animator.SetBool("fixed", false);
        slot.animator.SetBool("install", true);
    }

    void DeactivateAllSlots()
    {
        DeactivateSlot(leftSlot);
        DeactivateSlot(middleSlot);
        DeactivateSlot(rightSlot);
    }

    void DeactivateSlot(UpgradeSlot slot)
    {
        // A missing slot reference is skipped without error.
        if (slot == null)
        {
            return;
        }

        slot.animator.SetBool("fixed", false);
        slot.animator.SetBool("install", false);
        slot.animator.SetBool("showFree", false);

        slot.SetActive(false);
    }

    void OnValidate()
    {
        partSelector.MustBeNotNull();
        paintData.MustBeNotNull();
        slotCollider.MustBeNotNull();

        decorMiddleGO.MustBeNotNull();
    }
}
