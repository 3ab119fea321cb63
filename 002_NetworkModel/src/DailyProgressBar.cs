/*
 * Drives a map-screen info bar for the selected pin, switching between a daily race, a story boss
 * and an online ladder layout. UpdateBar is called with the current pin and race button; when the
 * pin changes it runs Setup, which maps the pin's game mode to a State and calls Repaint. Each
 * UpdateBar call also enables the race button according to RaceLocked and, for the daily race,
 * pushes the remaining cooldown into the timer. Repaint toggles the progress, timer, sign-in and
 * sync groups, sets the message text and recolours widgets. The timer action fetched during a
 * repaint is kept in current and later read by RaceLocked.
 */
using System;
using System.Collections.Generic;
using Coroutine = System.Collections.IEnumerator;
using UnityEngine;

public class DailyProgressBar : MonoBehaviour {
    public enum State
    {
        DailyRace,
        StoryBoss,
        OnlineLadder,
        Disabled,
    }

    [Serializable]
    public class ProgressItem
    {
        public UIWidget group;
        public List<UISprite> reward;
        public UISprite win;
        public UISprite lose;
    }

    /// <summary>
    /// Must hold at least as many entries as the daily race has elements, since RepaintDaily
    /// indexes it by element; extra entries are hidden.
    /// </summary>
    public List<ProgressItem> items;

    public GameObject progressGroup;
    public GameObject timerGroup;
    public GameObject onlineSyncGroup;
    public GameObject signInGroup;
    public UIButton signInButton;
    public UILabel signInLabel;
    public UILabel messageLabel;
    [SerializeField]
    private UILabel ttv_messageEndLabel;
    [SerializeField]
    private UILabel ttv_messageStartLabel;
    [SerializeField]
    private UILabel ttv_messageIsLocked;
    
    [SerializeField]
    private TimerContainer timer;
    public string dailyMessage;
    public string bossMessage;
    public string ladderMessage;
    public string iosSignInMessage = "Sign in to Game Center to take part in Online play.";
    public string commonSignInMessage = "Internet connection needed to take part in Online play.";
    public Color lockedColor = Color.red;
    public Color notlockedColor = Color.grey;
    public List<AnimatedColor> recolors;
    public List<UIWidget> recolorWidgets;

    private GameObject _cachedGameObject;

    /// <summary>
    /// Lazily caches gameObject for SetActive.
    /// </summary>
    public GameObject cachedGameObject {
		get
		{ 
			if (_cachedGameObject == null)
				_cachedGameObject = gameObject; 

			return _cachedGameObject;
		}
	}

    private State state;

    /// <summary>
    /// Timer action of the boss or ladder event fetched by the last repaint. Setup resets it to
    /// null, so RaceLocked treats a state without a fetched action as unlocked.
    /// </summary>
    private TimerEventsContainer.TimerAction current;
    /// <summary>
    /// Pin passed to the previous UpdateBar call, used to run Setup only when the selection
    /// changes.
    /// </summary>
    private MapPin prev;
    
    private bool isLockedTTVOnlineLadder
    {
        get
        {
            // Reads the lock flag from the online ladder pin of the first map in the map screen's
            // selector.
            var mapScreen = ScreenController.instance.GetScreen<MapScreen>(true);
            var onlineLadder = mapScreen.mapSelector.maps[0].GetPinByMode(MapPin.GameMode.OnlineLadder);
            
            return onlineLadder.isLocked;
        }
    }

    public void Setup(MapPin pin, UIButton raceButton)
    {
        current = null;
        // A missing pin or an unsupported mode hides the whole bar and leaves the state Disabled,
        // for which Repaint does nothing beyond showing the message label.
        if (!pin)
        {
            state = State.Disabled;
            SetActive(false);
            return;
        }
        
        switch (pin.gameMode)
        {
            case MapPin.GameMode.DailyRace:
                state = State.DailyRace;
            break;
            
            case MapPin.GameMode.StoryBoss:
                state = State.StoryBoss;
            break;
            
            case MapPin.GameMode.OnlineLadder:
                state = State.OnlineLadder;
            break;
            
            default:
                state = State.Disabled;
                SetActive(false);
                return;
        }

        SetActive(true);
        Repaint();
    }

    /// <summary>
    /// Refreshes the layout each time the bar becomes active, using the state left by the last
    /// Setup.
    /// </summary>
    private void OnEnable()
    {
        Repaint();
    }

    private void Recolor(bool locked)
    {
        // Every listed AnimatedColor and widget gets the same colour; each repaint path passes
        // true, so they show lockedColor.
        var color = locked ? lockedColor : notlockedColor;
        for (int i = 0; i < recolors.Count; i++)
        {
            recolors[i].color = color;
        }

        for (int i = 0; i < recolorWidgets.Count; i++)
        {
            recolorWidgets[i].color = color;
        }
    }
    
    public void Repaint()
    {
        messageLabel.gameObject.SetActive(true);
        switch (state)
        {
            case State.DailyRace:
               RepaintDaily();
            break;
            
            case State.StoryBoss:
                RepaintBoss();
            break;
            
            case State.OnlineLadder:
                RepaintOnlineLadder();
            break;
        }
    }

