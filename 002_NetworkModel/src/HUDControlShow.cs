/*
 * Shows or hides a target every frame, depending on the race type and on whether a given control
 * is enabled in this race.
 */
using UnityEngine;

public class HUDControlShow : MonoBehaviour {
	private Race race;
	public Transform target;
	public Race.Controls controlType;
	public bool showInSpecificRace;
	public Race.RaceType raceType;
	public bool isSpecificControl = true;

    void Start () {
		this.race = Race.Instance;
		this.Check();
	}

	/// <summary>
	/// With both filters off the target is always shown; a missing target or race leaves it as it
	/// is.
	/// </summary>
	void Check () {
		if (this.target != null && this.target.gameObject != null && this.race != null) {
			bool show = true;
			if (this.showInSpecificRace) {
				show &= this.race.raceType == this.raceType;
			}
			if (this.isSpecificControl) {
				show &= this.race.enabledControls.Contains(this.controlType);
			}
            this.target.gameObject.SetActive(show);
		}
	}

	void Update () {
		this.Check();
	}
}
