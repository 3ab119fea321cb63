/*
 * Collects gameplay events and player profile snapshots into a 16-slot ring buffer, which a
 * background thread drains over TCP, each message framed by a big-endian length. On the main
 * thread, Update runs a three-state machine. Offline moves queued actions into persisted profile
 * storage, Resend feeds stored actions back into the ring, and Online lets events be enqueued
 * directly. The main thread advances writerIdx and the worker advances readerIdx, and the two
 * share several volatile flags. Start must run first, because it sets Instance and launches the
 * worker.
 */
using UnityEngine;
using System;
using System.Net.Sockets;
using Thrift.Transport;
using System.Threading;
using System.Collections.Generic;
using System.Collections;
using com.selsario.analytics;

public class JAnalytics : MonoBehaviour 
{
    private enum State
    {
        Online,
        Resend,
        Offline
    }

    /// <summary>
    /// Minimum seconds of unscaled time between two unforced profile sends.
    /// </summary>
    public float           profileSendDelay = 30;

    public  bool    cheatInetOff;
    /// <summary>
    /// True when the worker has had no socket error since it last connected and the device reports
    /// some internet reachability.
    /// </summary>
    public  bool    NetworkAvailable
    {
        get { return tcpConnected && Application.internetReachability != NetworkReachability.NotReachable; }
    }

    private State   state = State.Offline;
    private int     requestId;
    /// <summary>
    /// Equal indices mean the ring is empty. readerIdx moves only on the worker after a batch is
    /// sent, and writerIdx moves in put and ProcessOffline.
    /// </summary>
    private volatile int      readerIdx;
    private volatile int      writerIdx;
    private Thread        oThread;
    private volatile bool terminating;
    /// <summary>
    /// Set each frame by Update when actions wait in storage. It keeps the worker from treating the
    /// link as idle and closing it while stored data is pending.
    /// </summary>
    private volatile bool dataIsAvailable = true;
    private volatile bool sendInProgress;
    private volatile bool tcpConnected    = true;
    /// <summary>
    /// True while the worker is blocked in the TcpClient constructor. Update skips its state
    /// machine during that time.
    /// </summary>
    private volatile bool establishing;

    /// <summary>
    /// Makes ProcessOffline move the ring into storage only once per drop to Offline. It is cleared
    /// whenever Online or Resend falls back to Offline.
    /// </summary>
    private bool    queueWasProcessed;
    private float   profileLastSend;

    private const int queueSize = 16;

    private MessageWrap[] queue = new MessageWrap[queueSize];
    private byte[] answerBuffer = new byte[queueSize];
    public static JAnalytics Instance { get; private set; }

// --------------------------------------------------------------------------------------- //
    private bool put(UserAction act)
    {
        MessageWrap wrap = new MessageWrap();
        wrap.Action = act;
        return put(wrap);
    }

