/*
 * Pin shown in place of the tournament pin while the tournament is unavailable, explaining why.
 * Each LateUpdate picks a state: hidden when the tournament is available; career-locked until
 * careerPin has three completed levels, unless CheatMenu.unlockAll is set; soon-available when no
 * championship exists or it will be announced; a start countdown when it has not started; and
 * hidden otherwise. DrawState shows root and the matching label.
 */
using UnityEngine;
using System;

public class MapPinTournamentLocked : MapPin
{
	enum State
	{
		CareerLocked,
		SoonBeAvailable,
		StartIn,
		Hide,
	}
	
	[Space(10)]
	[SerializeField]
	MapPinTournament tournamentPin;
	[SerializeField]
	GameObject root;
	
	[SerializeField]
	UILabel raceCountLabel;
	[SerializeField]
	UILabel soonBeAvailableLabel;
	[SerializeField]
	UILabel startInLabel;
	
	[SerializeField]
	TimerContainer timerStartIn;
	
	[SerializeField]
	MapPin careerPin;
	
	string cachedTxt;
	
	public override bool isAvailable { get
	{
		return !tournamentPin.isAvailable;
	}}
	
	public override bool isCompleted { get { return false; } }
	
	protected override void Awake()
	{
		// Set before base.Awake, so locator anchoring moves root's widget instead of one looked up
		// on this object.
		cachedWidget = root.GetComponent<UIWidget>();
		base.Awake();
		// Keeps the label's first text as a template that contains %num%.
		cachedTxt = raceCountLabel.text;
	}
	
	void LateUpdate()
	{
		Repaint();
	}
	
	void Repaint()
	{
		var state = CurrentState();
		DrawState(state);
	}

	State CurrentState()
	{
		if (!isAvailable)
			return State.Hide;

		if (careerPin)
		{
			var completed = careerPin.levels.GetCompletedLevels ().Count;
			// E.g. one completed level leaves 2 races to go.
			var needToPass = 3 - completed;

			bool hasEnoughLevels = needToPass <= 0 || CheatMenu.unlockAll;
			
			if (!hasEnoughLevels)
				return State.CareerLocked;
		}
		
		if (Championship.Instance == null || Championship.Instance.WillBeAnnounced)
		{
			return State.SoonBeAvailable;
		}

		if (!Championship.Instance.Started)
		{
			return State.StartIn;
		}
		return State.Hide;
	}

	void DrawState(State state)
	{
		root.SetActive(state != State.Hide);
		
		raceCountLabel.gameObject.SetActive(state == State.CareerLocked);
		soonBeAvailableLabel.gameObject.SetActive(state == State.SoonBeAvailable);
		startInLabel.gameObject.SetActive(state == State.StartIn);
		
		switch (state)
		{
		case State.CareerLocked:
			var completed = careerPin.levels.GetCompletedLevels ().Count;
			var needToPass = 3 - completed;
			raceCountLabel.text = cachedTxt.Replace("%num%", GetRaceCountRussianText(needToPass));
			break;
		case State.StartIn:
			// Restarted on every LateUpdate while the state stays StartIn.
			timerStartIn.StartTimer(Championship.Instance.StartsInSeconds, null, false);
			break;
		}
	}

	private string GetRaceCountRussianText(int raceCount)
	{
		string resultRussianString = raceCount.ToString();

		// Picks the Russian form by count: 1 takes "гонку", 2 to 4 take "гонки", 5 and above take
		// "гонок", e.g. 2 gives "2 гонки"; below 1 only the number is returned.
		if (raceCount > 4)
		{
			resultRussianString += " гонок";
		}
		else if (raceCount > 1 && raceCount < 5)
		{
			resultRussianString += " гонки";
		}
		else if (raceCount == 1)
		{
			resultRussianString += " гонку";
		}
		return resultRussianString;
	}
}
