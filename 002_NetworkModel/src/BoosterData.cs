using System;
using System.Collections.Generic;
using NetworkModel;
using UnityEngine;

/// <summary>
/// Underground tournament boosters: the catalogue (price, duration, uses and effect, from the
/// "BoosterData" table of the upgrade data, rows named by Type) and the boosters a driver holds.
/// </summary>
public static class BoosterData
{
    /// <summary>Numbered as the server's BoosterType and GameEvents.BoosterExpireEvent.</summary>
    public enum Type
    {
        Nitromethane = 0,
        ImprovedNitroSystem = 1,
        StartInsurance = 2,
        Restart = 3,
        VPBooster = 4,
    }

    public const int TypeCount = 5;

    static float TableValue(Type type, string column)
    {
        UpgradeData2.CheckLoaded();
        var table = UpgradeData2.boosterData;
        var row = type.ToString();
        return table != null && table.HasRow(row) && table.HasColumn(column) ? table.GetValue(row, column) : 0f;
    }

    /// <summary>The current tournament's price for the booster, or the catalogue price.</summary>
    public static Money GetBoosterPrice(Type type)
    {
        if (Tournament.current != null && Tournament.current.tournamentData != null)
        {
            var price = Tournament.current.tournamentData.GetBoosterPrice(type);
            if (price != null)
                return price;
        }
        return new Money(TableValue(type, "CommonPrice"), TableValue(type, "PremiumPrice"));
    }

    /// <summary>Seconds a bought booster lasts.</summary>
    public static float GetBoosterDuration(Type type)
    {
        return TableValue(type, "Duration");
    }

    /// <summary>Uses a bought booster gives.</summary>
    public static int GetBoosterAmount(Type type)
    {
        return (int)TableValue(type, "Amount");
    }

    /// <summary>The boosters behind a boosted time slot (used for ratings and fake opponents).</summary>
    public static void Add(Settings.TimeType timeType, BoostersContainer boosters)
    {
        if (timeType == Settings.TimeType.BoostFuel || timeType == Settings.TimeType.BoostFuelNitro)
            boosters.Add(Type.Nitromethane, 0f);
        if (timeType == Settings.TimeType.BoostNitro || timeType == Settings.TimeType.BoostFuelNitro)
            boosters.Add(Type.ImprovedNitroSystem, 0f);
    }

    /// <summary>
    /// Nitromethane raises the engine's torque and the improved nitro system the nitro torque, each
    /// by its table effect (0.1 = +10%).
    /// </summary>
    public static UpgradeData2.Result ApplyBoosters(BoostersContainer boosters, UpgradeData2.Result result)
    {
        var samples = result.carDescr.engine.torqueCurveSamples;
        bool sharedNitro = ReferenceEquals(result.nitroTorque, samples);
        if (boosters.Contains(Type.Nitromethane))
        {
            float k = 1f + TableValue(Type.Nitromethane, "Effect");
            for (int i = 0; i < samples.Length; i++)
                samples[i].torque *= k;
            if (!sharedNitro && result.nitroTorque != null)
                for (int i = 0; i < result.nitroTorque.Length; i++)
                    result.nitroTorque[i].torque *= k;
        }
        if (boosters.Contains(Type.ImprovedNitroSystem) && !sharedNitro && result.nitroTorque != null)
        {
            float k = 1f + TableValue(Type.ImprovedNitroSystem, "Effect");
            for (int i = 0; i < result.nitroTorque.Length; i++)
                result.nitroTorque[i].torque *= k;
        }
        return result;
    }

    /// <summary>
    /// Boosters held: a booster is timed (runs duration seconds from its start), has a number of
    /// uses, is bought for the next round only, or simply present (opponents, simulations).
    /// </summary>
    public class BoostersContainer
    {
        class Item
        {
            public int items;
            public float duration;
            public float timeLeft;
            public long startTicks;
            public bool round;
            public int racesNum;
            public int usagesNum;

            public bool timed { get { return duration > 0f; } }

            public Item Copy()
            {
                return (Item)MemberwiseClone();
            }
        }

        readonly Dictionary<Type, Item> items = new Dictionary<Type, Item>();

        public BoostersContainer()
        {
        }

        public BoostersContainer(BoostersContainer other)
        {
            if (other != null)
                foreach (var kv in other.items)
                    items[kv.Key] = kv.Value.Copy();
        }

        public static BoostersContainer FromSimple(List<int> types)
        {
            var c = new BoostersContainer();
            if (types != null)
                foreach (var t in types)
                    c.Add((Type)t, 0f);
            return c;
        }

