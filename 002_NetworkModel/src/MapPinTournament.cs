/*
 * Tournament pin that shows ticket icons, a ticket count and a refill countdown. It also needs the
 * league or the championship to have started, depending on LeaguesManager.featureEnabled, and it
 * is locked while no tickets remain and the refresh time is still ahead. The static timing values
 * are set once, by the first instance's Awake through SetupTimer. Update switches between Full and
 * Used, and entering Used starts the timer. When the timer completes it repaints and sets the
 * state to Last, so the next Update works the state out again. The static OnSkipTicket event
 * repaints every subscribed pin.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public class MapPinTournament : MapPin
{
	[Serializable]
	public class Ticket
	{
		public UIWidget on;
	}

	enum TicketsState
	{
		Used,
		Full,
		Last,
	}
	
	static bool timeInited = false;
	static float setupTime = 0; //время вызова обновления для тикетов
	static float restoreDuration = 0; //длительность процесса обновления в секундах
	static float referenceGlobalTime = 0; //глобальное время которое используется для расчетов
	
	[SerializeField]
	TimerContainer timer;
	[Header("Tickets")]
	[SerializeField]
	GameObject ticketsGroup;
	[SerializeField]
	UILabel ticketCountLabel;
	
	[SerializeField]
	List<Ticket> tickets;
	
	TicketsState ticketsState = TicketsState.Last;
	
	TournamentData _tournamentData;

	public override bool isAvailable { get
	{
		if (LeaguesManager.featureEnabled)
			return base.isAvailable && SingletonMonoBehaviour<LeaguesManager>.instance.started;
		else
			return base.isAvailable && Championship.Instance.Started;
	}}
	
	public override bool isLocked { get
	{
		return Championship.Instance.TicketsCount <= 0 && estimatedTime > 0;
	}}

	/// <summary>
	/// Seconds until the ticket refresh time; negative once it has passed.
	/// </summary>
	public static float estimatedTime
	{
		get
		{
			return (float)(Championship.Instance.TicketRefreshTime - UnbiasedTime.Instance.Now()).TotalSeconds;
		}
	}

	public static void SetupTimer()
	{
		// Reloads the tables when booster data is missing, so the Duration lookup has data.
		if (UpgradeData2.boosterData == null)
			UpgradeData2.ReloadTables();
		
		timeInited = true;
		restoreDuration = UpgradeData2.boosterData.GetValue("SkipTournamentTimer", "Duration");
		referenceGlobalTime = Notifications.GetGlobalTime();
		setupTime = Time.unscaledTime;
	}

	public TournamentData tournamentData
	{
		get
		{
			if (_tournamentData == null)
			{
				_tournamentData = GetTournamentData();
			}
			return _tournamentData;
		}
		private set
		{
			_tournamentData = value;
		}
	}

	static event Action OnSkipTicket;
	
	protected override void Awake()
	{
		base.Awake();
		if (!timeInited)
			SetupTimer();
	}
	
	void Timer_OnComplete()
	{
		Repaint();
		SetState(TicketsState.Last);
	}

	protected override void OnEnable()
	{
		// Recomputed on each enable rather than kept from an earlier one.
		tournamentData = GetTournamentData();
		
		base.OnEnable();
		Repaint();
		
		// Paired with the removal in OnDisable, so each enabled pin is subscribed once.
		OnSkipTicket += Repaint;
	}

	protected void OnDisable()
	{
		OnSkipTicket -= Repaint;
	}
	
	void Repaint()
	{
		for (int i = 0; i < tickets.Count; i++)
		{
			// Icons past the current count are hidden; e.g. with 3 tickets only the first three
			// show.
			bool on = i < Championship.Instance.TicketsCount;
			tickets[i].on.gameObject.SetActive(on);
		}
		
		ticketCountLabel.cachedGameObject.SetActive(true);
		ticketCountLabel.text = string.Format("x{0}", Championship.Instance.TicketsCount);
	}

	public TournamentData GetTournamentData()
	{
		var tournamentSequence = levels.GetComponent<TournamentSequence>();
		if (tournamentSequence && tournamentSequence.sequence.Count > 0)
		{
			var tournamentStats = Settings.Instance.profile.Tournaments;
			foreach (var tournyData in tournamentSequence.sequence)
			{
				// Returns the first tournament in order that has no stats yet or fewer wins than
				// winsToPass; if all are passed, the last one.
				if (!tournamentStats.ContainsKey(tournyData.name) || tournamentStats[tournyData.name].Wins < tournyData.winsToPass)
				{
					return tournyData;
				}
			}
			return tournamentSequence.sequence.Last();
		}
		// Without a non-empty TournamentSequence, falls back to a TournamentData on the sequence
		// object.
		return levels.GetComponent<TournamentData>();
	}
	
	float EstimatedSecs()
	{
		return estimatedTime;
	}
	
	void SetState(TicketsState state)
	{
		// Repeated states return early, so the timer starts only when the state changes.
		if (ticketsState == state)
			return;
		
		ticketsState = state;
		
		var showTimer = ticketsState == TicketsState.Used;
		
		timer.gameObject.SetActive(showTimer);
		if (showTimer)
			timer.StartTimer(EstimatedSecs, Timer_OnComplete, true);
		
		Repaint();
	}
	
	void Update()
	{
		// Ten or more tickets counts as full; Update never picks Last, which comes only from
		// Timer_OnComplete.
		SetState(Championship.Instance.TicketsCount >= 10 ? TicketsState.Full : TicketsState.Used);
	}
}
