/*
 * Holds a pair of soft (common) and hard (premium) amounts that can be compared, added, scaled and
 * formatted, and spends or grants them against store virtual-currency items. Spending checks the
 * fund held by Settings, takes each currency from its bought item first and then from its in-game
 * item, and reports how much came from bought balances. Each successful spend or grant then
 * updates the analytics totals, a one-week text balance log and the gain/consume counters, saves
 * the profile and asks Championship for balance info. The static BeforePurchase flag, set by
 * callers, is turned into a JustPurchased flag by a purchase so that the next spend can report
 * that it came right after one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;

using Soomla.Store;

using CodeStage.AntiCheat.ObscuredTypes;

using UnityEngine;

using com.selsario.analytics;
using com.cyrevex.dragracing.protocol.championship;

[Serializable]
public class Money
{
    public static NumberFormatInfo commonFormat;
    public static NumberFormatInfo premiumFormat;

    [Serializable]
    public enum Type
    {
        Common,
        Premium
    }

    public enum SpendType
    {
        Fuel = 0,
        Car = 1,
        Booster = 2,
        InstallParts = 3,
        UpgradePack = 4,
        SkipTournamentTimer = 5,
        Tournament = 6,
        TournamentRestart = 7,
        FalseStartRelaunch = 8,
        DesignExterior = 9,
        RestoreUndeground = 10,
        RestartUndeground = 11,
        UndegroundPrize = 12,
        RestartDailyRace = 13,
        SpeedUpUpgrade = 14,
        Blueprint = 15,
        RestartOnlineLadder = 16,
        BlackMarketPack1 = 17,
        AttempOnlineLadder = 18,
        RefreshOnlineLadder = 19,
        ChampionshipBooster = 20,
        ChampionshipDayCar = 21,
        BlackMarketPack10 = 22,
        OfferUpgradeCar = 23,
        SupportSolution = 24,
        TournamentTTVTicketOne = 25,
        TournamentTTVTicketPack = 26,
        BoxParts = 27,

        Unknown = 255
    }

    /// <summary>
    /// Only the common and premium totals are compared, not the in-game parts. The reference check
    /// covers two nulls or the same object, and the object casts avoid calling this operator again.
    /// </summary>
    public static bool operator ==(Money o1, Money o2)
    {
        if (object.ReferenceEquals(o1, o2))
            return true;

        if ((object)o1 == null || (object)o2 == null)
            return false;

        return o1.common.Equals(o2.common) && o1.premium.Equals(o2.premium);
    }
    public static bool operator !=(Money o1, Money o2)
    {
        return !(o1 == o2);
    }
    public override bool Equals(object obj)
    {
        return this == obj as Money;
    }
    /// <summary>
    /// XOR of the same two values that equality uses, so equal amounts always hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return this.premium.GetHashCode() ^ this.common.GetHashCode();
    }

    /// <summary>
    /// Serialized total of the soft currency, kept as an obscured double. The in-game part below is
    /// not serialized.
    /// </summary>
    [SerializeField]
    private ObscuredDouble _common = 0;
    private ObscuredDouble _common_ingame = 0;
    public double common
    {
        get
        {
            return this._common;
        }
        set
        {
            this._common = value;
        }
    }
    /// <summary>
    /// Only the constructors and the + and * operators set this, so assigning common through its
    /// property leaves it unchanged.
    /// </summary>
    public double common_ingame_part
    {
        get
        {
            return this._common_ingame;
        }
    }
    [SerializeField]
    private ObscuredDouble _premium = 0;
    private ObscuredDouble _premium_ingame = 0;
    public double premium
    {
        get
        {
            return this._premium;
        }
        set
        {
            this._premium = value;
        }
    }
    public double premium_ingame_part
    {
        get
        {
            return this._premium_ingame;
        }
    }

    /// <summary>
    /// True only when both totals are exactly zero, so a negative amount does not count as nothing.
    /// </summary>
    public bool nothing
    {
        get
        {
            return this.common.Equals(0d) && this.premium.Equals(0d);
        }
    }

    public double tmp_common;
    public double tmp_premium;

    /// <summary>
    /// Emits a spend event for each currency with a positive amount, marking it "Real" when part of
    /// it came from a bought balance. The after-purchase events fire once, because each flag is
    /// cleared as it is used, and BeforePurchase is cleared in every case.
    /// </summary>
    private void EmitFlurryEvents(SpendType spendType, int spendRealPrem, int spendRealComm)
    {
        if (this.common > 0)
        {
            GameEvents.Push(GameEvents.Event.SpendCash, "PurchaseType", spendType.ToString(), "Real", spendRealComm > 0 ? "True" : "False");
            if (CommonJustPurchased)
            {
                CommonJustPurchased = false;
                GameEvents.Push(GameEvents.Event.SpendCashAfterPurchace, "PurchaseType", spendType.ToString());
                GameEvents.Push(GameEvents.Event.SpendCashAfterPurchaceFT, true, "PurchaseType", spendType.ToString());
            }
        }
        if (this.premium > 0)
        {
            GameEvents.Push(GameEvents.Event.SpendGold, "PurchaseType", spendType.ToString(), "Real", spendRealPrem > 0 ? "True" : "False");
            if (PremiumJustPurchased)
            {
                PremiumJustPurchased = false;
                GameEvents.Push(GameEvents.Event.SpendGoldAfterPurchace, "PurchaseType", spendType.ToString());
                GameEvents.Push(GameEvents.Event.SpendGoldAfterPurchaceFT, true, "PurchaseType", spendType.ToString());
            }
        }

        BeforePurchase = false;
    }
    public bool CanIbuyIt()
    {
        return CanIbuyIt(this);
    }

    #region SPEND

    /// <summary>
    /// Zero amounts are skipped so that no empty entries are created. Otherwise the amount is added
    /// to the entry for this spend type, and a new entry is appended if none exists.
    /// </summary>
    private static void UpdateSpendStats(SpendType spendType, int amount, List<SpendInfo> container)
    {
        if (amount == 0)
            return;

        var spend = container.Find(si => si.SpendType == (int)spendType);
        if (spend != null)
        {
            spend.Amount += amount;
        }
        else
        {
            container.Add(new SpendInfo((int)spendType, amount));
        }
    }
    /// <summary>
    /// The sign of each delta selects gain or consume. For example, commonDelta -50 adds 50 to
    /// SoftConsume, and a zero delta changes nothing.
    /// </summary>
    private static void UpdateBalanceInfo(int commonDelta, int premiumDelta)
    {
        var info = Settings.Instance.profile.Analytics.ExtProfile.BalanceInfo;
        if (commonDelta > 0)
        {
            info.SoftGain += commonDelta;
        }
        if (commonDelta < 0)
        {
            info.SoftConsume += Math.Abs(commonDelta);
        }
        if (premiumDelta > 0)
        {
            info.HardGain += premiumDelta;
        }
        if (premiumDelta < 0)
        {
            info.HardConsume += Math.Abs(premiumDelta);
        }
    }
    private static void UpdateBalanceLog(SpendType spendType, int spentCommon, int spentPremium, int addCommon, int addPremium)
    {
        var timestamp = DateTime.Now.ToUnixTimestamp();
        // On first use the log is seeded with a baseline entry of type 0xFF that holds the fund's
        // current in-game parts. This happens even when the call has nothing else to log.
        if (Settings.Instance.profile.Analytics.ExtProfile.BalanceLog == null)
        {
            Settings.Instance.profile.Analytics.ExtProfile.BalanceLog = new List<BalanceDelta>();
            var _backpack_premium = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_premium10");
            var _backpack_common = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_common");
            Settings.Instance.profile.Analytics.ExtProfile.BalanceLog.Add(new BalanceDelta
            {
                Timestamp = timestamp,
                SpentType = 0xFF,
                SpentCommon = 0,
                SpentPremium = 0,
                AddCommon = (int)Settings.Instance.fund.common_ingame_part,
                AddPremium = (int)Settings.Instance.fund.premium_ingame_part,
            });
        }

        // All-zero changes add nothing to the text log below.
        if (spentCommon == 0 && spentPremium == 0 && addCommon == 0 && addPremium == 0)
            return;

        var delta = new BalanceDelta
        {
            Timestamp = timestamp,
            SpentType = (byte)spendType,
            SpentCommon = spentCommon,
            SpentPremium = spentPremium,
            AddCommon = addCommon,
            AddPremium = addPremium
        };
        if (Settings.Instance.profile.Analytics.ExtProfile.BalanceInfo.Log == null)
        {
            Settings.Instance.profile.Analytics.ExtProfile.BalanceInfo.Log = new List<string>();
        }
        var _log = Settings.Instance.profile.Analytics.ExtProfile.BalanceInfo.Log;
        // Entries are kept only if the digits after "Timestamp: " give a time within the last
        // seven days. An entry without that pattern makes long.Parse throw, and that entry is
        // dropped.
        var regex = new Regex(@"Timestamp: (\d+)");
        _log = _log.Where(x =>
        {
            try
            {
                var ts = regex.Match(x).Groups[1].Value;
                var date = DateTimeExtensions.FromUnixTimeStampSeconds(long.Parse(ts));
                var week = DateTime.Now - TimeSpan.FromDays(7);
                return date >= week;
            }
            catch
            {
                return false;
            }
        }).ToList();
        // The delta is stored as text in BalanceInfo.Log, not in BalanceLog.
        _log.Add(delta.ToString());
        Settings.Instance.profile.Analytics.ExtProfile.BalanceInfo.Log = _log;
    }

    /// <summary>
    /// Returns false and records nothing when the fund cannot cover this price. Usage stats,
    /// achievements and events use the full price truncated to int. The balance log, the consume
    /// counters and JAnalytics get only the parts taken from bought balances. The ammount argument
    /// is passed on to the events only.
    /// </summary>
    public bool SpendIt(SpendType spendType, string eventSufix = null, int ammount = 1)
    {
        int spendRealPrem;
        int spendRealComm;
        if (SpendIt(this, out spendRealPrem, out spendRealComm))
        {
            UpdateSpendStats(spendType, (int)this.premium, Settings.Instance.profile.Analytics.ExtProfile.Spend_premium);
            UpdateSpendStats(spendType, (int)this.common, Settings.Instance.profile.Analytics.ExtProfile.Spend_common);
            AllAchievements.OnSpendMoney(this, spendType);

            EmitGSEvents(spendType, eventSufix, (int)this.common, (int)this.premium, ammount);
            if (this.premium > 0)
            {
                var profile = Settings.Instance.profile;
                // -1 means no count is stored yet. The count is then rebuilt from the balance-log
                // entries that spent premium before it is incremented and saved as text.
                var spentTimes = profile.TryGetInfo("SpentPremiumTimes", -1);
                if (spentTimes == -1)
                {
                    var log = Settings.Instance.profile.Analytics.ExtProfile.BalanceLog;
                    if (log != null)
                    {
                        spentTimes = log.Count(x => x.SpentPremium > 0);
                    }
                    else
                    {
                        spentTimes = 0;
                    }
                }
                ++spentTimes;
                profile.SetInfo("SpentPremiumTimes", spentTimes.ToString());
                EmitGSFirstTimeSpentEvents(spentTimes, spendType, (int)this.premium, ammount);
            }

            UpdateBalanceLog(spendType, spendRealComm, spendRealPrem, 0, 0);
            UpdateBalanceInfo(-spendRealComm, -spendRealPrem);
            JAnalytics.OnSpend(spendRealPrem, spendRealComm);

            Settings.Instance.SaveProfile();

            // The response is ignored; the callback does nothing.
            Championship.Instance.BalanceInfo(response => { });
            return true;
        }
        return false;
    }

    private void EmitGSEvents(SpendType spendType, string eventSufix, int common, int premium, int ammount)
    {
        var logDict = new Dictionary<string, string>();

        // Any common price marks the event as soft money, even when premium is also positive. A
        // price with no common part, including an all-zero price, is reported as hard money.
        if (common > 0)
        {
            logDict["type"] = "soft_money";
            logDict["priceSoft"] = common.ToString();
        }
        else
        {
            logDict["type"] = "hard_money";
            logDict["priceHard"] = premium.ToString();
        }

        logDict["ammount"] = ammount.ToString();

        // For example, Car with suffix "shop" gives "Car_shop", and a null or empty suffix gives
        // just "Car".
        var eventKey = !string.IsNullOrEmpty(eventSufix) ? spendType.ToString() + "_" + eventSufix : spendType.ToString();
        GSGroupGameEvents.LogEventRich(eventKey, logDict);
    }

    private void EmitGSFirstTimeSpentEvents(int spentTimes, SpendType spendType, int premium, int ammount)
    {
        // Only the first, second and third premium spends log an event, under keys
        // "SpentPremuim_1" to "SpentPremuim_3".
        if (spentTimes <= 0 || spentTimes > 3)
            return;
        var logDict = new Dictionary<string, string>();

        logDict["type"] = spendType.ToString();
        logDict["ammount"] = ammount.ToString();
        logDict["price"] = premium.ToString();

        var eventKey = "SpentPremuim_" + spentTimes;
        GSGroupGameEvents.LogEventRich(eventKey, logDict);
    }
    #endregion
    #region ADD

    public bool AddIt()
    {
        return AddIt(this);
    }
    #endregion

    /// <summary>
    /// Parts that are not positive are left out, so the result is only one part, both parts joined
    /// by del, or the empty string.
    /// </summary>
    public string ToString(string del = " ", bool sign = true)
    {
        if (this.common > 0 && this.premium > 0)
        {
            return string.Format("{0}{1}{2}", this.ToStringCommon(sign), del, this.ToStringPremium(sign));
        }
        if (this.common > 0)
        {
            return this.ToStringCommon(sign);
        }
        if (this.premium > 0)
        {
            return this.ToStringPremium(sign);
        }
        return string.Empty;
    }
    public string ToStringCommon(bool sign = true)
    {
        return ToStringCommon(this.common, sign);
    }
    public string ToStringPremium(bool sign = true)
    {
        return ToStringPremium(this.premium);
    }

    /// <summary>
    /// C0 with commonFormat rounds to whole units and groups by commas without a symbol. For
    /// example, 1234567.4 gives "$ 1,234,567", and NaN gives "$ 0".
    /// </summary>
    public static string ToStringCommon(double val, bool sign = true)
    {
        var commonSign = sign ? "$ " : string.Empty;
        var commonString = double.IsNaN(val) ? "0" : val.ToString("C0", commonFormat);
        return commonSign + commonString;
    }
    public static string ToStringPremium(double val)
    {
        return val.ToString("C0", premiumFormat);
    }

    /// <summary>
    /// Both formats copy en-US with user overrides off and then blank the currency symbol, so the
    /// C0 format produces grouped digits only.
    /// </summary>
    static Money()
    {
        commonFormat = new CultureInfo("en-US", false).NumberFormat;
        premiumFormat = new CultureInfo("en-US", false).NumberFormat;

        commonFormat.CurrencyDecimalSeparator = ".";
        commonFormat.CurrencyGroupSeparator = ",";
        commonFormat.CurrencySymbol = string.Empty;

        premiumFormat.CurrencyDecimalSeparator = ".";
        premiumFormat.CurrencyGroupSeparator = ",";
        premiumFormat.CurrencySymbol = string.Empty;
    }

    public Money()
    {
    }
    /// <summary>
    /// The whole amount also counts as its in-game part.
    /// </summary>
    public Money(double commonValue, double premiumValue)
    {
        this.common = commonValue;
        this.premium = premiumValue;
        _common_ingame = commonValue;
        _premium_ingame = premiumValue;
    }
    /// <summary>
    /// The totals are the sums of both parts, while the in-game parts are also stored on their own.
    /// </summary>
    public Money(double commonValue, double premiumValue, double commonValue_ingame, double premiumValue_ingame)
    {
        this.common = commonValue + commonValue_ingame;
        this.premium = premiumValue + premiumValue_ingame;
        _premium_ingame = premiumValue_ingame;
        _common_ingame = commonValue_ingame;
    }
    public Money(Money value)
    {
        this.common = value.common;
        this.premium = value.premium;
        _premium_ingame = value._premium_ingame;
        _common_ingame = value._common_ingame;
    }

    /// <summary>
    /// The in-game parts are summed separately, because the two-value constructor would otherwise
    /// set them equal to the totals.
    /// </summary>
    public static Money operator +(Money m1, Money m2)
    {
        return new Money(m1.common + m2.common, m1.premium + m2.premium)
        {
            _common_ingame = m1.common_ingame_part + m2.common_ingame_part,
            _premium_ingame = m1.premium_ingame_part + m2.premium_ingame_part
        };
    }
    /// <summary>
    /// Both currencies must satisfy the comparison, so amounts like (10, 0) and (0, 5) are neither
    /// &gt;= nor &lt;= each other.
    /// </summary>
    public static bool operator >=(Money m1, Money m2)
    {
        return m1.common >= m2.common && m1.premium >= m2.premium;
    }
    public static bool operator <=(Money m1, Money m2)
    {
        return m1.common <= m2.common && m1.premium <= m2.premium;
    }
    /// <summary>
    /// Totals and in-game parts are scaled by the same factor, and the float overload widens to
    /// this one.
    /// </summary>
    public static Money operator *(Money m1, double mul)
    {
        return new Money(m1.common * mul, m1.premium * mul)
        {
            _common_ingame = m1.common_ingame_part * mul,
            _premium_ingame = m1.premium_ingame_part * mul
        };
    }

    public static Money operator *(Money m1, float mul)
    {
        return (m1 * ((double)mul));
    }

    public static bool CanIbuyIt(Money price)
    {
        var fund = Settings.Instance.fund;
        return fund.common >= price.common && fund.premium >= price.premium;
    }

    #region private

    /// <summary>
    /// Both amounts are truncated to int before spending, so fractions are never taken. Premium is
    /// taken before common, and the fund is refreshed afterwards.
    /// </summary>
    private static bool SpendIt(Money price, out int spendRealPrem, out int spendRealComm)
    {
        if (!CanIbuyIt(price))
        {
            spendRealPrem = 0;
            spendRealComm = 0;
            return false;
        }

        spendRealPrem = spendIt((int)price.premium, "currency_premium10_bought", "currency_premium10");
        spendRealComm = spendIt((int)price.common, "currency_common_bought", "currency_common");

        Settings.Instance.UpdateAndGetFund();

        return true;
    }

    /// <summary>
    /// Takes as much as the bought balance allows and the rest from the in-game item, then returns
    /// the bought share. For example, toSpend 100 with a bought balance of 30 takes 30 bought and
    /// 70 in-game and returns 30. When toSpend is zero or less, nothing is touched and 0 is
    /// returned.
    /// </summary>
    private static int spendIt(int toSpend, string bought_key, string ingame_key)
    {
        int spendRealMoney = 0;
        if(toSpend>0)
        {
            var _buy = (VirtualCurrency)StoreInfo.GetItemByItemId(bought_key);
            var _buyBalance = _buy.GetBalance();
            spendRealMoney = Mathf.Min( _buyBalance ,toSpend );
            if (spendRealMoney>0)
            {
                _buy.Take(spendRealMoney, false);
            }
            var _ingame = (VirtualCurrency)StoreInfo.GetItemByItemId(ingame_key);
            if (spendRealMoney < toSpend)
            {
                _ingame.Take(toSpend-spendRealMoney, false);
            }
        }
        return spendRealMoney;
    }

    #endregion

    /// <summary>
    /// Grants go only to the in-game items and never to the bought ones, are logged under
    /// SpendType.Unknown, and always return true.
    /// </summary>
    public static bool AddIt(Money price)
    {
        var _backpack_premium = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_premium10");
        var _backpack_common = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_common");

        _backpack_premium.Give((int)price.premium, false);
        _backpack_common.Give((int)price.common, false);

        Settings.Instance.profile.Analytics.ExtProfile.Total_premium.Received += (int)price.premium;
        Settings.Instance.profile.Analytics.ExtProfile.Total_common.Received += (int)price.common;

        UpdateBalanceLog(SpendType.Unknown, 0, 0, (int)price.common, (int)price.premium);
        UpdateBalanceInfo((int)price.common, (int)price.premium);

        Settings.Instance.UpdateAndGetFund();
        Settings.Instance.SaveProfile();

        Championship.Instance.BalanceInfo(response => { });
        return true;
    }

    /// <summary>
    /// Sets all four balances directly, skipping the spend stats and the balance logs.
    /// </summary>
    public static bool ResetBalance(int premium_bought, int premium_ingame, int common_bought, int common_ingame)
    {
        var _buy_premium = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_premium10_bought");
        var _buy_common = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_common_bought");
        var _backpack_premium = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_premium10");
        var _backpack_common = (VirtualCurrency)StoreInfo.GetItemByItemId("currency_common");

        _buy_premium.ResetBalance(premium_bought, false);
        _buy_common.ResetBalance(common_bought, false);
        _backpack_premium.ResetBalance(premium_ingame, false);
        _backpack_common.ResetBalance(common_ingame, false);

        Settings.Instance.UpdateAndGetFund();
        Settings.Instance.SaveProfile();

        return true;
    }

    #region Static Members

    /// <summary>
    /// A purchase copies BeforePurchase into its JustPurchased flag and clears it. For example, if
    /// BeforePurchase is true when premium is bought, the next premium spend reports the
    /// after-purchase gold events.
    /// </summary>
    public static bool BeforePurchase { get; set; }
    public static bool PremiumJustPurchased { get; private set; }
    public static bool CommonJustPurchased { get; private set; }

    public static void OnPremiumPurchase(int amount)
    {
        Settings.Instance.profile.Analytics.ExtProfile.Total_premium.Bought += amount;
        PremiumJustPurchased = BeforePurchase;
        BeforePurchase = false;
    }
    public static void OnCommonPurchase(int amount)
    {
        Settings.Instance.profile.Analytics.ExtProfile.Total_common.Bought += amount;
        CommonJustPurchased = BeforePurchase;
        BeforePurchase = false;
    }
    #endregion

}
