/*
 * Keeps the top info desk's place and victory-point readout current, and hides the desk outside
 * championship days. Repaint takes score and rank from the championship status. While the player
 * is not yet rated it falls back to the current tournament's counters. In league mode it shows the
 * league name and hides the place fields.
 */
using UnityEngine;

public class ChampionshipTopInfoDeskPlace : MonoBehaviour
{
	#region inspector
	[SerializeField] private UILabel notRatedTxt;
	[SerializeField] private UILabel yourPlaceTxt;
	[SerializeField] private UILabel yourPlaceLabel;
	[SerializeField] private UILabel leagueTxt;
	[SerializeField] private UILabel vpTxt;
	[SerializeField] private UIButton leaderboardButton;
	#endregion

	void Awake()
	{
		// The leaderboard button does nothing while an UndergroundPrizeScreen is anywhere in the
		// screen stack.
		leaderboardButton.onClick.Add( new EventDelegate(() =>
		{
			if ( ScreenController.instance.ScreenInStack<UndergroundPrizeScreen>() )
			{
				return;
			}
			ScreenController.instance.PushScreen<GSResultTableScreen>( true, true );
		} ) );
	}

	public void Repaint()
	{
		bool activeSelf = Championship.IsChampionshipDay();
		gameObject.SetActive( activeSelf );
		if ( activeSelf )
		{
			var status = Championship.Instance.Status;
			// With no status, score and rank are 0, which hides the VP text below.
			var vp = status != null ? status.Score : 0;
			var place = status != null ? status.Rank : 0;
			
			var pushedVP = Championship.Instance.isRated;
			// Before rating, the player counts as rated once at least one round is won, and the
			// local tournament counters replace the status values.
			if ( !pushedVP && Tournament.current != null )
			{
				pushedVP = Tournament.current.RoundWon() > 0;
				vp = Tournament.vpCount;
				place = Tournament.vpRank;
			}
			
			if ( LeaguesManager.featureEnabled )
			{
				League league = LeaguesManager.instance.current;
				vp = LeaguesManager.instance.currentVp;
				// A league shows only when one exists and league VP is positive; otherwise the
				// "not rated" text shows and the leaderboard button is disabled.
				bool leagueDefined = league != null && vp > 0;
				leagueTxt.SetActiveSafe( leagueDefined );
				notRatedTxt.gameObject.SetActive( !leagueDefined );
				leaderboardButton.isEnabled = leagueDefined;
				yourPlaceLabel.SetActiveSafe( false );
				yourPlaceTxt.SetActiveSafe( false );
				
				if ( leagueDefined )
				{
					leagueTxt.text = league.name;
				}
				
			}
			else
			{
				notRatedTxt.gameObject.SetActive( !pushedVP );
				leagueTxt.SetActiveSafe( false );
				yourPlaceLabel.SetActiveSafe( true );
				// The place number appears only with a positive VP.
				yourPlaceTxt.SetActiveSafe( vp > 0 );
				yourPlaceTxt.text = place.ToString();
			}
			
			// A VP of 0 hides the VP text in both modes.
			vpTxt.gameObject.SetActive( vp > 0 );
			vpTxt.text = vp.ToString();
			
		}
	}
}