    private bool put(MessageWrap wrap)
    {
        // The ring is full when the writer sits one slot behind the reader, so at most 15 of the
        // 16 slots hold messages. For example, with readerIdx 0, next is 15, and a writerIdx of 15
        // means full.
        int next = (readerIdx - 1 + queueSize) % queueSize;
        if (next == writerIdx)
        {
            // On false, SendEventRoutine and ResendEvents keep the action in storage, while
            // _SendProfile simply drops the profile.
            return false;
        }
        // The slot is filled before writerIdx advances, so the worker never reaches an index whose
        // data is not yet written.
        queue[writerIdx] = wrap;
        writerIdx = (writerIdx + 1) % queueSize;
        return true;
    }
// --------------------------------------------------------------------------------------- //
    private void SendWorker(string addr="localhost", int port=159)
    {
        int ansCount = 0;
        TcpClient tcpClient = null;
        NetworkStream netStream = null;
        // Counts idle 100 ms polls. After ten polls with nothing queued or stored, the connection
        // is closed on each further idle poll.
        int connRetry = 10;
        while (!terminating)
        {
            int sleepTime = 0;
            bool closeConn = false;
            try
            {
                if (readerIdx == writerIdx && !dataIsAvailable)
                {
                    connRetry--;
                    if (connRetry <= 0)
                    {
                        if (tcpClient != null) tcpClient.Close();
                        if (netStream != null) netStream.Close();
                    }
                    Thread.Sleep(100); 
                    continue;
                }
                connRetry = 10;
                // Reconnects when there is no client, the client has dropped, or the stream can't
                // write. The constructor blocks, so establishing tells Update to wait.
                if (tcpClient == null || !tcpClient.Connected || !netStream.CanWrite)
                {
                    establishing = true;
                    tcpClient = new TcpClient(addr, port);
                    netStream = tcpClient.GetStream();
                    establishing = false;
                }
                // Reaching this point means a usable connection, which NetworkAvailable needs
                // before ProcessOffline can move to Resend.
                tcpConnected = true;
                // Connected but the ring is empty, so only stored data is pending; the worker
                // waits for ResendEvents to put it.
                if (readerIdx == writerIdx)
                {
                    Thread.Sleep(100);
                    continue;
                }
                sendInProgress = true;
                int sendBufferSize = 0;
                ansCount = 0;
                // The batch writes from the reader position until it reaches the writer or the
                // bytes written exceed the socket send-buffer size. The size is checked before
                // each write, so the last message can push the total past the limit.
                int tmpSafe = readerIdx;

                int cur = 0;
                while (tmpSafe != writerIdx && sendBufferSize <= tcpClient.SendBufferSize)
                {
                    sendBufferSize += DoWrite(queue[tmpSafe], netStream);
                    cur++;
                    // The index is recomputed from readerIdx plus the count sent so far, wrapping
                    // at queueSize.
                    tmpSafe = (readerIdx + cur) % queueSize;
                }
                netStream.Flush();
                // readerIdx moves only after the flush, so ProcessOffline, which waits for
                // sendInProgress to clear, still counts an unfinished batch as queued.
                readerIdx = (readerIdx + cur) % queueSize;
                if (netStream.DataAvailable)
                {
                    // Reads up to queueSize reply bytes into answerBuffer starting at offset 0,
                    // since ansCount is always 0 here.
                    netStream.Read(answerBuffer, ansCount, queueSize);
                }
            }
            catch (SocketException)
            {
                // A socket failure marks the link down, which sends Update's state machine to
                // Offline. The worker then backs off ten seconds before closing the connection.
                tcpConnected = false;
                closeConn = true;
                sleepTime = 10000;
            }
            catch (Exception)
            {
            }
            finally
            {
                sendInProgress = false;
                establishing = false;
            }
            if (sleepTime > 0)
            {
                try
                {
                    // Thread.Interrupt from ProcessOffline raises ThreadInterruptedException in a
                    // sleeping thread. It is swallowed here, so an interrupt only cuts the wait
                    // short.
                    Thread.Sleep(sleepTime);
                }
                catch (Exception)
                { }
            }
            if (closeConn)
            {
                try
                { 
                    if (tcpClient != null) tcpClient.Close();
                    if (netStream != null) netStream.Close();
                }
                catch (Exception)
                { }
            }
        }
        // Reached once OnDestroy sets terminating and the current iteration finishes.
        if (tcpClient != null) tcpClient.Close();
        if (netStream != null) netStream.Close();   
    }

    /// <summary>
    /// Frames one message as a 4-byte big-endian length followed by the SerializeCompact bytes, and
    /// returns the total written. For example, a 300-byte body gets the prefix 00 00 01 2C, and the
    /// method returns 304.
    /// </summary>
    private int DoWrite(MessageWrap messageWrap, NetworkStream stream)
    {
        byte[] bArray = TMemoryBuffer.SerializeCompact(messageWrap);
        byte[] messageSize = BitConverter.GetBytes(bArray.Length);
        // BitConverter uses machine byte order, so little-endian hosts reverse the bytes to send
        // the most significant one first.
        if (BitConverter.IsLittleEndian)
            Array.Reverse(messageSize);
        stream.Write(messageSize, 0, 4);
        stream.Write(bArray, 0, bArray.Length);
        return 4 + bArray.Length;
    }

    /// <summary>
    /// Public entry point for queuing a profile snapshot; it does nothing until Start has set
    /// Instance.
    /// </summary>
    public static void SendProfiel(bool force)
    {
        if (Instance != null)
        {
            Instance._SendProfile(force);
        }
    }

