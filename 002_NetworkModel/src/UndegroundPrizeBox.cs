/*
 * A clickable prize box that shows a Reward through Animator bool parameters and UI labels.
 * Assigning `reward` or `locked` calls Repaint, which sets the "money", "premium", "part",
 * "locked" and "opened" flags and fills the matching label or `upgradePart`. Blueprint rewards
 * skip Repaint and are shown only when Open sets "blueprint_gold" or "blueprint_silver". A click
 * runs the `onClick` delegates only while the box is neither opened nor locked. Callers then move
 * the box on with Open or OpenIt, and reset it with CloseBox, CloseBluePrint, HidePrize or
 * Deactivate.
 */
using UnityEngine;
using System.Collections.Generic;

public class UndegroundPrizeBox : MonoBehaviourCached
{
	public Animator          animator;
	public UpgradePart       upgradePart;
	public UILabel           moneyLabel;
	public UILabel           premiumLabel;
	
	public GameObject        buttonSelect;
	
	public bool				 opened = false;

	[System.NonSerialized]
	public List<EventDelegate> onClick = new List<EventDelegate> ();	
	
	private Reward _reward = null;
	public  Reward reward
	{
		get { return _reward; }
		set
		{
			// Assigning the same reward again does nothing, so an opened box stays open. A new
			// reward snaps to "idle" with a zero-length crossfade and clears `opened` before
			// repainting.
			if ( _reward != value )
			{
				_reward      = value;
				animator.CrossFade( "idle", 0 );
				opened = false;
				Repaint ();
			}
		}
	}

	private bool _locked = false;
	public  bool locked
	{
		get { return _locked; }
		// Repaints on every assignment, even when the value is unchanged.
		set { _locked = value; Repaint(); }
	}

	public void CloseBox()
	{
		opened = false;
		CloseBluePrint();
		animator.SetBool( "showBox"     , true  );
		animator.SetBool( "pressed"     , false );
		animator.SetBool( "opened"      , false );
		animator.SetTrigger( "hide" );			
	}

	public void CloseBluePrint()
	{
		// The animator is touched only while the object is active both itself and in the
		// hierarchy. `opened` is cleared either way.
		if ( cachedGameObject.activeSelf && cachedGameObject.activeInHierarchy )
		{
            // Both blueprint flags are cleared because the box does not record which one Open set.
            ShowBluePrint(false, true);
            ShowBluePrint(false, false);

            animator.SetBool("pressed", false);
			animator.SetBool("opened",  false);
			animator.CrossFade("idle", 0);
		}

		opened = false;
	}

	public void HidePrize()
	{
		// Unlike CloseBox, this sets "showBox" to false before firing "hide".
		animator.SetBool("showBox", false);			
		animator.SetTrigger("hide");			
	}

	
	void Awake()
	{
		animator.logWarnings = false;
	}

	void OnEnable()
	{
		// Reapplies the current reward and lock state to the animator each time the box is
		// re-enabled.
		Repaint ();
	}
	
	private void Repaint()
	{
		// Blueprint rewards leave every animator parameter as it is, since their look comes only
		// from Open.
		if ( _reward != null && _reward.type == Reward.Type.Blueprint ) return;
		
		// A locked box stops showing as locked once it is opened.
		animator.SetBool( "locked"  , _locked && !opened );
		animator.SetBool( "money"   , _reward != null && _reward.type == Reward.Type.Money   );
		animator.SetBool( "premium" , _reward != null && _reward.type == Reward.Type.Premium );
		// "part" covers all five upgrade reward types. Each one fills `upgradePart` in the switch
		// below.
		animator.SetBool( "part"    , _reward != null && ( _reward.type == Reward.Type.UpgradeCard        ||
															_reward.type == Reward.Type.UpgradeCardRandom ||
	                        							 	_reward.type == Reward.Type.UpgradeCardRandomCategory ||
	                        							 	_reward.type == Reward.Type.UpgradeCardRandomGrade    ||
	                        							 	_reward.type == Reward.Type.UpgradePart ) );
		animator.SetBool( "opened"  , opened );

		if ( _reward != null )
		{
			switch ( _reward.type )
			{
			case Reward.Type.Money:
				// The money amount goes in the first Money argument, and the premium amount goes
				// in the second, as in the Premium case.
				moneyLabel.text   = new Money( _reward.money  , 0 ).ToString( " ", true );
				break;
			case Reward.Type.Premium:
				premiumLabel.text = new Money( 0, _reward.premium ).ToString( " ", true );
				break;
			case Reward.Type.UpgradeCard:
			case Reward.Type.UpgradePart:
				upgradePart.carClass = _reward.carClass;
				upgradePart.category = _reward.upgradeCategory;
				upgradePart.grade    = _reward.upgradeGrade;

				upgradePart.Repaint ();
				break;
			// Random card types take category and grade from `randomUpgradeCard`, not from the
			// reward's own upgrade fields.
			case Reward.Type.UpgradeCardRandom:
			case Reward.Type.UpgradeCardRandomCategory:
			case Reward.Type.UpgradeCardRandomGrade:
				upgradePart.carClass = _reward.carClass;
				upgradePart.category = _reward.randomUpgradeCard.upgradeCategory;
				upgradePart.grade    = _reward.randomUpgradeCard.upgradeGrade;
				
				upgradePart.Repaint ();
				break;
			}
		}
	}

	public void Open()
	{
		animator.logWarnings = false;
		opened = true;
		// A blueprint sets only the gold or silver blueprint flag. Any other reward clears
		// "locked" and sets "pressed" and "opened".
		if ( _reward != null && _reward.type == Reward.Type.Blueprint )
		{
            ShowBluePrint(true, _reward.isGoldBluePrint);
        }
        else
        {
			animator.SetBool( "locked"  , false );
			animator.SetBool( "pressed" , true  );
			animator.SetBool( "opened"  , true  );
		}
	}

	private void ShowBluePrint(bool state, bool gold)
    {
        if (cachedGameObject.activeSelf && cachedGameObject.activeInHierarchy)
        {
            string name = gold ? "blueprint_gold" : "blueprint_silver";
            animator.SetBool(name, state);
        }
    }
	

	void OnPress( bool state )
	{ 
	}

	void OnClick()
	{
		// Clicks are ignored once the box is opened or while it is locked.
		if ( !opened && !_locked )
		{
			EventDelegate.Execute(onClick);
		}
	}

	public void OpenIt()
	{
		animator.SetBool("hide", false);
		// Unlike Open, this leaves "pressed" and "locked" unchanged.
		animator.SetBool("opened", true);
		opened = true;
	}

	public void Deactivate()
	{
		animator.SetBool("opened" , false);
		animator.SetBool("pressed", false);
		animator.SetBool("locked" , true );

		// Three 0.1 s updates advance the animator by 0.3 s at once, so the locked, unopened state
		// shows without waiting for later frames.
		animator.Update(0.1f);
		animator.Update(0.1f);
		animator.Update(0.1f);

		opened = false;
	}
}
