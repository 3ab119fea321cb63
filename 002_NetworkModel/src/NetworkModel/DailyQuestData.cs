/*
 * Holds daily quest state: a 64-bit start time, a map of named numeric counters, a map of named
 * reward flags and a crate count, moved over a Thrift protocol under field IDs 1 to 4. Setters
 * raise __isset flags. Write emits the integers when flagged and the maps when flagged and
 * non-null, and Read restores each one through its setter. Counters and GiveReward are separate
 * string-keyed maps, and no code here links a key in one to a key in the other.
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
    /// Daily quest counters and collected rewards since StartQuestsDate (ticks).
    /// </summary>
    [Serializable]
    public class DailyQuestData : TBase
    {
        private long _startQuestsDate;
        /// <summary>
        /// Counter values are doubles, so fractional progress survives a round trip unchanged.
        /// </summary>
        private Dictionary<string, double> _counters;
        /// <summary>
        /// Per-key boolean flags under field 3; a key with false is still stored and written, which
        /// differs from the key being absent.
        /// </summary>
        private Dictionary<string, bool> _giveReward;
        private int _platinumCrates;

        public long StartQuestsDate
        {
            get
            {
                return _startQuestsDate;
            }
            set
            {
                __isset.startQuestsDate = true;
                this._startQuestsDate = value;
            }
        }

        public Dictionary<string, double> Counters
        {
            get
            {
                return _counters;
            }
            set
            {
                // Assigning a map stores the reference and raises the flag; later edits to that
                // same dictionary show up in the next Write.
                __isset.counters = true;
                this._counters = value;
            }
        }

        public Dictionary<string, bool> GiveReward
        {
            get
            {
                return _giveReward;
            }
            set
            {
                __isset.giveReward = true;
                this._giveReward = value;
            }
        }

        public int PlatinumCrates
        {
            get
            {
                return _platinumCrates;
            }
            set
            {
                __isset.platinumCrates = true;
                this._platinumCrates = value;
            }
        }

        /// <summary>
        /// Flags raised by the setters and never cleared here; they decide what Write and ToString
        /// include.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool startQuestsDate;
            public bool counters;
            public bool giveReward;
            public bool platinumCrates;
        }

        public DailyQuestData() {
        }

        /// <summary>
        /// Loops until the stop marker and dispatches on field ID; missing or mistyped fields leave
        /// earlier values and flags in place.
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
                        if (field.Type == TType.I64) {
                            StartQuestsDate = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Map) {
                            {
                                // A fresh map replaces any earlier one, so entries from a previous
                                // read do not linger.
                                Counters = new Dictionary<string, double>();
                                TMap _map0 = iprot.ReadMapBegin();
                                for( int _i1 = 0; _i1 < _map0.Count; ++_i1)
                                {
                                    string _key2;
                                    double _val3;
                                    _key2 = iprot.ReadString();
                                    _val3 = iprot.ReadDouble();
                                    // Uses indexer assignment, not Add, so a repeated key in the
                                    // stream overwrites the earlier entry without an exception.
                                    // For example, entries (wins, 1.0) then (wins, 2.0) leave wins
                                    // mapped to 2.0.
                                    Counters[_key2] = _val3;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Map) {
                            {
                                GiveReward = new Dictionary<string, bool>();
                                TMap _map4 = iprot.ReadMapBegin();
                                for( int _i5 = 0; _i5 < _map4.Count; ++_i5)
                                {
                                    string _key6;
                                    bool _val7;
                                    _key6 = iprot.ReadString();
                                    _val7 = iprot.ReadBool();
                                    // Same overwrite-on-duplicate rule as Counters; the map ends
                                    // with one entry per distinct key.
                                    GiveReward[_key6] = _val7;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            PlatinumCrates = iprot.ReadI32();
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
        }

        /// <summary>
        /// Writes flagged fields in ID order, skipping null maps even when flagged, and ends with
        /// the stop marker.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DailyQuestData");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            if (__isset.startQuestsDate) {
                field.Name = "startQuestsDate";
                field.Type = TType.I64;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(StartQuestsDate);
                oprot.WriteFieldEnd();
            }
            if (Counters != null && __isset.counters) {
                field.Name = "counters";
                field.Type = TType.Map;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                {
                    // The header carries key type String, value type Double and the entry count;
                    // Read loops that many times, reading one string and then one double for each
                    // entry.
                    oprot.WriteMapBegin(new TMap(TType.String, TType.Double, Counters.Count));
                    // Iterates Keys and looks up each value; changing the dictionary during this
                    // loop makes the enumeration throw.
                    foreach (string _iter8 in Counters.Keys)
                    {
                        oprot.WriteString(_iter8);
                        oprot.WriteDouble(Counters[_iter8]);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (GiveReward != null && __isset.giveReward) {
                field.Name = "giveReward";
                field.Type = TType.Map;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteMapBegin(new TMap(TType.String, TType.Bool, GiveReward.Count));
                    foreach (string _iter9 in GiveReward.Keys)
                    {
                        oprot.WriteString(_iter9);
                        oprot.WriteBool(GiveReward[_iter9]);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            // An int cannot be null, so only the flag decides; a count of 0 that was assigned is
            // still written.
            if (__isset.platinumCrates) {
                field.Name = "platinumCrates";
                field.Type = TType.I32;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(PlatinumCrates);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Prints only flagged, non-null fields; the maps go through Dictionary.ToString, which
        /// gives their type name rather than their entries.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DailyQuestData(");
            if (__isset.startQuestsDate) {
                __sb.Append(", StartQuestsDate: ");
                __sb.Append(StartQuestsDate);
            }
            if (Counters != null && __isset.counters) {
                __sb.Append(", Counters: ");
                __sb.Append(Counters);
            }
            if (GiveReward != null && __isset.giveReward) {
                __sb.Append(", GiveReward: ");
                __sb.Append(GiveReward);
            }
            if (__isset.platinumCrates) {
                __sb.Append(", PlatinumCrates: ");
                __sb.Append(PlatinumCrates);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