    private void _SendProfile(bool force)
    {
        // Unforced sends are throttled. With the default 30 s delay, a call 12 s after the last
        // send returns without queuing anything.
        if (!force && Time.unscaledTime - profileLastSend < profileSendDelay)
            return;
        profileLastSend = Time.unscaledTime;
        var prf = Settings.Instance.profile;
        int moddedCarsCount = 0;
        for (int i = 0; i < prf.Cars.Count; i++)
        {
            if (prf.Cars[i].Upgrades.RaceMod)
                moddedCarsCount++;
        }
        var fund = Settings.Instance.fund;
        // Each Currency splits a fund total into its in-game part and the remainder, both cast to
        // int. For example, premium 150 with an in-game part of 100 gives 100 and 50.
        UserProfile profile = new UserProfile(prf.Version.StrId, (int)prf.ProgressEvents.IngameTime, prf.ProgressEvents.Sessions,
           prf.ProgressEvents.LastTutorEvent, Fame.instance.level,
           new Currency((int)fund.premium_ingame_part, (int)(fund.premium - fund.premium_ingame_part)),
           new Currency((int)fund.common_ingame_part, (int)(fund.common - fund.common_ingame_part)),
           prf.Cars.Count, moddedCarsCount, prf.Analytics.PaymentBase, TMemoryBuffer.SerializeCompact(prf.Analytics.ExtProfile));
        MessageWrap wrap = new MessageWrap();
        wrap.Profile = profile;
        // The result of put is ignored, so the profile is lost when the ring is full.
        put(wrap);
    }

    /// <summary>
    /// Money events are two enum ranges plus SpendGold and PotentialPurchase. Outside Online they
    /// accumulate in a list, while other events keep only the latest one.
    /// </summary>
    private static bool isMoneyEvt(GameEvents.Event evt)
    {
	    if (GameEvents.Event.PowerShopSect1 <= evt && evt <= GameEvents.Event.PowerShopXSect2)
		    return true;
	    if (GameEvents.Event.ShopSouvenirCarClassesSect1 <= evt && evt <= GameEvents.Event.ShopSouvenirCarClassesSect5)
		    return true;
	    return evt == GameEvents.Event.SpendGold || evt == GameEvents.Event.PotentialPurchase;
    }
// --------------------------------------------------------------------------------------- //
    private static UserAction wrap(GameEvents.Event evt, params string[] parms)
    {
        var prf = Settings.Instance.profile;
        UserAction action = new UserAction(prf.Version.StrId, (int)evt, (int)prf.ProgressEvents.IngameTime, prf.ProgressEvents.Sessions);
        action.Params = new List<string>(parms);
        return action;
    }

    private IEnumerator SendEventRoutine(GameEvents.Event evt, params string[] parms)
    {
        // Every call takes a new id, so a later call changes requestId and lets an earlier
        // non-money event see that it was superseded.
        int current = ++requestId;
	    if (!isMoneyEvt(evt))
	    {
		    yield return null;	// give a chance to handle PotentialPurchase
		    yield return null;	// give a chance to handle SpendGold or fail here
		    // A non-money event is dropped if any other SendEvent coroutine started during its
		    // two-frame wait. Money events don't wait but still bump the id, so a
		    // PotentialPurchase sent right after a screen event cancels the screen event.
		    if (requestId != current)
			    yield break;
	    }

	    UserAction action = wrap(evt, parms);
        // If the state left Online during the wait, or the ring is full, the action goes to
        // storage instead.
        if (state != State.Online || !put(action))
        {
            var storage = Settings.Instance.profile.Analytics;
            if (isMoneyEvt(evt))
            {
                storage.MonetizationAction.Add(action);
            }
            else
            {
                storage.LastAction = action;
            }
        }
    }
// ---------------------------------------------------------------------------------------//

    private void Start()
    {
        // The state begins Offline, so early events are stored until the worker confirms a
        // connection. The profile is forced so it is queued despite the throttle.
        Instance = this;
        state = State.Offline;
        string addr = JcLoginServiceSettings.AnalyticsServerUrl;
        int port = JcLoginServiceSettings.AnalyticsServerPort;
        oThread = new Thread(() => SendWorker(addr, port));
        oThread.Start();
        _SendProfile(true);
    }

