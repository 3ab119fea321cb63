/*
 * Adds a race result badge to the car card. SetRaceResult turns on whichever of the win, lose or
 * crash objects matches the type. None hides all three.
 */
using UnityEngine;

public class CarTextureWinScreen : CarTexture {

	public enum RaceResultType
	{
		None=0,
		Win,
		Lose,
		Crash
	}

	[SerializeField]
	GameObject crash;

	[SerializeField]
	GameObject win;
	
	[SerializeField]
	GameObject lose;
	
	
	public void SetRaceResult(RaceResultType type){
		if (win) {
			win.SetActive(type == RaceResultType.Win);
		}
		if (lose) {
			lose.SetActive(type == RaceResultType.Lose);
		}
		if (crash) {
			crash.SetActive(type == RaceResultType.Crash);
		}
	}
}
