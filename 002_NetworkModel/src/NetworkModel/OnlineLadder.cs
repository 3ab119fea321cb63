/*
 * Holds five optional ladder values and moves them to and from a Thrift protocol stream. Each
 * property setter raises a matching flag in __isset. Write emits only flagged fields, and for the
 * two nested structs only non-null ones. Read assigns through the same setters, so a decoded
 * object writes back exactly the fields it received. Read and Write must agree on field IDs 1 to 5
 * and their wire types, and ProgressEvents carries an instance of this class as its field 17.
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
    /// Ladder state: the selected game, the server day start and the daily reward.
    /// </summary>
    [Serializable]
    public class OnlineLadder : TBase
    {
        /// <summary>
        /// Backing fields hold values only; whether each one counts as present is tracked
        /// separately in __isset, so a zero or null here is not the same as unset.
        /// </summary>
        private SelectedGame _selected;
        private long _dayStarted;
        private VisualTimer _timer;
        private int _possibleDailyReward;
        private long _dailyRewardTimeProcessed;

        public SelectedGame Selected
        {
            get
            {
                return _selected;
            }
            set
            {
                // The flag is raised on any assignment, even of null or of the current value, so
                // the field counts as present from then on; Write still leaves out a flagged null
                // struct.
                __isset.selected = true;
                this._selected = value;
            }
        }

        public long DayStarted
        {
            get
            {
                return _dayStarted;
            }
            set
            {
                // Assigning 0 still marks the field set, so Write sends an explicit 0 rather than
                // omitting field 2.
                __isset.dayStarted = true;
                this._dayStarted = value;
            }
        }

        public VisualTimer Timer
        {
            get
            {
                return _timer;
            }
            set
            {
                // As with Selected, a null assignment flags the field, but Write and ToString both
                // skip it because they also test for null.
                __isset.timer = true;
                this._timer = value;
            }
        }

        public int PossibleDailyReward
        {
            get
            {
                return _possibleDailyReward;
            }
            set
            {
                __isset.possibleDailyReward = true;
                this._possibleDailyReward = value;
            }
        }

        public long DailyRewardTimeProcessed
        {
            get
            {
                return _dailyRewardTimeProcessed;
            }
            set
            {
                __isset.dailyRewardTimeProcessed = true;
                this._dailyRewardTimeProcessed = value;
            }
        }

        /// <summary>
        /// Per-field presence flags are public so callers can test or clear them directly; clearing
        /// a flag makes Write and ToString ignore that field while its stored value stays in place.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool selected;
            public bool dayStarted;
            public bool timer;
            public bool possibleDailyReward;
            public bool dailyRewardTimeProcessed;
        }

        public OnlineLadder() {
        }

        /// <summary>
        /// Reads fields until the Stop marker and dispatches on the field ID. A field with an
        /// unknown ID or an unexpected wire type is skipped, so its property and flag stay as they
        /// were. Nothing is cleared first, so reading into a used object keeps any values the
        /// stream does not carry.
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
                        // Decodes into a fresh SelectedGame that replaces any earlier one; the
                        // setter flags the field before the nested Read consumes the inner struct.
                        if (field.Type == TType.Struct) {
                            Selected = new SelectedGame();
                            Selected.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        // For example, if field 2 arrives typed as I32 instead of I64, the whole
                        // value is skipped, and DayStarted keeps its previous value and flag.
                        if (field.Type == TType.I64) {
                            DayStarted = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Struct) {
                            Timer = new VisualTimer();
                            Timer.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            PossibleDailyReward = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I64) {
                            DailyRewardTimeProcessed = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                // ReadFieldEnd pairs with every ReadFieldBegin, including after a skipped field,
                // so the protocol's field state stays in step.
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Writes only flagged fields in ID order, then a field-stop marker, which is what ends the
        /// loop in Read. A single TField value is refilled for each field written.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("OnlineLadder");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Both the flag and a non-null value are needed here, because a flagged null has no
            // nested struct to write, so field 1 is omitted.
            if (Selected != null && __isset.selected) {
                field.Name = "selected";
                field.Type = TType.Struct;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                Selected.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (__isset.dayStarted) {
                field.Name = "dayStarted";
                field.Type = TType.I64;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(DayStarted);
                oprot.WriteFieldEnd();
            }
            if (Timer != null && __isset.timer) {
                field.Name = "timer";
                field.Type = TType.Struct;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                Timer.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (__isset.possibleDailyReward) {
                field.Name = "possibleDailyReward";
                field.Type = TType.I32;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(PossibleDailyReward);
                oprot.WriteFieldEnd();
            }
            if (__isset.dailyRewardTimeProcessed) {
                field.Name = "dailyRewardTimeProcessed";
                field.Type = TType.I64;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(DailyRewardTimeProcessed);
                oprot.WriteFieldEnd();
            }
            // The stop marker must come before WriteStructEnd; without it, a reader would keep
            // treating the bytes that follow as field headers.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Builds a debug string that names only the fields Write would send, using the same flag
        /// and null tests.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("OnlineLadder(");
            if (Selected != null && __isset.selected) {
                __sb.Append(", Selected: ");
                __sb.Append(Selected== null ? "<null>" : Selected.ToString());
            }
            if (__isset.dayStarted) {
                __sb.Append(", DayStarted: ");
                __sb.Append(DayStarted);
            }
            if (Timer != null && __isset.timer) {
                __sb.Append(", Timer: ");
                __sb.Append(Timer== null ? "<null>" : Timer.ToString());
            }
            if (__isset.possibleDailyReward) {
                __sb.Append(", PossibleDailyReward: ");
                __sb.Append(PossibleDailyReward);
            }
            if (__isset.dailyRewardTimeProcessed) {
                __sb.Append(", DailyRewardTimeProcessed: ");
                __sb.Append(DailyRewardTimeProcessed);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
