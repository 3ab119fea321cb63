/*
 * Street-race pin whose bar measures points toward the next prize stage. Points are win counts per
 * level weighted by difficulty. The stage is stored in the profile under the sequence name, and
 * the thresholds of stages already passed are subtracted from the points. OnCollected moves up one
 * stage, so the bar restarts from the points left over.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MapPinStreetRace : MapPin, IHaveRewards
{
	public UISprite rewardBar;

	public StreetRacePoints streetRaceData;

	public override float progress01
	{
		get
		{
			// Clamped so that points beyond the current threshold fill the bar without exceeding
			// it.
			return Mathf.Clamp01(GetProgress());
		}
	}

	public List<Reward> rewards { get { return RewardExtestions.Copy(streetRaceData.rewards); } }

	private int streetRaceStage 
	{ 
		get
		{
			var dict = Settings.Instance.profile.CareerData.StreetRaceStages;
			if (dict.ContainsKey(levels.name))
				return dict[levels.name];
			return 0;
		}
		set
		{
			var dict = Settings.Instance.profile.CareerData.StreetRaceStages;
			if (dict.ContainsKey(levels.name))
				dict[levels.name] = value;
			else
				dict.Add(levels.name, value);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		rewardBar.fillAmount = progress01;
	}

	private float GetPoints()
	{
		var levelStats = Settings.Instance.profile.Stats;

		float points = 0f;
		foreach (var lvl in levels.levelsSequence)
		{
			if (!levelStats.ContainsKey(lvl.name)) continue;
			// Levels without stats and levels with no difficulty earn nothing.
			if (lvl.difficulty == LevelData.Difficulty.Nothing) continue;

			var lvlStat = levelStats[lvl.name];
			points += (lvlStat.WinCount * streetRaceData.pointsByDifficulty[lvl.difficulty]);
		}
		return points;
	}

	private float GetProgress()
	{
		// текущее общее колв-во очков
		float points = GetPoints();

		var needPoints = streetRaceData.needPointsForPrize;

		var needPointsIndex = 0;

		// цикл от начала до текущего значения streetRaceStage
		for (int i = 0; i < streetRaceStage; i++)
		{
			// Stages past the end of the list reuse the last threshold.
			needPointsIndex = Mathf.Min(i, needPoints.Count - 1);
			// текущее общее кол-во очков - необходимое кол-во очков на всех предыдущих уровнях
			points -= needPoints[needPointsIndex];
		}
		// E.g. thresholds [10, 20], stage 2 and 50 points: 50-10-20 = 20, divided by
		// needPoints[min(2,1)] = 20 gives 1.0.
		needPointsIndex = Mathf.Min(streetRaceStage, needPoints.Count - 1);

		// текущее кол-во очков / необходимое кол-во очков
		return points / needPoints[needPointsIndex];
	}
	
	public void OnCollected()
	{
		streetRaceStage++;
	}
}
