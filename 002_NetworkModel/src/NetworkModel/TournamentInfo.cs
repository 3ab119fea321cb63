/*
 * Carries a tournament's state over Thrift: its name string, a list of TournamentOpponent structs,
 * the InVersus index and two optional counters. Tournament, Opponents and InVersus are required:
 * local flags check them at the end of Read, and Write always emits them. FalseStartCount and
 * DefeatsNum are optional, tracked in __isset by their setters and written only when flagged. Each
 * opponent reads and writes itself inside the list, so this struct drives the nested encoding of
 * TournamentOpponent.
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
    /// The tournament in progress: its opponents, the one in versus (-1 for none) and the counters.
    /// </summary>
    [Serializable]
    public class TournamentInfo : TBase
    {
        /// <summary>
        /// Backing fields for the two optional counters; the required members are auto-properties
        /// with no presence tracking.
        /// </summary>
        private int _falseStartCount;
        private int _defeatsNum;

        public string Tournament { get; set; }

        public List<TournamentOpponent> Opponents { get; set; }

        public int InVersus { get; set; }

        /// <summary>
        /// Assigning even 0 raises the flag, which makes Write emit field 4; a counter never
        /// assigned is left out and reads back as 0.
        /// </summary>
        public int FalseStartCount
        {
            get
            {
                return _falseStartCount;
            }
            set
            {
                __isset.falseStartCount = true;
                this._falseStartCount = value;
            }
        }

        public int DefeatsNum
        {
            get
            {
                return _defeatsNum;
            }
            set
            {
                __isset.defeatsNum = true;
                this._defeatsNum = value;
            }
        }

        /// <summary>
        /// Presence flags only for the optional counters; Read sets them through the properties
        /// when fields 4 or 5 arrive.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool falseStartCount;
            public bool defeatsNum;
        }

        public TournamentInfo() {
        }

        /// <summary>
        /// Leaves both counters unset, so Write omits fields 4 and 5 until they are assigned.
        /// </summary>
        public TournamentInfo(string tournament, List<TournamentOpponent> opponents, int inVersus) : this() {
            this.Tournament = tournament;
            this.Opponents = opponents;
            this.InVersus = inVersus;
        }

        public void Read (TProtocol iprot)
        {
            // Tracks only the three required fields; the optional counters need no local flag
            // because their setters record presence in __isset.
            bool isset_tournament = false;
            bool isset_opponents = false;
            bool isset_inVersus = false;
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
                            Tournament = iprot.ReadString();
                            isset_tournament = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                // A new list replaces any earlier Opponents, so a repeated field 2
                                // keeps only the last list read.
                                Opponents = new List<TournamentOpponent>();
                                TList _list0 = iprot.ReadListBegin();
                                // The list header's Count drives the loop. For a count of 3, the
                                // loop reads three complete TournamentOpponent structs, and each
                                // can itself throw if a required opponent field is missing.
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    TournamentOpponent _elem2;
                                    _elem2 = new TournamentOpponent();
                                    _elem2.Read(iprot);
                                    Opponents.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_opponents = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I32) {
                            InVersus = iprot.ReadI32();
                            isset_inVersus = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            // No local flag here: a missing field 4 is allowed and leaves
                            // FalseStartCount and its flag as they were.
                            FalseStartCount = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I32) {
                            DefeatsNum = iprot.ReadI32();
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
            // Runs after the struct is fully consumed; the first missing required field throws
            // TProtocolException with INVALID_DATA.
            if (!isset_tournament)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_opponents)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_inVersus)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("TournamentInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "tournament";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Tournament);
            oprot.WriteFieldEnd();
            field.Name = "opponents";
            field.Type = TType.List;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            {
                // Opponents must be non-null here since its Count is read. The header declares
                // Struct elements and the count, then each opponent writes its own fields and Stop
                // marker.
                oprot.WriteListBegin(new TList(TType.Struct, Opponents.Count));
                foreach (TournamentOpponent _iter3 in Opponents)
                {
                    _iter3.Write(oprot);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "inVersus";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(InVersus);
            oprot.WriteFieldEnd();
            // Optional counters go out after the required fields and only when flagged, keeping
            // field IDs in ascending order.
            if (__isset.falseStartCount) {
                field.Name = "falseStartCount";
                field.Type = TType.I32;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(FalseStartCount);
                oprot.WriteFieldEnd();
            }
            if (__isset.defeatsNum) {
                field.Name = "defeatsNum";
                field.Type = TType.I32;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(DefeatsNum);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("TournamentInfo(");
            __sb.Append(", Tournament: ");
            __sb.Append(Tournament);
            __sb.Append(", Opponents: ");
            // Appends the Opponents list object itself; the counters appear only when flagged.
            __sb.Append(Opponents);
            __sb.Append(", InVersus: ");
            __sb.Append(InVersus);
            if (__isset.falseStartCount) {
                __sb.Append(", FalseStartCount: ");
                __sb.Append(FalseStartCount);
            }
            if (__isset.defeatsNum) {
                __sb.Append(", DefeatsNum: ");
                __sb.Append(DefeatsNum);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
