/*
 * Online-ladder pin whose availability is forced false, so base OnEnable turns off its toggle and
 * collider. It is locked until unclockLevel is complete, and it shows the prize widget while a
 * daily reward is pending and the day timer has run out.
 */
using UnityEngine;

public class MapPinOnlineLadder : MapPin
{
	public UIWidget prize;

	private bool showReward;

	TimerEventsContainer.TimerAction dayTimer;

	[SerializeField] LevelData unclockLevel;

	public override bool isAvailable { get	{ return false; } } //hardcoded for map the returned value could be false, active gameobjec has it's own logic
	public override bool isLocked { get	{ return !LevelsSequence.LevelIsComplete(unclockLevel.name); } }

	protected override void Awake()
	{
		base.Awake();

		dayTimer = TimerEventsContainer.Get(TimerEvents.OnlineLadder);
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		NetworkModel.OnlineLadder onlineLadder = Settings.Instance.profile.ProgressEvents.OnlineLadder;

		showReward = false;

		if (onlineLadder != null)
			showReward = onlineLadder.PossibleDailyReward > 0;
	}

	void Update()
	{
		if (prize)
			prize.cachedGameObject.SetActive(showReward && dayTimer.value <= Mathf.Epsilon);
	}
}