    private void RepaintOnlineLadder()
    {
        current = TimerEventsContainer.Get(TimerEvents.OnlineLadder);
        // The countdown shows only while the ladder is reachable and its timer action still has
        // time left; without internet the sign-in group is shown instead.
        timerGroup.SetActive(!RaceLocked() && current.value > 0);
        
        messageLabel.gameObject.SetActive(true);
        signInGroup.SetActive(RaceLocked());
        if (signInLabel)
        {
            signInLabel.text = commonSignInMessage;
        }

        onlineSyncGroup.SetActive(false);
        progressGroup.SetActive(false);
        messageLabel.text = ladderMessage;
        if (signInButton)
        {
            signInButton.gameObject.SetActive(false);
        }
        
        Recolor(true);
    }

    private void RepaintBoss()
    {
        current = TimerEventsContainer.Get(TimerEvents.BossRace);
        // Init and Check are called on the boss timer action before its value decides whether the
        // timer group shows.
        current.Init();
        current.Check();
        
        signInGroup.SetActive(false);
        onlineSyncGroup.SetActive(false);
        progressGroup.SetActive(false);
        var activeTimer = current.value > 0;
        timerGroup.SetActive(activeTimer);
        
        messageLabel.text = bossMessage;
        
        Recolor(true);
    }

    private void RepaintDaily()
    {
        const bool Win = true;
        
        messageLabel.text = dailyMessage;
        signInGroup.SetActive(false);
        
        Recolor(true);
        
        // Ticks until the daily race cooldown ends: the saved end time minus the current UTC time.
        // A positive value means the race is still waiting, so only the timer group is shown.
        var nextRace = Settings.Instance.profile.ProgressEvents.DailyRace.LastDailyRaceEnd - UnbiasedTime.Instance.Now().ToUniversalTime().Ticks;
        
        if (nextRace > 0)
        {
            progressGroup.SetActive(false);
            onlineSyncGroup.SetActive(false);
            timerGroup.SetActive(true);
            return;
        }

        progressGroup.SetActive(true);
        timerGroup.SetActive(false);
        onlineSyncGroup.SetActive(false);
        
        var race = Settings.Instance.profile.ProgressEvents.DailyRace;

        // Reward index shown for each slot. It advances after every won or unplayed element but
        // not after a loss, so results won, lost, unplayed show rewards 0, 1 and 1.
        int rewardIdx = 0;
        
        for (int i = 0; i < race.Elements.Count; i++)
        {
            items[i].group.gameObject.SetActive(true);
            
            for (int k = 0; k < items[i].reward.Count; k++)
            {
                items[i].reward[k].gameObject.SetActive(k == rewardIdx);
            }
            
            if (race.Elements[i].Played)
            {
                items[i].lose.gameObject.SetActive(!race.Elements[i].Result);
                items[i].win.gameObject.SetActive(race.Elements[i].Result == Win);    

                if (race.Elements[i].Result)
                {
                    rewardIdx++;
                }
            }
            else
            {
                items[i].lose.gameObject.SetActive(false);
                items[i].win.gameObject.SetActive(false);   
                rewardIdx++;
            }
        }

        // Slots beyond the race's element count are hidden.
        for (int k = race.Elements.Count; k < items.Count; k++)
        {
            items[k].group.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// The daily race is locked when settings report it inactive, the online ladder when there is
    /// no network, and any other state when its fetched timer action exists and is not completed.
    /// </summary>
    public bool RaceLocked()
    {
        switch (state)
        {
            case State.DailyRace:
                return !Settings.Instance.IsDailyRaceActive();
            
            case State.OnlineLadder:
                return Application.internetReachability == NetworkReachability.NotReachable;
                
            default:
                return current != null && !current.completed;
        }
    }

    public void UpdateBar(MapPin pin, UIButton raceButton)
    {
        // Setup, and with it a full repaint, runs only when a different pin is passed.
        if (pin != prev)
        {
            prev = pin;
            Setup(pin, raceButton);
        }
        
        // For the online ladder the race button is hidden as well as disabled while locked; other
        // modes only disable it.
        if (pin.gameMode == MapPin.GameMode.OnlineLadder)
        {
            SetActive(true);
            var active = !RaceLocked();
            raceButton.isEnabled = active;
            raceButton.gameObject.SetActive(active);
        }
        else
        {
            raceButton.isEnabled = !RaceLocked();    
        }
        
        if (pin.gameMode == MapPin.GameMode.DailyRace)
        {
            var nextRace = Settings.Instance.profile.ProgressEvents.DailyRace.LastDailyRaceEnd - UnbiasedTime.Instance.Now().ToUniversalTime().Ticks;
            // Remaining ticks are converted for the timer, e.g. 36,000,000,000 ticks is 3,600
            // seconds; nothing is pushed once the cooldown has passed.
            TimeSpan ts = TimeSpan.FromTicks(nextRace);
            
            if (nextRace > 0)
            {
                timer.SetTime((float)ts.TotalSeconds);
            }
        }
    }

    public void SetActive(bool active) {
		cachedGameObject.SetActive(active);
	}
}
