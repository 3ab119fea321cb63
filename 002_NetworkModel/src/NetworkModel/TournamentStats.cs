/*
 * Holds two optional counters, tournaments played and wins, and moves them to and from a Thrift
 * protocol stream. Each property setter sets a matching flag in __isset, and Write and ToString
 * emit only the flagged fields, so a freshly built object serializes as an empty struct. Read
 * fills the properties through those same setters, which marks every field that arrived on the
 * wire as present. A read followed by a write therefore sends back exactly the fields that came
 * in.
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
    /// How often a tournament was played and won.
    /// </summary>
    [Serializable]
    public class TournamentStats : TBase
    {
        /// <summary>
        /// Backing fields; a stored 0 looks the same as an unset value, and only __isset tells the
        /// two apart.
        /// </summary>
        private int _tournamentsPlayed;
        private int _wins;

        public int TournamentsPlayed
        {
            get
            {
                return _tournamentsPlayed;
            }
            set
            {
                // The flag is set before the value is stored, so even assigning 0 makes Write emit
                // the field.
                __isset.tournamentsPlayed = true;
                this._tournamentsPlayed = value;
            }
        }

        public int Wins
        {
            get
            {
                return _wins;
            }
            set
            {
                __isset.wins = true;
                this._wins = value;
            }
        }

        /// <summary>
        /// One presence flag per field. The flags are public, so a caller can clear one to drop
        /// that field from Write and ToString without changing its value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool tournamentsPlayed;
            public bool wins;
        }

        public TournamentStats() {
        }

        public void Read (TProtocol iprot)
        {
            TField field;
            iprot.ReadStructBegin();
            // Fields may arrive in any order. The loop runs until the Stop marker and dispatches
            // on field ID, never on field name.
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.I32) {
                            TournamentsPlayed = iprot.ReadI32();
                        } else { 
                            // A known ID with an unexpected wire type is skipped rather than
                            // rejected, so the property and its flag stay unchanged.
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            Wins = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default: 
                        // Unknown field IDs are consumed and discarded, so a struct with extra
                        // fields still reads.
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("TournamentStats");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            if (__isset.tournamentsPlayed) {
                field.Name = "tournamentsPlayed";
                field.Type = TType.I32;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(TournamentsPlayed);
                oprot.WriteFieldEnd();
            }
            if (__isset.wins) {
                field.Name = "wins";
                field.Type = TType.I32;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(Wins);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("TournamentStats(");
            if (__isset.tournamentsPlayed) {
                __sb.Append(", TournamentsPlayed: ");
                __sb.Append(TournamentsPlayed);
            }
            if (__isset.wins) {
                __sb.Append(", Wins: ");
                __sb.Append(Wins);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
