/*
 * Schedules local notifications through a Java alarm service, reached by JNI and AndroidJavaClass,
 * and tracks a global clock read from that service. Awake makes the first component the persistent
 * instance, caches the Java class and method IDs in static fields, snapshots the global time, and
 * adds a TimerEventsContainer. StartEvents runs a coroutine that checks the daily race and gas
 * entries every ten seconds. It adds a timeout notification when more than two minutes remain and
 * removes it once less than one minute is left. Each call into Java sits in a try block that logs
 * any exception.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Notifications : MonoBehaviour
{
    #region essential data

    /// <summary>
    /// One configured notification: its event, text and icon, a timeout sent to Java as a long, and
    /// whether it repeats.
    /// </summary>
    [Serializable]
    public class Notification
    {
        public GameEvent gameEvent = GameEvent.DailyRace;
        public string text = string.Empty;
        public string iconName = "icon_bar";
        public int timeout = 0;
        public bool periodic = false;
    }

    public enum GameEvent
    {
        DailyRace = 0,
        PackAfterDay3,
        DoubleDropAfterDay5,
        CoolCarAfter13Day,
        FullGas,
        PlatinumCrate,

        Last
    }

    /// <summary>
    /// These values index iosNotifications, and Last is the array length, so any new type must go
    /// before Last.
    /// </summary>
    private enum NotificationType
    {
        Gas = 0,
        DailyRace,

        Last
    }

    public bool disableExtNotifications = false;
    public string notificationTitle {
        get {
            return Application.productName;
        }
    }

    [SerializeField] public string gasText = "Tank full of gasoline. Let`s race!";
    [SerializeField] public string gasIconName = "push_icon_1";
    [SerializeField] public string platinumCrateText = "Free Platinum Crate waits you!";
    [SerializeField] public string platinumCrateIcon = "push_icon_3";
    [SerializeField] public string dailyRaceText = "Daily race with special prize is available!";
    [SerializeField] public string dailyRaceIcon = "push_icon_2";
    [SerializeField] public string doubleDropMessage = "Double drop for 24h";
    [SerializeField] public string packAfterDay3Message = "You got a package with {0}$ and some upgrades from friend!";
    [SerializeField] public string newCarMessage = "You have got a new car!";
    [SerializeField] public string noNewCarMessage = "You already own all cars in this class!";
    [SerializeField] public string championshipStart = "Underground tournament for REAL REWARDS now open!";
    [SerializeField] public string championshipStartIcon = "push_icon_6";
    [SerializeField] public string championshipMedian = "2 days left to win REAL REWARDS in Underground Tourney";
    [SerializeField] public string championshipMedianIcon = "push_icon_6";
    [SerializeField] public List<Notification> notifications = new List<Notification>();

    [SerializeField] public List<Reward> day3pack = new List<Reward>();
    [SerializeField] public int day3Money = 10000;
    /// <summary>
    /// External notifications stay off until this game event's state is true.
    /// </summary>
    [SerializeField] public GameEvents.Event startEvent = GameEvents.Event.TutorialRace7Win;

    private Notification FindNotification(GameEvent ge)
    {
        return notifications.Find(n => n.gameEvent == ge);
    }

    #endregion

    #region android static
    /// <summary>
    /// JNI handles are cached by static_init; if initialisation throws, they keep their defaults
    /// and later calls end in the logged-exception path.
    /// </summary>
    private static AndroidJavaClass javaClass = null;

    private static IntPtr j_AlarmService = IntPtr.Zero;
    private static IntPtr j_AddTimeoutNotification = IntPtr.Zero;
    private static IntPtr j_RemoveNotification = IntPtr.Zero;
    private static IntPtr j_SetSound = IntPtr.Zero;

    private static jvalue[] j_args1 = null;
    private static jvalue[] j_args7 = null;

    public static void static_init()
    {
        try {
            javaClass = new AndroidJavaClass("com.selsario.notifications.AlarmService");
            
            j_AlarmService = AndroidJNI.FindClass("com/selsario/notifications/AlarmService");
            // FindClass returns a local reference; a global reference keeps the class valid for
            // later calls.
            j_AlarmService = AndroidJNI.NewGlobalRef(j_AlarmService);

            // The signature must match the Java method exactly: four Strings, a long and two
            // booleans, returning void. AddNotification fills seven jvalues in that order.
            j_AddTimeoutNotification = AndroidJNI.GetStaticMethodID(j_AlarmService, "AddTimeoutNotification", "(Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;JZZ)V");
            j_RemoveNotification = AndroidJNI.GetStaticMethodID(j_AlarmService, "RemoveNotification", "(Ljava/lang/String;)V");
            j_SetSound = AndroidJNI.GetStaticMethodID(j_AlarmService, "SetSound", "(Z)V");
            
            // The argument arrays are allocated once and reused by every call.
            j_args1 = new jvalue[1];
            j_args7 = new jvalue[7];
        } catch (Exception e) {
            Debug.LogException(e);
        }
        // This runs even if the JNI setup failed; _GetGlobalTime then logs and returns 0, which
        // becomes the start time.
        InitTimes(_GetGlobalTime());
    }

    private static DateTime debugTimestamp = new DateTime(2015, 6, 18);
    /// <summary>
    /// Asks Java to refresh its clock, then rebases the snapshot on the new value and returns it.
    /// </summary>
    public static long ReinitGlobalTimer()
    {
        _ForceUpdateGlobalTime();
        long global = _GetGlobalTime();
        InitTimes(global);
        return global;
    }

    /// <summary>
    /// Records globalTime together with the Unity unscaled time at which it was taken.
    /// </summary>
    public static void InitTimes(long globalTime)
    {
        globalTimeAtStart = globalTime;
        unityTimeAtStart = Time.unscaledTime;
    }

    /// <summary>
    /// Updates the local snapshot and pushes the same value to Java.
    /// </summary>
    public static void OnResetGlobal(long newGlobal)
    {
        InitTimes(newGlobal);
        SetGlobalTime(newGlobal);
    }

    public static void OnAfterResetGlobal()
    {
        TimerEventsContainer.ReInit ();
        MapPinTournament.SetupTimer ();
    }

    private static long globalTimeAtStart = 0;
    private static float unityTimeAtStart = 0;

    #endregion

    #region instance

    private static Notifications _instance = null;
    public static Notifications Instance {
        get {
            return _instance;
        }
    }

    private bool notificationsSetuped = false;

    void Awake()
    {
        // A duplicate disables itself but keeps its GameObject; its Start then returns early
        // because it is not the instance.
        if (_instance) {
            enabled = false;
            return;
        }
        _instance = this;
        DontDestroyOnLoad(_instance);

        // Static init runs before setup so that javaClass is ready for the Java calls that setup
        // makes.
        static_init ();
        TrySetupNotifications_impl ();

        gameObject.AddComponent<TimerEventsContainer>();
    }

    void Start()
    {
        if (this != _instance)
            return;
        SetNotificationTranslation("gas", notificationTitle, gasText);
    }

    public static void TrySetupNotifications()
    {
        if (_instance)
            _instance.TrySetupNotifications_impl ();
    }

    private void TrySetupNotifications_impl()
    {
        // Once setup is done, later calls only send LastPlayNotification.
        if (notificationsSetuped) {
            LastPlay();
            return;
        }

        // The first pass clears all timeout notifications either way. Only the enabled case marks
        // setup as done, so after a disabled pass the next call runs this check again.
        if (!this._ExtNotificationsEnabled) {
            ClearExtNotifications ();
            return;
        }
        notificationsSetuped = true;

        ClearExtNotifications ();
        return;
    }

    public void ClearExtNotifications()
    {
        try {
            javaClass.CallStatic("ClearAllTimeoutNotification");
        } catch (Exception e) {
            Debug.LogException(e);
        }
        return;
    }

    public static void LastPlay()
    {
        if (!_instance)
            return;

        try {
            javaClass.CallStatic ("LastPlayNotification");
        } catch (Exception e) {
            Debug.LogException(e);
        }
        return;
    }

    public static void SetGlobalTime(long global)
    {
        try {
            javaClass.CallStatic("SetGlobalTime", global);
        } catch (Exception e) {
            Debug.LogException(e);
        }
        return;
    }

    public static void SetSound(bool state)
    {
        if (!_instance)
            return;

        try {
            // z is the jvalue boolean slot, matching SetSound's (Z)V signature.
            j_args1[0].z = state;
            AndroidJNI.CallStaticVoidMethod(j_AlarmService, j_SetSound, j_args1);
        } catch (Exception e) {
            Debug.LogException(e);
        }
        return;
    }

    static int UpdateRefillTime(int seconds)
    {
        // Up to a minute becomes 0; anything longer is raised to at least an hour. For example, 90
        // gives 3600 and 5000 stays 5000.
        return seconds > 60 ? Mathf.Max(60 * 60, seconds) : 0;
    }

    static public void RefillIn(int seconds)
    {
        if (!_instance)
            return;

        // This only sets the gas entry's countdown; the coroutine adds or removes the actual
        // notification on its next pass.
        _instance.UpdateGasIosNotification(UpdateRefillTime(seconds));
    }

    public void SetNotificationInfo(Notification ninf)
    {
        try
        {
            // The title and text pass through LocaleContainer.Process; the arguments follow the
            // Java method's parameter order.
            javaClass.CallStatic("AddTimeoutNotification", ninf.gameEvent.ToString(),
                                 LocaleContainer.Process(notificationTitle), LocaleContainer.Process(ninf.text), ninf.iconName,
                                 (long)ninf.timeout, ninf.periodic, false);
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        return;
    }

    private static void SetNotificationTranslation(string name, string title, string text)
    {
        try {
            javaClass.CallStatic("SetNotificationTranslation",
                name, LocaleContainer.Process(title), LocaleContainer.Process(text));
        } catch (Exception e) {
            Debug.LogException(e);
        }
        return;
    }

    public static long GetGlobalTime()
    {
        // Reads the device clock, unlike _GetGlobalTime, which asks the Java service.
        return System.DateTime.Now.ToUnixTimestamp();
    }
    private static void _ForceUpdateGlobalTime()
    {
        try {
            javaClass.CallStatic("ForceUpdateGlobalTime");
        } catch (Exception e) {
            Debug.LogException(e);
        }
        return;
    }

    private static long _GetGlobalTime()
    {
        try {
            return javaClass.CallStatic<long>("GetGlobalTime");
        } catch (Exception e) {
            Debug.LogException(e);
            // A failed call yields 0 instead of throwing.
            return 0;
        }
    }

    public static long GlobalTimeAtStart {
        get {
            return globalTimeAtStart;
        }
    }

    public static bool ExtNotificationsEnabled {
        get {
            return _instance ? _instance._ExtNotificationsEnabled : false;
        }
    }

    private bool _ExtNotificationsEnabled {
        get {
            // The flag is read from _instance, so the result reflects the first instance's
            // settings.
            return !_instance.disableExtNotifications && GameEvents.EventState(startEvent);
        }
    }

    public static void SetNotificationTranslations()
    {
        if (_instance)
            _instance.SetNotificationsTranslation_impl ();
    }

    private void SetNotificationsTranslation_impl()
    {
        if (disableExtNotifications)
            return;

        foreach (var n in notifications)
        {
            SetNotificationTranslation(n.gameEvent.ToString(), notificationTitle, n.text);
        }
    }

    static int checkerId = 0;
    internal static void StartEvents()
    {
        if (!_instance)
            return;
        _instance.StartCoroutine (_instance.CheckIosEvents ());
    }

    IEnumerator CheckIosEvents()
    {
        // Each start increments checkerId; an older coroutine sees the mismatch and ends at its
        // next loop check, so only the latest one keeps updating.
        int currCheker = ++checkerId;

        // Entries are created once. The daily race entry reads its remaining time from its timer;
        // the gas entry uses the timeStart and timeLeft set through RefillIn.
        if (iosNotifications[(int)NotificationType.DailyRace] == null) {
            iosNotifications[(int)NotificationType.DailyRace] = new NotificationInfo {
                name = GameEvent.DailyRace.ToString(),
                timer = TimerEventsContainer.Get(TimerEvents.DailyRace),
                title = notificationTitle,
                message = dailyRaceText,
                icon = dailyRaceIcon,
            };
        }

        if (iosNotifications[(int)NotificationType.Gas] == null) {
            iosNotifications[(int)NotificationType.Gas] = new NotificationInfo {
                name = "gas",
                title = notificationTitle,
                message = gasText,
                icon = gasIconName,
            };
        }

        // Clean drops the stored handles, so the first Update pass treats each entry as not yet
        // scheduled.
        NotificationServices.CancelAllLocalNotifications ();
        for (int i = 0; i < (int)NotificationType.Last; ++i) {
            iosNotifications[i].Clean ();
        }

        while (currCheker == checkerId) {
            for (int i = 0; i < (int)NotificationType.Last; ++i) {
                iosNotifications[i].Update ();
            }
            // With ten seconds between checks, each threshold can be acted on up to ten seconds
            // late.
            yield return new WaitForSeconds (10f);
        }
    }

    private class LocalNotification {
        public LocalNotification(NotificationInfo info) {
            this.info = info;
        }
        internal NotificationInfo info;
    }

    private static LocalNotification AddNotification(NotificationInfo info, string name, int seconds, string title, string body, string icon)
    {
        // A zero or negative delay schedules nothing and returns null, so the entry stays
        // unscheduled and CheckStart tries again later.
        if (seconds <= 0)
            return null;
        var res = new LocalNotification (info);
        try {            
            // Slot order and types follow the AddTimeoutNotification signature. Slot 4 is the
            // delay in seconds as a long, both flags are true, and the icon also passes through
            // LocaleContainer.Process.
            j_args7[0].l = AndroidJNI.NewStringUTF(name);
            j_args7[1].l = AndroidJNI.NewStringUTF(LocaleContainer.Process(title));
            j_args7[2].l = AndroidJNI.NewStringUTF(LocaleContainer.Process(body));
            j_args7[3].l = AndroidJNI.NewStringUTF(LocaleContainer.Process(icon));
            j_args7[4].j = seconds;
            j_args7[5].z = true;
            j_args7[6].z = true;
            
            AndroidJNI.CallStaticVoidMethod(j_AlarmService, j_AddTimeoutNotification, j_args7);
        } catch (Exception e) {
            Debug.LogException(e);
        }
        // The handle is returned even if the Java call threw, so the entry then counts as
        // scheduled.
        return res;
    }

    private class NotificationServices
    {
        internal static void CancelLocalNotification(LocalNotification l) {
            try {
                // Removal is keyed by the entry name, the same name used when the notification was
                // added.
                j_args1[0].l = AndroidJNI.NewStringUTF(l.info.name);
                AndroidJNI.CallStaticVoidMethod(j_AlarmService, j_RemoveNotification, j_args1);
            } catch (Exception e) {
                Debug.LogException(e);
            }
        }

        internal static void CancelAllLocalNotifications() {
        }
    }

    /// <summary>
    /// Tracks one notification. Either its TimerAction supplies the seconds left, or they are
    /// timeLeft minus the unscaled time elapsed since timeStart.
    /// </summary>
    private class NotificationInfo {
        internal LocalNotification notification = null;
        internal TimerEventsContainer.TimerAction timer = null;
        internal float timeStart = 0f;
        internal float timeLeft = 0f;

        internal string name = null;
        internal string title = null;
        internal string message = null;
        internal string icon = null;

        public void Clean() {
            notification = null;
        }

        internal void Update() {
            // Stopping is checked first, and a start is tried only when nothing was stopped; an
            // entry cancelled in one pass can be re-added no sooner than the next.
            if (!CheckStop()) {
                CheckStart();
            }
        }

        internal bool CheckStop() {
            if (notification == null)
                return false;
            bool isStop = false;
            if (timer != null) {
                isStop = (timer.value < 60f);
            } else {
                // For example, timeLeft 3600 set 3550 seconds ago leaves 50, which is under 60, so
                // the notification is cancelled.
                isStop = (timeLeft - (Time.unscaledTime - timeStart) < 60f);
            }
            if (isStop) {
                NotificationServices.CancelLocalNotification(notification);
                notification = null;
            }
            return isStop;
        }

        internal void CheckStart() {
            if (notification != null)
                return;
            float currTime = 0f;
            if (timer != null) {
                currTime = timer.value;
            } else {
                currTime = timeLeft - (Time.unscaledTime - timeStart);

            }
            // The start threshold (over 120 seconds) sits above the stop threshold (under 60), so
            // an entry never flips between adding and removing. With 100 seconds left, nothing is
            // added.
            if (currTime > 60 * 2) {
                notification = AddNotification(this, name, (int)currTime, title, message, icon);
            }
        }
    }

    /// <summary>
    /// Only the timing fields change, so an already scheduled gas notification keeps its old delay
    /// until CheckStop cancels it below 60 seconds. Before the coroutine creates the entry, the
    /// call does nothing.
    /// </summary>
    private void UpdateGasIosNotification(int seconds) {
        var gasInfo = iosNotifications [(int)NotificationType.Gas];
        if (gasInfo != null) {
            gasInfo.timeStart = Time.unscaledTime;
            gasInfo.timeLeft = seconds;
        }
    }

    /// <summary>
    /// Sized by NotificationType.Last and indexed by its values; entries stay null until
    /// CheckIosEvents first runs.
    /// </summary>
    private NotificationInfo[] iosNotifications = new NotificationInfo[(int)NotificationType.Last];
    #endregion
}