    private void Update()
    {
        var storage = Settings.Instance.profile.Analytics;
        // Refreshed each frame for the worker thread's idle check.
        dataIsAvailable = (storage.MonetizationAction.Count > 0) || (storage.LastAction != null);
        // State changes wait while the worker is blocked connecting.
        if (establishing)
            return;
        switch (state)
        {
            case State.Offline: ProcessOffline();
                break;
            case State.Resend: ResendEvents();
                break;
            case State.Online: ProcessOnline();
                break;
        }
    }

    private void ProcessOffline()
    {
        // A confirmed link moves to Resend and interrupts the worker, which ends its current or
        // next sleep.
        if (NetworkAvailable)
        {
            state = State.Resend;
            oThread.Interrupt();
        }
        else if (!queueWasProcessed)
        {
            // Waits for the worker to finish its batch so that readerIdx is final before the ring
            // is emptied.
            if (sendInProgress)
                return;
            queueWasProcessed = true;

            var storage = Settings.Instance.profile.Analytics;
            int cur = readerIdx;
            // Moves every queued action into storage with the same money/non-money split as
            // SendEvent. Profile messages have no Action and are discarded.
            while (cur != writerIdx)
            {
                var msg = queue[cur];
                cur = (cur + 1) % queueSize;
                if (msg.Action != null)
                {
                    if (isMoneyEvt((GameEvents.Event)msg.Action.Action))
                    {
                        storage.MonetizationAction.Add(msg.Action);
                    }
                    else
                    {
                        storage.LastAction = msg.Action;
                    }
                }
            }
            // Empties the ring by moving the writer onto the reader.
            writerIdx = readerIdx;
        }
    }

    private void ProcessOnline()
    {
        if (!NetworkAvailable)
        {
            queueWasProcessed = false;
            state = State.Offline;
        }
    }

    private void ResendEvents()
    {
        if (!NetworkAvailable)
        {
            queueWasProcessed = false;
            state = State.Offline;
            return;
        } 
        var storage = Settings.Instance.profile.Analytics;
        int i = 0;
        // Stored money actions are put in order until the ring is full. i ends as the number put,
        // and RemoveRange drops exactly those; for example, 20 stored with 15 free slots leaves 5
        // for a later frame.
        for (; i < storage.MonetizationAction.Count; ++i)
        {
            if (!put(storage.MonetizationAction[i]))
                break;
            storage.MonetizationAction[0] = null;
        }
        storage.MonetizationAction.RemoveRange(0, i);
        // The single non-money action is queued only after all money actions are in the ring.
        if (storage.MonetizationAction.Count == 0 && storage.LastAction != null)
        {
            if (put(storage.LastAction))
                storage.LastAction = null;
        }
        // The state becomes Online only once storage is fully drained.
        if (storage.MonetizationAction.Count == 0 && storage.LastAction == null)
        {
            state = State.Online;
        }
    }

    /// <summary>
    /// Forces a profile send when either amount is positive; otherwise the send is throttled.
    /// </summary>
    public static void OnSpend(int realPrime, int realComm)
    {
        if (Instance == null)
            return;
        Instance._SendProfile(realPrime > 0 || realComm > 0);
    }

    public static void SendEvent(GameEvents.Event evt, params string[] parms)
    {
	    if (!Instance)
		    return;
	    // LevelStats events are never sent.
	    if (evt == GameEvents.Event.LevelStats)
		    return;
        // Outside Online the action is stored at once, skipping the coroutine's two-frame wait.
        if (Instance.state != State.Online)
        {
            var storage = Settings.Instance.profile.Analytics;
            UserAction action = wrap(evt, parms);
            if (isMoneyEvt(evt))
            {
                storage.MonetizationAction.Add(action);
            }
            else
            {
                storage.LastAction = action;
            }
            return;
        }
        Instance.StartCoroutine(Instance.SendEventRoutine(evt, parms));
    }

    /// <summary>
    /// Only signals the worker, which exits after its current iteration. That iteration may include
    /// a blocking connect or a ten-second back-off.
    /// </summary>
    private void OnDestroy()
    {
        terminating = true;
    }
}
