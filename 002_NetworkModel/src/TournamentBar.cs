/*
 * Drives the tournament strip on the map. The timer, description and buttons follow a TimerState,
 * and the paid-race group or the map's race button follows a RaceState. UpdateBar reads the
 * current pin and Championship data and picks both states. The TimerState and RaceState setters
 * return early on an unchanged state, so the UI changes only on transitions. BuyRace spends the
 * skip price to force-start the tournament, or opens the bank.
 */
using UnityEngine;

public class TournamentBar : MonoBehaviour
{
	public MapScreen mapScreen { get; set; }

	[Header("Timer")]
	public TimerContainer timer;

	[Header("Description")]
	public UILabel descriptionLabel;

	[Header("Race")]
	public GameObject payRaceGroup;
	public UILabel racePriceLabel;
	public UIButton raceBuyButton;

	[SerializeField]
	private GameObject buttonsRoot;

	private Money racePrice;

	[Header("Messages")]
	public string noInternetConnection = "Internet connection needed to taking part in championship!";
	public string inProgress = "Championship ends in:";
	public string nextIn = "Championship starts in:";
	public string willBeAnonced = "Championship to be announced soon";
	public string singIn = "SignIn";
	public string rules = "Rules";

	private bool raceButtonState = false;

	/// <summary>
	/// Both start at Last, a value UpdateBar never passes, so the first update always applies both
	/// states.
	/// </summary>
	private TimerState timerState = TimerState.Last;
	private RaceState raceState = RaceState.Last;

	enum TimerState
	{
		Disabled = 0,   NoInternet = 1, InProgress = 2, NextIn = 3,	WillBeAnonced = 4,
		Last = 5
	}

	enum RaceState
	{
		Disabled = 0,  Ticket = 1, Payment = 2,
		Last = 3
	}

	private void Awake()
	{
		UpgradeData2.CheckLoaded();
		// The skip price is read from booster data once, and its premium amount is shown on the
		// button.
		racePrice = new Money(0, UpgradeData2.boosterData.GetValue("SkipTournamentTimer", "PremiumPrice"));
		racePriceLabel.text = racePrice.premium.ToString();
		raceBuyButton.onClick.Add(new EventDelegate(BuyRace));
	}


	/// <summary>
	/// A successful spend force-starts the tournament; otherwise the bank opens with the price.
	/// </summary>
	public void BuyRace()
	{
		if (racePrice.SpendIt(Money.SpendType.SkipTournamentTimer))
		{
			mapScreen.StartTournament(force: true);
			return;
		}
		ScreenController.instance.ShowBank(ScreenController.Transition2Bank.BuyTournamentFromBar, racePrice);
	}


	/// <summary>
	/// Toggles only the timer and the description. Each TimerState case sets buttonsRoot itself.
	/// </summary>
	private void SetState(bool timerState = false, bool descriptionState = false, bool actionButtonState = false)
	{
		timer.gameObject.SetActive(timerState);
		descriptionLabel.gameObject.SetActive(descriptionState);
	}

	private void SetState(TimerState state)
	{
		// Repeated states are ignored, so the timer is started only on a transition.
		if (state == timerState)
			return;
		timerState = state;
		switch (timerState)
		{
			case TimerState.Disabled:
				SetState();
				buttonsRoot.SetActive(false);
				break;

			case TimerState.NoInternet:
				SetState(false, true, false);
				descriptionLabel.text = noInternetConnection;
				buttonsRoot.SetActive(false);
				break;

			case TimerState.InProgress:
				SetState(true, true, true);
				descriptionLabel.text = inProgress;
				// InProgress counts toward the championship end and NextIn toward its start, each
				// through a getter of remaining seconds.
				timer.StartTimer(EndsInTimer);
				buttonsRoot.SetActive(true);
				break;

			case TimerState.NextIn:
				SetState(true, true, true);
				descriptionLabel.text = nextIn;
				timer.StartTimer(StartsInTimer);
				buttonsRoot.SetActive(true);
				break;

			case TimerState.WillBeAnonced:
				SetState(false, true, false);
				descriptionLabel.text = willBeAnonced;
				buttonsRoot.SetActive(true);
				break;

		}
	}

	/// <summary>
	/// Stores mainState for later RaceState changes and returns it, except that it returns false
	/// while Payment replaces the race button.
	/// </summary>
	public bool UpdateRaceButton(bool mainState)
	{
		raceButtonState = mainState;
		return mainState && raceState != RaceState.Payment;
	}

	private void SetState(RaceState state)
	{
		if (state == raceState)
			return;
		raceState = state;
		switch (raceState)
		{
			// Disabled and Ticket both hide the pay group and show the map's race button according
			// to the last UpdateRaceButton value.
			case RaceState.Disabled:
			case RaceState.Ticket:
				payRaceGroup.SetActive(false);
				mapScreen.raceButton.gameObject.SetActive(raceButtonState);
				break;

			case RaceState.Payment:
				payRaceGroup.SetActive(true);
				mapScreen.raceButton.gameObject.SetActive(false);
				break;
		}
	}

	private float EndsInTimer()
	{
		return Championship.Instance.ChampionshipEndsInSeconds;
	}

	private float StartsInTimer()
	{
		return Championship.Instance.StartsInSeconds;
	}

	public void UpdateBar(UIButton raceButton)
	{
		MapPin pin = mapScreen.currentPin;
		// Outside a tournament pin, both parts are disabled.
		if (pin == null || pin.gameMode != MapPin.GameMode.Tournament)
		{
			SetState(TimerState.Disabled);
			SetState(RaceState.Disabled);
			return;
		}

		// The class check decides first. If it passes, having a ticket gives Ticket and having
		// none gives Payment.
		if(!mapScreen.carClassCheck)
			SetState(RaceState.Disabled);
		else
			SetState((Championship.Instance.TicketsCount > 0) ? RaceState.Ticket : RaceState.Payment);
		// The order sets priority: an unfinished tutorial hides everything, then no internet, then
		// an announcement, then before or during the championship.
		if (!Championship.TutorPassed)
			SetState(TimerState.Disabled);
		else if (Application.internetReachability == NetworkReachability.NotReachable)
			SetState(TimerState.NoInternet);
		else if (Championship.Instance.WillBeAnnounced)
			SetState(TimerState.WillBeAnonced);
		else if (!Championship.Instance.Started)
			SetState(TimerState.NextIn);
		else
			SetState(TimerState.InProgress);
	}
}
