/*
 * Holds one level's result record and moves it over a Thrift protocol: a required name and won
 * flag, plus six optional stats (win and loss counts, time, reaction, a 64-bit date and money
 * spent). Required fields 1 and 2 are always written and must arrive for Read to succeed. Fields
 * 3–8 are written only when their __isset flag is on. Every optional setter raises its flag, and
 * Read assigns through those setters, so a record that is read and written again keeps exactly the
 * optional fields it arrived with.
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
    /// Results of one level, keyed by level name in Profile.Stats.
    /// </summary>
    [Serializable]
    public class LevelStats : TBase
    {
        /// <summary>
        /// Backing values for optional fields 3–8. They are reached through properties so that
        /// every assignment marks presence.
        /// </summary>
        private int _winCount;
        private int _loseCount;
        private double _time;
        private double _reaction;
        private long _lastDate;
        private double _moneySpended;

        public string LevelName { get; set; }

        /// <summary>
        /// Required field 2. False is a valid value and is always sent.
        /// </summary>
        public bool IsWon { get; set; }

        public int WinCount
        {
            get
            {
                return _winCount;
            }
            set
            {
                // Assigning WinCount = 0 still raises the flag, so field 3 goes out as 0. Only a
                // count that is never assigned stays off the wire.
                __isset.winCount = true;
                this._winCount = value;
            }
        }

        public int LoseCount
        {
            get
            {
                return _loseCount;
            }
            set
            {
                __isset.loseCount = true;
                this._loseCount = value;
            }
        }

        public double Time
        {
            get
            {
                return _time;
            }
            set
            {
                __isset.time = true;
                this._time = value;
            }
        }

        public double Reaction
        {
            get
            {
                return _reaction;
            }
            set
            {
                __isset.reaction = true;
                this._reaction = value;
            }
        }

        public long LastDate
        {
            get
            {
                return _lastDate;
            }
            set
            {
                __isset.lastDate = true;
                this._lastDate = value;
            }
        }

        public double MoneySpended
        {
            get
            {
                return _moneySpended;
            }
            set
            {
                __isset.moneySpended = true;
                this._moneySpended = value;
            }
        }

        /// <summary>
        /// One flag per optional field, matching field ids 3–8 in order. Nothing in this type
        /// clears them once raised.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool winCount;
            public bool loseCount;
            public bool time;
            public bool reaction;
            public bool lastDate;
            public bool moneySpended;
        }

        public LevelStats() {
        }

        /// <summary>
        /// Sets only the two required fields. The optional stats stay absent until assigned.
        /// </summary>
        public LevelStats(string levelName, bool isWon) : this() {
            this.LevelName = levelName;
            this.IsWon = isWon;
        }

        public void Read (TProtocol iprot)
        {
            // Presence of the required fields is tracked in locals rather than in __isset, since
            // LevelName and IsWon have no flags.
            bool isset_levelName = false;
            bool isset_isWon = false;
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
                        if (field.Type == TType.String) {
                            LevelName = iprot.ReadString();
                            isset_levelName = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        // A wrong wire type for field 2 is skipped, which leaves isset_isWon false
                        // and fails the read at the end.
                        if (field.Type == TType.Bool) {
                            IsWon = iprot.ReadBool();
                            isset_isWon = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Optional fields are not checked after the loop. If one is absent, its
                    // property and flag keep whatever this object held before.
                    case 3:
                        if (field.Type == TType.I32) {
                            WinCount = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            LoseCount = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.Double) {
                            Time = iprot.ReadDouble();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Double) {
                            Reaction = iprot.ReadDouble();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.I64) {
                            LastDate = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.Double) {
                            MoneySpended = iprot.ReadDouble();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // Example: a struct carrying only fields 1 and 3 passes these checks, while one
            // carrying only field 1 throws INVALID_DATA.
            if (!isset_levelName)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_isWon)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("LevelStats");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "levelName";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            // LevelName is written without a null check and must be set before Write.
            oprot.WriteString(LevelName);
            oprot.WriteFieldEnd();
            field.Name = "isWon";
            field.Type = TType.Bool;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(IsWon);
            oprot.WriteFieldEnd();
            // Optional fields are emitted in id order. Read matches by id through its switch, so
            // it does not depend on that order.
            if (__isset.winCount) {
                field.Name = "winCount";
                field.Type = TType.I32;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(WinCount);
                oprot.WriteFieldEnd();
            }
            if (__isset.loseCount) {
                field.Name = "loseCount";
                field.Type = TType.I32;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(LoseCount);
                oprot.WriteFieldEnd();
            }
            if (__isset.time) {
                field.Name = "time";
                field.Type = TType.Double;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                oprot.WriteDouble(Time);
                oprot.WriteFieldEnd();
            }
            if (__isset.reaction) {
                field.Name = "reaction";
                field.Type = TType.Double;
                field.ID = 6;
                oprot.WriteFieldBegin(field);
                oprot.WriteDouble(Reaction);
                oprot.WriteFieldEnd();
            }
            // LastDate goes out as a raw 64-bit number; this type applies no date conversion.
            if (__isset.lastDate) {
                field.Name = "lastDate";
                field.Type = TType.I64;
                field.ID = 7;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(LastDate);
                oprot.WriteFieldEnd();
            }
            if (__isset.moneySpended) {
                field.Name = "moneySpended";
                field.Type = TType.Double;
                field.ID = 8;
                oprot.WriteFieldBegin(field);
                oprot.WriteDouble(MoneySpended);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("LevelStats(");
            __sb.Append(", LevelName: ");
            __sb.Append(LevelName);
            __sb.Append(", IsWon: ");
            __sb.Append(IsWon);
            // Only flagged optional values are printed, so a stat that was never set and one
            // explicitly set to zero produce different text.
            if (__isset.winCount) {
                __sb.Append(", WinCount: ");
                __sb.Append(WinCount);
            }
            if (__isset.loseCount) {
                __sb.Append(", LoseCount: ");
                __sb.Append(LoseCount);
            }
            if (__isset.time) {
                __sb.Append(", Time: ");
                __sb.Append(Time);
            }
            if (__isset.reaction) {
                __sb.Append(", Reaction: ");
                __sb.Append(Reaction);
            }
            if (__isset.lastDate) {
                __sb.Append(", LastDate: ");
                __sb.Append(LastDate);
            }
            if (__isset.moneySpended) {
                __sb.Append(", MoneySpended: ");
                __sb.Append(MoneySpended);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
