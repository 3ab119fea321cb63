/*
 * A tournament booster shop with one cell per BoosterData.Type. Repaint reads the current
 * tournament's booster container to set each cell's animator flags, buy button, price and
 * description, and it rebuilds the buy callbacks. BuyBooster spends money, adds the booster,
 * copies the boosters into the profile, logs an event and saves. Timed boosters get a countdown
 * coroutine that repaints the screen when one expires.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class UndergroundBoosterScreen : IScreen
{
	[System.Serializable]
	public class BoosterCell
	{
		public BoosterData.Type boosterType;
		public Animator         animator;
		public UIButton         buyButton;
		public UIWidget         ownInfo;
		[System.NonSerialized]
		internal UILabel        timer;
		public UISprite 		icon;
		public GameObject unavailable;
		public UILabel 			defaultDescr;
		public UILabel          versusDescr;
	}

	public UIButton raceButton;

	[SerializeField]
	public ToggleSelector toggleSelector;

	[Space(10)]
	public List<BoosterCell> cells = new List<BoosterCell>();

	/// <summary>
	/// A generation counter. Each TimeLeftUpdate increments it and stops once a newer one has
	/// started, so only the latest coroutine writes the labels.
	/// </summary>
	int runnerId;

	public static BoosterData.BoostersContainer currentBoosters
	{
		get 
		{
			// Outside a tournament, each read returns a new empty container.
			if (Tournament.current != null)
			{
				return Tournament.current.boosters;
			}
			else
			{
				return new BoosterData.BoostersContainer();
			}
		}
	}

	void Awake()
	{
		if (raceButton)
		{
			raceButton.onClick.Add(new EventDelegate(OnRace));
		}
	}

	void OnEnable()
	{
		// Repaints with `fromStart` true only inside a tournament. The public Repaint() passes
		// false.
		if (Tournament.current == null) return;
		
		Repaint(true);
	}

	bool Available(BoosterData.Type boosterType)
	{
		// VPBooster needs a championship day, Restart is unavailable in versus mode, and
		// ImprovedNitroSystem needs the current car's RaceMod or NitroSystem upgrade. This reads
		// Tournament.current, so it needs an active tournament.
		if (boosterType == BoosterData.Type.VPBooster && !Championship.IsChampionshipDay())
		{
			return false;
		}

		if (boosterType == BoosterData.Type.Restart && Tournament.current.VersusMode)
		{
			return false;
		}

		if (boosterType == BoosterData.Type.ImprovedNitroSystem)
		{
			return Settings.Instance.currentCar.Upgrades.RaceMod || Settings.Instance.currentCar.Upgrades.NitroSystem;
		}

		return true;
	}

	public void Repaint()
	{
		Repaint(false);
	}

	public void Repaint(bool fromStart)
	{
		bool haveTimed = false;

		foreach (var cell in cells)
		{
			int cnt = currentBoosters.Amount(cell.boosterType);
			bool have = currentBoosters.Contains(cell.boosterType);
			bool av = Available(cell.boosterType);

			cell.animator.SetBool("available", av);
			cell.animator.SetBool("fromStart", fromStart);
			cell.animator.SetBool("owned", have);

			cell.buyButton.gameObject.SetActive(av && !have);

			// Listeners are cleared on every repaint so repeated repaints don't stack BuyBooster
			// calls.
			cell.buyButton.onClick.Clear();

			if (cell.ownInfo)
			{
				cell.ownInfo.gameObject.SetActive(have);

				// Insurance shows its count out of 5, matching the 5 added in BuyBooster, or
				// nothing at a count of 0. Any other owned booster uses the label as a countdown.
				if (have && cell.boosterType == BoosterData.Type.StartInsurance)
				{
					UILabel lbl = cell.ownInfo.GetComponentInChildren<UILabel>();
					if (lbl)
					{
						lbl.text = cnt == 0 ? string.Empty : string.Format("{0} / {1}", cnt, 5);
					}
				}
				else if (have)
				{
					cell.timer = (cell.ownInfo.GetComponentInChildren<UILabel>());
					haveTimed = true;
				}
			}

			if (cell.unavailable)
			{
				cell.unavailable.SetActive(!av && !have);
			}

			if (av && !have)
			{
				cell.buyButton.GetComponentInChildren<UILabel>().text = BoosterData.GetBoosterPrice(cell.boosterType).ToString(" ", true);
				BoosterData.Type type = cell.boosterType;
				
				// The delegate captures the local copy, so each button buys its own cell's type.
				EventDelegate.Callback cb = delegate() { BuyBooster(type); };
				cell.buyButton.onClick.Add(new EventDelegate(cb));

				cell.defaultDescr.gameObject.SetActive(!SingleMode(cell.boosterType));
				// The versus description appears when SingleMode applies to the booster.
				cell.versusDescr.gameObject.SetActive(SingleMode(cell.boosterType));
			}
			else
			{
				cell.defaultDescr.gameObject.SetActive(false);
				cell.versusDescr.gameObject.SetActive(false);
			}

			cell.icon.gameObject.SetActive(have);
		}

		if (haveTimed)
		{
			StartCoroutine(TimeLeftUpdate());
		}
	}

	IEnumerator TimeLeftUpdate()
	{
		int currRunner = ++runnerId;
		bool active = true;
		bool repaint = false;

		// The loop ends when it is superseded, when no booster has time left, or when a timer has
		// expired.
		while(currRunner == runnerId && active && !repaint)
		{
			active = false;
				
			foreach (var cell in cells)
			{
				float left = currentBoosters.TimeLeft(cell.boosterType);

				if (left > Mathf.Epsilon)
				{
					// For example, 125.7 s left gives mins 2 and secs 5, shown as "2 : 05".
					int mins = (int)(left / 60);
					int secs = (int)(left % 60);

					if (cell.timer)
					{
						cell.timer.text = string.Format(secs < 10 ? "{0} : 0{1}" : "{0} : {1}", mins, secs);
					}

					active = true;
				}
				else if (cell.timer)
				{
					// On expiry the timer is dropped and the info hidden. A full Repaint runs
					// after the loop exits.
					cell.timer = null;
					cell.ownInfo.gameObject.SetActive(false);
					repaint = true;
				}
			}

			yield return null;
		}

		if (repaint)
		{
			Repaint();
		}
	}

	public static void PurchaseEvent(BoosterData.Type boosterType)
	{
		// Last stays as the event for types the switch doesn't list.
		GameEvents.Event ev = GameEvents.Event.Last;

		switch(boosterType)
		{
		case BoosterData.Type.ImprovedNitroSystem:
			ev = GameEvents.Event.BuyBoosterSuperNitro;
			break;
		case BoosterData.Type.Nitromethane:
			ev = GameEvents.Event.BuyBoosterNitromethane;
			break;
		case BoosterData.Type.StartInsurance:
			ev = GameEvents.Event.BuyBoosterInsurance;
			break;
		case BoosterData.Type.Restart:
			ev = GameEvents.Event.BuyBoosterProtection;
			break;
		case BoosterData.Type.VPBooster:
			ev = GameEvents.Event.BuyBoosterVP;
			break;
		}

		// The array holds alternating key and value entries. RaceNumber is the rounds won plus
		// one, so 2 rounds won gives "3".
		var fData = new string[]
		{
			"Type",       SingleMode(boosterType) ? "SinglePack" : "MainPack",
			"Chapter",    Career.currentChapter.ToString(),
			"RaceNumber", (Tournament.current.RoundWon() + 1).ToString(), 
	        "Lvl",        Fame.instance.level.ToString()
		};

		GameEvents.Push(ev, fData);

		var dict = new Dictionary<string, string>();
		dict["booster"] = boosterType.ToString();
		dict["Type"] = SingleMode(boosterType) ? "SinglePack" : "MainPack";
		dict["RaceNumber"] = (Tournament.current.RoundWon() + 1).ToString();
	}

	private static bool SingleMode(BoosterData.Type boosterType)
	{
		// VPBooster always counts as a main pack. Other boosters are single packs exactly in
		// versus mode.
		if (boosterType == BoosterData.Type.VPBooster)
		{
			return false;
		}
		else 
		{
			return Tournament.current.VersusMode;
		}
	}

	void BuyBooster(BoosterData.Type boosterType)
	{
		// An owned booster is not bought again, but the selector still advances and the screen
		// repaints.
		if (!currentBoosters.Contains(boosterType))
		{
			Money curren = BoosterData.GetBoosterPrice(boosterType);
			string adParam = boosterType.ToString();

			if (curren.SpendIt(Money.SpendType.Tournament, adParam, 1))
			{
				if (boosterType == BoosterData.Type.StartInsurance)
				{
					// Insurance is added with duration 0, amount 5 and start ticks 0. The
					// main-pack call below fills the same arguments with duration, amount and the
					// current UTC ticks.
					currentBoosters.Add(boosterType, 0, 5, 0);
				}
				else if (SingleMode(boosterType))
				{
					currentBoosters.AddRound(boosterType);
				}
				else
				{
					// MAIN
					currentBoosters.Add(boosterType, 
					                    BoosterData.GetBoosterDuration(boosterType), 
					                    BoosterData.GetBoosterAmount(boosterType), 
					                    System.DateTime.UtcNow.Ticks);
				}
				// The tournament boosters are copied into the profile before the event is logged
				// and the profile saved.
				Settings.Instance.profile.Boosters = Tournament.current.boosters.AsNetwork();
				PurchaseEvent(boosterType);
				Settings.Instance.SaveProfile();
			}
			else
			{
				// If the spend fails, the bank opens with a "Booster_" source tag and the price.
				ScreenController.instance.ShowBank("Booster_" + boosterType.ToString(), curren);
			}
		}
		if (toggleSelector)
		{
			toggleSelector.SelectNext();
		}
		Repaint();
	}

	void OnRace()
	{
		Tournament.current.NextRound();
	}
}
