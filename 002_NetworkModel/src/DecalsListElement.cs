/*
 * Represents one decal list entry: it holds the entry's CarDecalDesc and isNew flag, shows the
 * decal's library icon tinted with the descriptor's color, shows its selected state through an
 * Animator bool, and raises OnClickElement when clicked.
 */
using System;
using UnityEngine;

public class DecalsListElement: MonoBehaviour
{
    public UITexture icon;
    public UILabel txtTittle;
    public UILabel txtNumber;
    public CarDecalDesc decalDesc;
    public bool isNew;
    [SerializeField] private UIToggle toggle;
    [SerializeField] private UICenterOnClick centerOnClick;

    public event Action<DecalsListElement> OnClickElement;

    public DecalsListElement(CarDecalDesc carDecalDesc)
    {
        SetDecal(carDecalDesc);
    }

    /// <summary>
    /// Fills serialized references that were not assigned and routes every change of the toggle to
    /// SetSelection.
    /// </summary>
    void Awake()
    {
        if (!toggle)
        {
            toggle = GetComponent<UIToggle>();
        }

        if (toggle)
        {
            toggle.onChange.Add(new EventDelegate(OnToggle));
        }

        if (!centerOnClick)
        {
            centerOnClick = GetComponent<UICenterOnClick>();
        }
    }

    /// <summary>
    /// A null descriptor is ignored and the previous one is kept.
    /// </summary>
    public void SetDecal(CarDecalDesc carDecalDesc)
    {
    	if(carDecalDesc == null)
    		return;

        decalDesc = carDecalDesc;
        InitIcon();
    }

    public void InitIcon()
    {
        if (icon == null)
        {
            icon = new UITexture();
        }

        icon.mainTexture = DecalLibrary.instance.FindDecal(decalDesc.packId, decalDesc.decalId).icon;
        // Forces the descriptor's own color to be opaque, not just the icon tint.
        decalDesc.color.a = 255;
        icon.color = decalDesc.color;
    }

    CarDecalDesc GetCarDecalDesc()
    {
        return decalDesc;
    }

    /// <summary>
    /// Selecting also calls the UICenterOnClick component, when present, so the entry is scrolled
    /// to the center.
    /// </summary>
    public void SetSelection(bool isSelect)
    {
        Animator animator = GetComponent<Animator>();
        animator.SetBool("toggleOn", isSelect);
        if (isSelect && centerOnClick)
        {
            centerOnClick.OnClick();
        }
    }

    void OnToggle()
    {
        SetSelection(toggle.value);
    }

    void OnClick()
    {
        if (OnClickElement != null)
            OnClickElement(this);
    }
}
