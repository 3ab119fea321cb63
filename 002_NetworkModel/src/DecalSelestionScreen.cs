/*
 * Shows the decals of the pack selected in a DecalSetList and hands a picked decal to the
 * customization screen. Update watches the list's selection, and RefreshIcons fills the icon slots
 * for the new pack. A click copies that slot's description, adds it through
 * CustomizationDecalsScreen and pops this screen.
 */
using System.Collections.Generic;
using UnityEngine;


public class DecalSelestionScreen : IScreen
{
	[SerializeField]
	public List<DecalsListElement>	decalIcons;

	[SerializeField]
	DecalSetList					categories;
		
	DecalPack						pack;
	bool							initialized;
	string							selectedPackId = string.Empty;

	void Start()
	{
		foreach (DecalsListElement icon in  decalIcons)
		{
			icon.OnClickElement += this.OnClickDecalsListElement;
		}		

		init();
	}

	void OnClickDecalsListElement(DecalsListElement selected)
	{
		// A copy is passed so later edits do not change the slot's own description.
		CarDecalDesc newCarDecal = new CarDecalDesc ();
		newCarDecal.CopyFrom (selected.decalDesc);

        var customizationDecalsScreen = ScreenController.instance.GetScreen<CustomizationDecalsScreen>(true);
        if( customizationDecalsScreen != null )
        {
            customizationDecalsScreen.AddDecal(newCarDecal);
        }

        ScreenController.instance.PopScreen(1);
    }

	void init()
	{
		if (initialized)
			return;

		categories.Init ();
		initialized = true;
	}

	public override void OnPush()
	{
		init ();
	}
		
	void RefreshIcons()
	{			
		for (int i = 0; i < decalIcons.Count; i++)
		{			
			decalIcons[i].gameObject.SetActive (false);			
		}

		pack = (categories.selected as DecalPack);										

		// Needs at least as many icon slots as the pack has decals.
		for (int i = 0; i < pack.decals.Length; i++ )
		{		
			decalIcons[i].gameObject.SetActive (true);
			decalIcons[i].icon.mainTexture = pack.decals[i].icon;	
			decalIcons[i].decalDesc.Init(pack.packId, pack.decals[i].decalId);
		}
	}

	void Update()
	{
		if (categories.selectedDecal.name != selectedPackId)
		{
			selectedPackId = categories.selected.packId;
			RefreshIcons ();
		}
	}
}
