/*
 * Talks to a support service over TCP: it sends support or status-check requests carrying an
 * encrypted user ID and a serialized save, polls for a solution to a pending request, and applies
 * that solution to the local profile. All sends share one lazily created TcpRequest and run as
 * coroutines that report back through callbacks. A support answer stores its Uid as
 * ServiceData.RequestId; _CheckForSolution later sends that ID with a fresh AES session, and the
 * reply is decrypted with that session, matched against RequestId, then applied, shown in a
 * confirmation popup, or parked until CheckSolution runs. ValidateProfile separately sends a
 * status check when balances or the car list cross thresholds, until a reply sets ProfileCheck.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.cyrevex.dragracing.protocol.championship;
using com.selsario.services;
using NetworkModel;
using NetworkModel.Support;
using Thrift.Transport;
using UnityEngine;

public class SupportRequest
{
    /// <summary>
    /// Holds a solution that arrived while GarageInitializer.Instance was null; CheckSolution
    /// consumes and clears it.
    /// </summary>
    static Solution solutionReceived;
    /// <summary>
    /// Bumped by every WaitForInitComplete so only the newest pending wait goes on to validate.
    /// </summary>
    static int requestId;
    /// <summary>
    /// Created on first use from SessionInfo's address and port, then reused for every later
    /// request.
    /// </summary>
    static TcpRequest tcpRequest = null;
    //=====================================
    public static void OnSendRequestNoParams()
    {
        OnSendRequest();
    }
    //---------------------------------
    //send request for human-support
    public static void OnSendRequest(ServiceOpp oppType = ServiceOpp.SupportRequest, int env = 0, TcpRequest.OnResponse onResponse = null)
    {
        if (tcpRequest == null)
        {
            tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
        }
        byte[] xuid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        var message = new MessageWrap(xuid, oppType);
        var save = Settings.Instance.CreateNetworkSave();
        // The whole network save is serialized with Thrift compact encoding and carried inside the
        // profile.
        message.Profile = new UserProfile(TMemoryBuffer.SerializeCompact(save));
        message.Profile.DeviceId = SocialHelper.instance.deviceId;
        message.Profile.Name = SocialHelper.instance.userName;
        message.Profile.SocialId = SessionInfo.Instance.SocialId();
        message.Env = env;
        // Bit 0 is set whatever env was passed: the default 0 goes out as 1, and the 2 from
        // ValidateChampionshipResult goes out as 3.
        message.Env |= 1;   //flag origin == client
        // With no callback the reply goes to OnSupportRequestAnswer, which records the returned
        // Uid as the pending request ID.
        CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(message, true, false, onResponse == null ? OnSupportRequestAnswer : onResponse));
    }
    //-------------------------------------
    //Check is a request needs to be done
    public static void CheckForSolution()
    {
        CoroutineStarter.StartCoroutine(_CheckForSolution());
    }
    //-------------------------------------
    static IEnumerator _CheckForSolution()
    {
        //wait network-properties load ok
        while (SessionInfo.SafeInstance == null) yield return null;
        ServiceData sdata = Settings.Instance.profile.ServiceData;
        // This only starts another coroutine; validation runs alongside the solution check rather
        // than before it.
        ValidateProfile();
        // Continues when either a request is pending or the profile was flagged; with neither
        // there is nothing to ask.
        if (sdata.RequestId == null && !sdata.ProfileCheck) yield break;
        //check entire profile
        if (tcpRequest == null)
        {
            tcpRequest = new TcpRequest(SessionInfo.Instance.ServiceAddr, SessionInfo.Instance.ServicePort);
        }
        byte[] sid = Protection.Instance.Encrypt(Settings.Instance.profile.Version.OnlineUid);
        var request = new MessageWrap(sid, ServiceOpp.SolutionCheck);
        //generate new session
        Protection.ProtectionInfo session = Protection.Instance.GenerateSessionAes();
        request.Session = new SessionId(session.aes_sec_key, session.IV);
        // May be null when only ProfileCheck let the check through.
        request.RequestUid = sdata.RequestId;
        CoroutineStarter.StartCoroutine(tcpRequest.DoRequest(request, true, false, data =>
        {
            OnSupportSolution(data, session);
        }));
    }
    //-----------------------------------------------
    static IEnumerator WaitForInitComplete()
    {
        // A later call increments requestId again, so this wait sees the mismatch below and exits
        // without validating.
        int current = ++requestId;
        while (SessionInfo.SafeInstance == null) yield return null;
        while (SocialHelper.instance == null) yield return null;
        while (Application.internetReachability == NetworkReachability.NotReachable) yield return null;
        if (current != requestId) yield break;
        _ValidateProfile();
    }
    //
    public static void ValidateProfile()
    {
        CoroutineStarter.StartCoroutine(WaitForInitComplete());
    }
    //
    static void _ValidateProfile()
    {
        Profile profile = Settings.Instance.profile;
        if (profile.ServiceData.ProfileCheck) return;
        Money money = Settings.Instance.fund;
        double c = money.common;
        double p = money.premium;
        //
        bool valid = false;
        // Strictly greater: exactly 2,000,000 common does not qualify, while 1,500,000 common with
        // 25,000 premium does through the premium branch.
        if (c > 2e6 || p > 20.0 * 1000.0)
        {
            valid = true;
        }
        else if (profile.Cars.Count > 7)
        {
            // More than 7 means 8 or more cars.
            valid = true;
        }
        else if (BlueprintCars(profile.Cars) > 2)
        {
            valid = true;
        }
        //
        if (valid) OnSendRequest(ServiceOpp.StatusCheck, 0, OnValidateAnswer);
    }

    private static void OnValidateAnswer(byte[] data)
    {
        try
        {
            // A deserialization failure lands in the catch, leaving ProfileCheck false so a later
            // ValidateProfile can send again.
            var unwrap = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            if (unwrap.Uid != null)
            {
                Settings.Instance.profile.ServiceData.ProfileCheck = true;
                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    public static void ValidateChampionshipResult()
    {
        if (Championship.IsCollectedPrize) return;
        com.cyrevex.dragracing.protocol.championship.ChampionshipResult result = Championship.Instance.LastResult;
        if (result == null || result.Prize == null) return;
        // Qualifies on a rank below 2 percent or any named car prize.
        if (result.Prize.RankInPercent < 2 || !string.IsNullOrEmpty(result.Prize.Car))
        {
            // Set locally before sending, so _ValidateProfile skips from now on; nothing here
            // saves the profile. The null callback routes the reply to OnSupportRequestAnswer.
            Settings.Instance.profile.ServiceData.ProfileCheck = true;
            OnSendRequest(ServiceOpp.StatusCheck, 2, null);
        }
    }
    //---------------------------------
    static int BlueprintCars(List<Car> cars)
    {
        int e = 0;
        for (int i = 0; i < cars.Count; i++)
        {
            // Counts cars whose model CarBlueprints reports as blueprint-only.
            if (CarBlueprints.BlueprintsOnlyCar(cars[i].Model)) e++;
        }
        return e;
    }

    //--------------------------------
    static void OnSupportSolution(byte[] data, Protection.ProtectionInfo protection)
    {
        try
        {
            var unwrap = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            if (unwrap.Solution == null) return;
            // Decrypted with the key and IV generated for this check in _CheckForSolution.
            byte[] solbuff = Protection.Decrypt(protection, unwrap.Solution);
            var solution = TMemoryBuffer.DeSerializeCompact<Solution>(solbuff);
            ServiceData stat = Settings.Instance.profile.ServiceData;
            // A solution for another request drops the pending ID, so later checks run only while
            // ProfileCheck is set.
            if (solution.RequestUid != stat.RequestId)
            {
                stat.RequestId = null; //session changed, request isn't relevant
                return;
            }
            // Cleared first so any older parked solution is replaced by this one or discarded.
            solutionReceived = null;
            // With the garage initializer present the solution is handled now; otherwise it waits
            // for CheckSolution.
            if (GarageInitializer.Instance != null)
            {
                if (solution.Forced) ApplySolution(solution);
                else
                {
                    ConfirmSolutionScreen.solution = solution;
                    ScreenController.instance.PushPopup<ConfirmSolutionScreen>();
                }
            }
            else
            {
                solutionReceived = solution;
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }
    //
    public static bool CheckSolution()
    {
        if (solutionReceived == null) return false;
        Solution solution = solutionReceived;
        solutionReceived = null;
        // Returns true only when a confirmation popup was pushed; a forced solution is applied and
        // returns false.
        if (solution.Forced) ApplySolution(solution);
        else
        {
            ConfirmSolutionScreen.solution = solution;
            ScreenController.instance.PushPopup<ConfirmSolutionScreen>();
            return true;
        }
        return false;
    }
    //--------------------------------
    static void OnSupportRequestAnswer(byte[] data)
    {
        try
        {
            var unwrap = TMemoryBuffer.DeSerializeCompact<SupportRequestAnswer>(data);
            if (unwrap.Uid != null)
            {
                var sdata = Settings.Instance.profile.ServiceData;
                sdata.RequestId = unwrap.Uid;
                // Stored as client ticks; SupportRequestButton measures the button timeout from
                // this value.
                sdata.RequestTime = UnbiasedTime.Instance.Now().Ticks;    //set client time for solving age-changes
                SupportRequestButton.OnServiceData(sdata);
                Settings.Instance.SaveProfile();
            }
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
    }

    //----------------------
    public static void ApplySolution(Solution solution)
    {
        // Cleared first, so applying a solution always consumes the pending request.
        Settings.Instance.profile.ServiceData.RequestId = null;
        // A full profile takes precedence: when present, Actions are never looked at.
        if (solution.Profile != null)
        {
            var save = solution.Profile;
            var settings = Settings.Instance;
            settings.DisableSaving();
            ShopDescription.ClearObsoleteCurrencies();
            Money.ResetBalance((int)save.PremiumMoney_bought, (int)save.PremiumMoney, (int)save.CommonMoney_bought, (int)save.CommonMoney);
            settings.SetProfile(save.Profile, false);
            Settings.EnableSaving();
            ActionButton.LoadGarage();  //go to garage
            return;
        }
        if (solution.Actions != null)
        {
            Profile profile = Settings.Instance.profile;
            // All five handlers run for every action and each ignores parts it does not carry;
            // since AddCar runs before DelCar, adding and deleting the same model in one action
            // leaves it removed.
            foreach (var act in solution.Actions)
            {
                AddCar(act);
                DelCar(act);
                AddUpgrade(act);
                UpdMoney(act);
                UpdExt(act);
            }
            // One save after all actions have been applied.
            Settings.Instance.SaveProfile();
        }
    }

    static void AddCar(SolutionAction act)
    {
        if (act.AddCar == null) return;
        string carName = act.AddCar.Model;
        // A model already owned is not added a second time.
        if (!Settings.Instance.HasCar(carName)) { 

            int presetId = 0;
            CarVisualSettings vs = CarVisualSettings.LoadSettingsByCarName(carName, true);
            bool isRaceMod = act.AddCar.Race;
            // Takes the first preset whose RaceOnly equals the action's Race flag.
            presetId = vs.Presets.Find((CarVisualPreset p) => p.RaceOnly == isRaceMod).Id;
            Settings.Instance.AddCar(carName, presetId, UpgradeData2.UpgradeGrade.Nothing);
            if (isRaceMod) CarBlueprints.FillAllBlueprintParts(carName);
        }
    }
    //
    static void DelCar(SolutionAction act)
    {
        if (act.DelCar == null) return;
        if (!Settings.Instance.HasCar(act.DelCar)) return;
        // Removes every car entry with that model, not only the first.
        Settings.Instance.profile.Cars.RemoveAll(a => a.Model == act.DelCar);
    }
    //
    static void AddUpgrade(SolutionAction act)
    {
        if (act.Upgrade == null) return;
        var upg = act.Upgrade;
        //
        Settings.Instance.AddUpgradeCard((InfoCarData.CarClass)upg.Cls, (UpgradeData2.UpgradeCategory)upg.Category, (UpgradeData2.UpgradeGrade)upg.Grade);
    }
    //
    static void UpdMoney(SolutionAction act)
    {
        _UpdMoney(act.PremiumDelta, true);
        _UpdMoney(act.CommonDelta, false);
    }
    //
    static void _UpdMoney(int amount, bool prem)
    {
        if (amount == 0) return;
        // The amount is always made positive and its sign chooses add or spend: -300 premium
        // becomes Money(0, 300) spent with the SupportSolution type.
        var money = prem ? new Money(0, Mathf.Abs(amount)) : new Money(Mathf.Abs(amount), 0);
        if (amount > 0) money.AddIt();
        else if (amount < 0) money.SpendIt(Money.SpendType.SupportSolution);
    }
    //
    private static void UpdExt(SolutionAction act)
    {
        // Applied only when the action explicitly carries the field, so a missing field leaves the
        // lock unchanged.
        if (act.__isset.iLocked) Settings.Instance.profile.Account.ILocked = act.ILocked;
    }
}
