/*
 * Popup that reports the championship state. On activation it shows the "ends" caption if the
 * championship has started and the "next" caption otherwise, runs a timer over the matching
 * seconds count, and shows the player's rank only when the player is rated.
 */
using com.cyrevex.dragracing.protocol.championship;
using UnityEngine;

public class ChampionshipAnnounceScreen : IScreen
{
    [SerializeField]
    UILabel placeTxt;

	[SerializeField]
	UILabel nextChampTxt;
	
	[SerializeField]
	UILabel endChampTxt;
	
	[SerializeField]
	TimerContainer timer;


	/// <summary>
	/// Seconds until the championship ends while it is running, otherwise seconds until it starts.
	/// </summary>
	float seconds
	{
		get { return Championship.Instance.Started ? Championship.Instance.ChampionshipEndsInSeconds : Championship.Instance.StartsInSeconds; }
	}

	public override void Activate()
	{
		base.Activate();
		Repaint();
	}

	void Repaint()
	{
		endChampTxt.gameObject.SetActive(Championship.Instance.Started);
		nextChampTxt.gameObject.SetActive(!Championship.Instance.Started);

		var status = Championship.Instance.Status;

		// update timer 
		timer.StartTimer(() => seconds, null);


        // rank
        placeTxt.gameObject.SetActive(Championship.Instance.isRated);
        placeTxt.text = Championship.Instance.Status.Rank.ToString();
    }
}
