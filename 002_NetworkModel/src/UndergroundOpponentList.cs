/*
 * Fills a fixed set of opponent slots from tournament opponent data and rebuilds the inherited
 * ToggleSelector toggle list from those slots. Each OpponentIcon shows the name, car, logo, class,
 * rating and an asynchronously loaded thumbnail, and it disables selection for defeated opponents.
 * Unused slots are hidden. Booster displays come from Tournament.current.fakeInfo at the same
 * index. OnManualDisable resets every slot's animator.
 */
using UnityEngine;
using System.Collections.Generic;

public class UndergroundOpponentList : ToggleSelector
{
	[System.Serializable]
	public class OpponentIcon
	{
		public GameObject      root;
		public UIToggle        toggle;
		public UILabel         name;
		public GameObject	   logo;
		public UITexture       icon;
		public UILabel         carName;
		public CarClassLabel   carClass;
		public CarRaitingLabel carRaiting;
		public Animator        animator;
		public CarBooster      boosters;

		/// <summary>
		/// Saved by Setup so SameCar can compare against the next opponent's car and paint.
		/// </summary>
		string _carName;
		int _paintId;
		
		public bool SameCar(NetworkModel.TournamentOpponent opData) 
		{ 
			return opData.Car == _carName && opData.PaintId == _paintId;
		}

		public void Setup(NetworkModel.TournamentOpponent opData)
		{
			_carName = opData.Car;
			_paintId = opData.PaintId;

			InfoCarData.CarInfo carInfo = InfoCarData.instance.CarInfoByName(_carName);

			if (name)
			{
				name.text = opData.Name;
			}

			if (carName)
			{
				carName.text = carInfo.fullName;
			}

			
			// Cleared before the asynchronous request, so an earlier opponent's image can't
			// remain. If the preset or paint doesn't resolve, the icon stays empty.
			icon.mainTexture = null;

			CarVisualSettings settings = CarVisualSettings.LoadSettingsByCarName(_carName, true);

			// The opponent's PaintId picks a preset, and that preset's PaintId picks the paint.
			CarVisualPreset preset = CarPaintDescHelper.Get(settings.Presets, opData.PaintId);
			CarPaintDesc    paint  = preset != null ? CarPaintDescHelper.Get(settings.Paints, preset.PaintId) : null;
			
			if (paint != null)
			{
				InfoCarData.instance.carThumbnails.GetThumbnailForCar(_carName, preset.Id, (res) => 
				{
					icon.mainTexture = res;
				});
			}
			if (logo)
			{
				for (int i = 0; i < logo.transform.childCount; ++i)
				{
					Transform child = logo.transform.GetChild(i);
					// Only the logo child whose name matches the car title, ignoring case, stays
					// active.
					child.gameObject.SetActive(child.name.ToLower() == carInfo.title.ToLower());
				}
			}

			if (toggle)
			{
				// Defeated opponents can't be toggled.
				toggle.enabled = !opData.Defeated;
			}

			if (animator)
			{
				animator.SetBool("defeated", opData.Defeated);
			}

			if (carClass)
			{
				carClass.carClass = (InfoCarData.CarClass)opData.CarClass;
			}
			carRaiting.rating = (float)opData.FakeRating;
		}

		public void OnDisable()
		{
			if (animator)
			{
				animator.SetBool("defeated", false);
				animator.SetBool("toggleOn", false);
				animator.SetTrigger("clearState");
				// Three 0.1 s updates apply the cleared state at once.
				animator.Update(0.1f);
				animator.Update(0.1f);
				animator.Update(0.1f);
			}
		}
	}

	public List<OpponentIcon> icons = new List<OpponentIcon>();

	public void UpdateRating(List<float> opponents)
	{
		for (int i = 0; i < icons.Count; i++)
		{
			OpponentIcon icon = icons[i];

			// Ratings are matched by position. Extra ratings are ignored, and slots with no rating
			// keep their old value.
			if (i < opponents.Count)
			{
				icon.carRaiting.rating = opponents[i];
			}
		}
	}

	public void Setup(List<NetworkModel.TournamentOpponent> opponents)
	{
		// The inherited toggle list is replaced on each Setup. Slots without a toggle are skipped,
		// so toggle indices can differ from slot indices.
		toggles = new List<UIToggle>();
		
		for (int i = 0; i < icons.Count; i++)
		{
			OpponentIcon icon = icons[i];

			if (icon.toggle)
			{
				toggles.Add(icon.toggle);
			}
			
			icon.root.SetActive(i < opponents.Count);
			
			if (i < opponents.Count)
			{
				NetworkModel.TournamentOpponent op = opponents[i];
				icon.Setup(op);

				if (icon.boosters)
				{
					Tournament tournament = Tournament.current;

					// fakeInfo is indexed in the same order as the opponent list.
					if (tournament != null && tournament.fakeInfo.Count > i)
					{
						icon.boosters.SetBoosters(tournament.fakeInfo[i].boosters, false);
					}
				}
			}
		}
	}

	public void OnManualDisable()
	{
		for (int i = 0; i < icons.Count; i++)
		{
			OpponentIcon icon = icons[i];

			// Null slots are skipped.
			if (icon != null) icon.OnDisable();
		}
	}
}
