/*
 * Counts down a time limit and reports TimeEnded for the player car when the limit expires.
 * Enabling an instance disables any previous active one.
 */
using UnityEngine;

public class TimeLimit : MonoBehaviour
{
    [System.Serializable]
    public class TimeLimitData
    {
        [HideInInspector]
        public float elapsed = 0;
        public float current { get { return timeout - elapsed; } }
        public float timeout = 60;
    }

    /// <summary>
    /// Shared main-limit data, so elapsed time carries over between main instances.
    /// </summary>
    public static TimeLimitData mainTimeLimit;
    public static TimeLimit instance;
    public TimeLimitData data = new TimeLimitData();
    public bool isMainTimeLimit = false;
    public bool resetMainTimeLimit = false;

    /// <summary>
    /// Zeroes both timeout and elapsed of the shared main limit.
    /// </summary>
    public static void Clear()
    {
        if (mainTimeLimit != null)
        {
            mainTimeLimit.timeout = 0f;
            mainTimeLimit.elapsed = 0f;
        }
    }

    void OnEnable()
    {
        if (instance && instance != this)
            instance.enabled = false;

        instance = this;

        if (isMainTimeLimit)
        {
            // A new main instance adds its timeout to the running one unless resetMainTimeLimit is
            // set. For example, 60 with 45 elapsed plus 30 becomes 90 with 45 still remaining.
            if (mainTimeLimit != null && mainTimeLimit != data && !resetMainTimeLimit)
            {
                mainTimeLimit.timeout += data.timeout;
                data = mainTimeLimit;
            }
            else
                mainTimeLimit = data;
        }
    }

    void Update()
    {
        if (!enabled)
            return;

        data.elapsed += Time.deltaTime;
        // Fires once elapsed passes timeout, and OnAlarm disables the instance.
        if (data.current < 0f)
            OnAlarm();
    }

    void OnAlarm()
    {
        var car = CarDragRace.holder.Resolve("player");
        StagesManager.instance.OnEvent(StageBase.StageEvent.TimeEnded, car);
        enabled = false;
    }

    void OnDisable()
    {
        if (isMainTimeLimit)
        {
            mainTimeLimit = data;
        }
        if (instance == this)
            instance = null;
    }

	void OnDestroy()
	{
		if (instance == this)
			instance = null;
	}

    public float GetTime()
    {
        return data.current;
    }

}
