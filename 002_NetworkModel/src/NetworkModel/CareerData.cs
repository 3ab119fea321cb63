/*
 * Carries career progress in the profile and serializes it with the Thrift protocol as a struct of
 * eleven numbered fields. The fields mix scalars, a string list, a string-to-int map, nested
 * structs and a list of structs. Property setters raise the matching __isset flag, and Write and
 * ToString emit only flagged fields; reference-typed fields must also be non-null. Read dispatches
 * each incoming field by ID and builds fresh collections or nested objects for composite fields.
 * Nested structs are handed to their own Read and Write, so one CareerData encodes its whole
 * subtree.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
    /// <summary>
    /// Career progress: fame, chapters, shown tips, daily quests, rate-us counters and best times.
    /// </summary>
    [Serializable]
    public class CareerData : TBase
    {
        /// <summary>
        /// The only floating-point field, sent as a Thrift double with ID 1.
        /// </summary>
        private double _fame;
        /// <summary>
        /// Ordered list; Read appends strings in wire order, so duplicates and order survive a
        /// round trip.
        /// </summary>
        private List<string> _tipsShowed;
        /// <summary>
        /// Together with the next two fields, a nested object owned by this instance once Read
        /// creates it; its contents are encoded by its own Write, not here.
        /// </summary>
        private AchievementData _achievementData;
        private CurrentChapter _currentChapter;
        private DailyQuestData _dailyQuest;
        private bool _gameWasRated;
        private int _rateUsWinCounter;
        private int _rateUsPopupCounter;
        /// <summary>
        /// Kept as an opaque string; nothing here parses or checks it.
        /// </summary>
        private string _rateUsTimestamp;
        /// <summary>
        /// Maps a string key to an int. Read replaces the whole dictionary, and a key repeated in
        /// the input keeps its last value.
        /// </summary>
        private Dictionary<string, int> _streetRaceStages;
        /// <summary>
        /// List of TimeStat structs, each read into a new TimeStat in wire order.
        /// </summary>
        private List<TimeStat> _timeStats;

        public double Fame
        {
            get
            {
                return _fame;
            }
            set
            {
                // Every setter raises its flag before storing, so even assigning the current or
                // default value marks the field for Write.
                __isset.fame = true;
                this._fame = value;
            }
        }

        public List<string> TipsShowed
        {
            get
            {
                return _tipsShowed;
            }
            set
            {
                __isset.tipsShowed = true;
                this._tipsShowed = value;
            }
        }

        public AchievementData AchievementData
        {
            get
            {
                return _achievementData;
            }
            set
            {
                __isset.achievementData = true;
                this._achievementData = value;
            }
        }

        public CurrentChapter CurrentChapter
        {
            get
            {
                return _currentChapter;
            }
            set
            {
                __isset.currentChapter = true;
                this._currentChapter = value;
            }
        }

        public DailyQuestData DailyQuest
        {
            get
            {
                return _dailyQuest;
            }
            set
            {
                __isset.dailyQuest = true;
                this._dailyQuest = value;
            }
        }

        public bool GameWasRated
        {
            get
            {
                return _gameWasRated;
            }
            set
            {
                __isset.gameWasRated = true;
                this._gameWasRated = value;
            }
        }

        public int RateUsWinCounter
        {
            get
            {
                return _rateUsWinCounter;
            }
            set
            {
                __isset.rateUsWinCounter = true;
                this._rateUsWinCounter = value;
            }
        }

        public int RateUsPopupCounter
        {
            get
            {
                return _rateUsPopupCounter;
            }
            set
            {
                __isset.rateUsPopupCounter = true;
                this._rateUsPopupCounter = value;
            }
        }

        public string RateUsTimestamp
        {
            get
            {
                return _rateUsTimestamp;
            }
            set
            {
                __isset.rateUsTimestamp = true;
                this._rateUsTimestamp = value;
            }
        }

        public Dictionary<string, int> StreetRaceStages
        {
            get
            {
                return _streetRaceStages;
            }
            set
            {
                __isset.streetRaceStages = true;
                this._streetRaceStages = value;
            }
        }

        public List<TimeStat> TimeStats
        {
            get
            {
                return _timeStats;
            }
            set
            {
                __isset.timeStats = true;
                this._timeStats = value;
            }
        }

        /// <summary>
        /// Decides what Write and ToString include. The value-typed fields (fame, gameWasRated and
        /// the two counters) are written whenever flagged, even when zero or false.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool fame;
            public bool tipsShowed;
            public bool achievementData;
            public bool currentChapter;
            public bool dailyQuest;
            public bool gameWasRated;
            public bool rateUsWinCounter;
            public bool rateUsPopupCounter;
            public bool rateUsTimestamp;
            public bool streetRaceStages;
            public bool timeStats;
        }

        /// <summary>
        /// A new instance has every flag false, so writing it produces an empty struct holding only
        /// the Stop marker.
        /// </summary>
        public CareerData() {
        }

        /// <summary>
        /// Fields may arrive in any order or be missing. A missing field keeps its previous value
        /// and flag, so reading into a reused instance can mix old and new data.
        /// </summary>
        public void Read (TProtocol iprot)
        {
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        // For every ID the wire type must match the expected one; otherwise the
                        // value is skipped and the property and its flag are left untouched.
                        if (field.Type == TType.Double) {
                            Fame = iprot.ReadDouble();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                // Allocated before the element count is read, so an input list of
                                // zero elements still yields an empty, flagged list rather than
                                // null.
                                TipsShowed = new List<string>();
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    string _elem2;
                                    _elem2 = iprot.ReadString();
                                    TipsShowed.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Struct) {
                            // A new AchievementData replaces any previous one before its Read
                            // consumes the nested struct, so no old nested values carry over; the
                            // next two cases work the same way.
                            AchievementData = new AchievementData();
                            AchievementData.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Struct) {
                            CurrentChapter = new CurrentChapter();
                            CurrentChapter.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.Struct) {
                            DailyQuest = new DailyQuestData();
                            DailyQuest.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Bool) {
                            GameWasRated = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.I32) {
                            RateUsWinCounter = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.I32) {
                            RateUsPopupCounter = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 9:
                        if (field.Type == TType.String) {
                            RateUsTimestamp = iprot.ReadString();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 10:
                        if (field.Type == TType.Map) {
                            {
                                // Each entry is a string key followed by an I32 value; the entries
                                // ("a", 1) then ("a", 2) leave the single key "a" with the value
                                // 2.
                                StreetRaceStages = new Dictionary<string, int>();
                                TMap _map3 = iprot.ReadMapBegin();
                                for( int _i4 = 0; _i4 < _map3.Count; ++_i4)
                                {
                                    string _key5;
                                    int _val6;
                                    _key5 = iprot.ReadString();
                                    _val6 = iprot.ReadI32();
                                    StreetRaceStages[_key5] = _val6;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 11:
                        if (field.Type == TType.List) {
                            {
                                TimeStats = new List<TimeStat>();
                                TList _list7 = iprot.ReadListBegin();
                                for( int _i8 = 0; _i8 < _list7.Count; ++_i8)
                                {
                                    TimeStat _elem9;
                                    // Each TimeStat is created fresh and fills itself from the
                                    // stream, so the list order matches the input order.
                                    _elem9 = new TimeStat();
                                    _elem9.Read(iprot);
                                    TimeStats.Add(_elem9);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown IDs are skipped with TProtocolUtil, so input with extra fields can
                    // still be read.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                // Paired with ReadFieldBegin for every non-Stop field, including the skipped ones.
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Writes fields in ascending ID order, 1 to 11, reusing one TField whose Name, Type and ID
        /// are reset for each.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("CareerData");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            if (__isset.fame) {
                field.Name = "fame";
                field.Type = TType.Double;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteDouble(Fame);
                oprot.WriteFieldEnd();
            }
            // Reference-typed fields need both a non-null value and the flag. A list set to null
            // is flagged but omitted, so a reader sees the field as absent and keeps its own prior
            // value.
            if (TipsShowed != null && __isset.tipsShowed) {
                field.Name = "tipsShowed";
                field.Type = TType.List;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                {
                    // The list header gives the element type and a count taken from
                    // TipsShowed.Count, which must match the strings written after it.
                    oprot.WriteListBegin(new TList(TType.String, TipsShowed.Count));
                    foreach (string _iter10 in TipsShowed)
                    {
                        oprot.WriteString(_iter10);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // A nested struct goes out as a field of type Struct whose body comes entirely from
            // the child's own Write.
            if (AchievementData != null && __isset.achievementData) {
                field.Name = "achievementData";
                field.Type = TType.Struct;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                AchievementData.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (CurrentChapter != null && __isset.currentChapter) {
                field.Name = "currentChapter";
                field.Type = TType.Struct;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                CurrentChapter.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (DailyQuest != null && __isset.dailyQuest) {
                field.Name = "dailyQuest";
                field.Type = TType.Struct;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                DailyQuest.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (__isset.gameWasRated) {
                field.Name = "gameWasRated";
                field.Type = TType.Bool;
                field.ID = 6;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(GameWasRated);
                oprot.WriteFieldEnd();
            }
            if (__isset.rateUsWinCounter) {
                field.Name = "rateUsWinCounter";
                field.Type = TType.I32;
                field.ID = 7;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(RateUsWinCounter);
                oprot.WriteFieldEnd();
            }
            if (__isset.rateUsPopupCounter) {
                field.Name = "rateUsPopupCounter";
                field.Type = TType.I32;
                field.ID = 8;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(RateUsPopupCounter);
                oprot.WriteFieldEnd();
            }
            // A null timestamp is omitted even when flagged; an empty string is still written.
            if (RateUsTimestamp != null && __isset.rateUsTimestamp) {
                field.Name = "rateUsTimestamp";
                field.Type = TType.String;
                field.ID = 9;
                oprot.WriteFieldBegin(field);
                oprot.WriteString(RateUsTimestamp);
                oprot.WriteFieldEnd();
            }
            if (StreetRaceStages != null && __isset.streetRaceStages) {
                field.Name = "streetRaceStages";
                field.Type = TType.Map;
                field.ID = 10;
                oprot.WriteFieldBegin(field);
                {
                    // The map header declares String keys and I32 values with the entry count;
                    // entries follow in the dictionary's enumeration order.
                    oprot.WriteMapBegin(new TMap(TType.String, TType.I32, StreetRaceStages.Count));
                    foreach (string _iter11 in StreetRaceStages.Keys)
                    {
                        oprot.WriteString(_iter11);
                        oprot.WriteI32(StreetRaceStages[_iter11]);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (TimeStats != null && __isset.timeStats) {
                field.Name = "timeStats";
                field.Type = TType.List;
                field.ID = 11;
                oprot.WriteFieldBegin(field);
                {
                    // Declares Struct elements with their count, so a reader that does not know
                    // this field can still skip the whole list by type.
                    oprot.WriteListBegin(new TList(TType.Struct, TimeStats.Count));
                    foreach (TimeStat _iter12 in TimeStats)
                    {
                        _iter12.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // The Stop marker closes the struct, and Read's loop ends on it.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            // Lists only flagged fields, each prefixed by a comma; with only GameWasRated set to
            // true it gives "CareerData(, GameWasRated: True)".
            StringBuilder __sb = new StringBuilder("CareerData(");
            if (__isset.fame) {
                __sb.Append(", Fame: ");
                __sb.Append(Fame);
            }
            if (TipsShowed != null && __isset.tipsShowed) {
                __sb.Append(", TipsShowed: ");
                __sb.Append(TipsShowed);
            }
            if (AchievementData != null && __isset.achievementData) {
                __sb.Append(", AchievementData: ");
                __sb.Append(AchievementData== null ? "<null>" : AchievementData.ToString());
            }
            if (CurrentChapter != null && __isset.currentChapter) {
                __sb.Append(", CurrentChapter: ");
                __sb.Append(CurrentChapter== null ? "<null>" : CurrentChapter.ToString());
            }
            if (DailyQuest != null && __isset.dailyQuest) {
                __sb.Append(", DailyQuest: ");
                __sb.Append(DailyQuest== null ? "<null>" : DailyQuest.ToString());
            }
            if (__isset.gameWasRated) {
                __sb.Append(", GameWasRated: ");
                __sb.Append(GameWasRated);
            }
            if (__isset.rateUsWinCounter) {
                __sb.Append(", RateUsWinCounter: ");
                __sb.Append(RateUsWinCounter);
            }
            if (__isset.rateUsPopupCounter) {
                __sb.Append(", RateUsPopupCounter: ");
                __sb.Append(RateUsPopupCounter);
            }
            if (RateUsTimestamp != null && __isset.rateUsTimestamp) {
                __sb.Append(", RateUsTimestamp: ");
                __sb.Append(RateUsTimestamp);
            }
            if (StreetRaceStages != null && __isset.streetRaceStages) {
                __sb.Append(", StreetRaceStages: ");
                // Collections are appended as objects, which prints their type name rather than
                // their contents; nested structs use their own ToString instead.
                __sb.Append(StreetRaceStages);
            }
            if (TimeStats != null && __isset.timeStats) {
                __sb.Append(", TimeStats: ");
                __sb.Append(TimeStats);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
