/*
 * Drives a bank screen whose MultiPage list shows premium currency on page 1 and common currency
 * on page 0. Setting moneyType moves the list, re-enables CarInfoDesk buttons and raises
 * onMoneyTypeChanged. A page change started by the list itself only updates the backing field.
 * OnPush saves the desk's back-button state and OnPop restores it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class BankScreen : IScreen
{
    [SerializeField]
    MultiPage list;

    /// <summary>
    /// Holds CarInfoDesk's back-button state from OnPush so that OnPop can restore it.
    /// </summary>
    bool isBackEnable = false;

    [SerializeField]
    List<GameObject> gasOffer = new List<GameObject>();

    public static string Transition { get; set; }

    public bool isAnimated { get { return list.isAnimated; } }

    /// <summary>
    /// Assumes the current page has a ToggleSelector with at least one toggle.
    /// </summary>
    public GameObject FirstBankElement { get { return list.currentPage.GetComponent<ToggleSelector>().toggles[0].gameObject; } }

    public event Action onMoneyTypeChanged;

    public Money.Type moneyType
    {
        get { return _moneyType; }
        set
        {
            _moneyType = value;
            Repaint();

            if (onMoneyTypeChanged != null)
                onMoneyTypeChanged();
        }
    }

    Money.Type _moneyType = Money.Type.Premium;

    void Awake()
    {
        list.OnMapStartChange += List_OnMapChanged;
        SetOfferLabels();
    }

    void SetOfferLabels ()
    {
        bool active = Settings.Instance.GasOffer;

        foreach (GameObject gasObj in gasOffer)
            gasObj.SetActive(active);
    }

    void List_OnMapChanged(int index)
    {
        // Writes the field directly, so a swipe neither calls GotoPage again nor fires
        // onMoneyTypeChanged; any index other than 1 counts as Common.
        _moneyType = index == 1 ? Money.Type.Premium : Money.Type.Common;
    }

    void OnMoneyClicked()
    {
        // Goes through the property, so the list moves to page 0 and listeners are notified.
        moneyType = Money.Type.Common;

        GameEvents.Push (GameEvents.Event.BankGoldTabOpen, "PreviousScreen", ScreenController.instance.previousScreen);
    }

    public override void OnPush()
    {
        base.OnPush();

        isBackEnable = CarInfoDesk.Instance.backButtonEnable;
        CarInfoDesk.Instance.backButtonEnable = true;

        GameEvents.Push (GameEvents.Event.BankCashTabOpen, "PreviousScreen", ScreenController.instance.previousScreen);
        ShopDescription.OnBankOpen();

        CarInfoDesk.Instance.gameObject.SetActive(true);
    }

    public override void OnPop()
    {
        base.OnPop();

        // Undoes the true forced by OnPush and Repaint.
        CarInfoDesk.Instance.backButtonEnable = isBackEnable;

        // Logs a potential purchase only when neither currency was just bought, with ClickOnPack
        // "1" or "0" taken from BeforePurchase.
        if(!Money.PremiumJustPurchased && !Money.CommonJustPurchased)
                GameEvents.Push (GameEvents.Event.PotentialPurchase, "Transition", Transition, "ClickOnPack", (Money.BeforePurchase)? "1" : "0");

        ShopDescription.OnBankClose();
    }

    void OnEnable()
    {
        UICamera.selectedObject = null;
    }

    void Repaint()
    {
        if (moneyType == Money.Type.Premium)
            list.GotoPage(1,1);
        else
            list.GotoPage(0,1);
        
        CarInfoDesk.Instance.bankButtonEnable = true;
        CarInfoDesk.Instance.EnableGasButton(true);
        CarInfoDesk.Instance.backButtonEnable = true;
    }
}