        public List<int> AsSimple()
        {
            var list = new List<int>();
            foreach (var t in Owned())
                list.Add((int)t);
            return list;
        }

        /// <summary>Adds a booster: timed when duration is positive, with amount uses, started at startTicks (UTC).</summary>
        public void Add(Type type, float duration, int amount = 0, long startTicks = 0)
        {
            Item item;
            if (!items.TryGetValue(type, out item) || (item.timed && Expired(item)))
                items[type] = item = new Item();
            item.items += amount;
            if (duration > 0f)
            {
                item.duration = duration;
                item.timeLeft = duration;
                item.startTicks = startTicks > 0 ? startTicks : DateTime.UtcNow.Ticks;
            }
        }

        /// <summary>A timed booster read back from the profile, with its remaining time.</summary>
        public void RestoreTimed(Type type, float duration, float timeLeft, long startTicks, int racesNum, int usagesNum)
        {
            items[type] = new Item
            {
                duration = duration,
                timeLeft = Mathf.Max(0f, timeLeft),
                startTicks = startTicks,
                racesNum = racesNum,
                usagesNum = usagesNum,
            };
        }

        /// <summary>A booster for the next round only.</summary>
        public void AddRound(Type type)
        {
            Item item;
            if (!items.TryGetValue(type, out item))
                items[type] = item = new Item();
            item.round = true;
        }

        static float Left(Item item)
        {
            if (!item.timed)
                return 0f;
            float elapsed = (float)TimeSpan.FromTicks(DateTime.UtcNow.Ticks - item.startTicks).TotalSeconds;
            return Mathf.Max(0f, Mathf.Min(item.duration - elapsed, item.timeLeft));
        }

        static bool Expired(Item item)
        {
            return item.timed && Left(item) <= 0f && !item.round && item.items <= 0;
        }

        public bool Contains(Type type)
        {
            Item item;
            return items.TryGetValue(type, out item) && !Expired(item);
        }

        public int Amount(Type type)
        {
            Item item;
            return items.TryGetValue(type, out item) ? item.items : 0;
        }

        public float TimeLeft(Type type)
        {
            Item item;
            return items.TryGetValue(type, out item) ? Left(item) : 0f;
        }

        /// <summary>True (once) when a timed booster has run out; it is then dropped.</summary>
        public bool CheckForExpire(Type type)
        {
            Item item;
            if (!items.TryGetValue(type, out item) || !Expired(item))
                return false;
            items.Remove(type);
            return true;
        }

        /// <summary>Uses the booster once: a use is taken if it has uses; a round booster is spent.</summary>
        public bool Consume(Type type)
        {
            Item item;
            if (!items.TryGetValue(type, out item) || Expired(item))
                return false;
            item.usagesNum++;
            if (item.items > 0)
                item.items--;
            else if (item.round)
                item.round = false;
            if (!item.timed && !item.round && item.items <= 0 && item.usagesNum > 0)
                items.Remove(type);
            return true;
        }

        /// <summary>Counts a race for every booster in effect as the round starts.</summary>
        public void SetupRound()
        {
            foreach (var item in items.Values)
                if (!Expired(item))
                    item.racesNum++;
        }

        /// <summary>Drops the boosters bought for the round that just ended.</summary>
        public void ResetRound()
        {
            var ended = new List<Type>();
            foreach (var kv in items)
            {
                kv.Value.round = false;
                if (!kv.Value.timed && kv.Value.items <= 0 && kv.Value.racesNum > 0)
                    ended.Add(kv.Key);
            }
            foreach (var t in ended)
                items.Remove(t);
        }

        /// <summary>The boosters in effect.</summary>
        public List<Type> Owned()
        {
            var list = new List<Type>();
            for (var t = Type.Nitromethane; (int)t < TypeCount; t++)
                if (Contains(t))
                    list.Add(t);
            return list;
        }

        /// <summary>The boosters as the profile keeps them; round boosters only with withRound.</summary>
        public List<BoosterInfo> AsNetwork(bool withRound = true)
        {
            var list = new List<BoosterInfo>();
            foreach (var kv in items)
            {
                var item = kv.Value;
                if (Expired(item) || (!withRound && item.round && !item.timed && item.items <= 0))
                    continue;
                var info = new BoosterInfo((int)kv.Key, item.items, Left(item), item.startTicks, item.duration);
                info.Owned = item.round && withRound;
                info.RacesNum = item.racesNum;
                info.UsagesNum = item.usagesNum;
                list.Add(info);
            }
            return list;
        }

        public string AsString()
        {
            return string.Join(",", Owned().ConvertAll(t => t.ToString()).ToArray());
        }
    }
}
