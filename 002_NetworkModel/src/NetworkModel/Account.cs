/*
 * Holds account values from the profile and reads and writes them with the Thrift protocol as a
 * struct of six numbered fields. Every property setter also raises a matching flag in __isset.
 * Write and ToString emit only flagged fields, so a value never assigned is left out rather than
 * sent as false or zero. Read assigns through those same setters, so everything it decodes is
 * flagged and survives the next Write. It never clears a flag for a field that is absent from the
 * input.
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
    /// Account flags and social follow state kept in the profile.
    /// </summary>
    [Serializable]
    public class Account : TBase
    {
        private bool _connectToGooglePlus;
        private bool _firstTimeGooglePlayLoginTried;
        private int _currencyConversion;
        private bool _iLocked;
        private int _totalRaceCount;
        /// <summary>
        /// Keyed by string; each SocialData value is decoded and encoded through its own Read and
        /// Write.
        /// </summary>
        private Dictionary<string, SocialData> _social;

        public bool ConnectToGooglePlus
        {
            get
            {
                return _connectToGooglePlus;
            }
            set
            {
                // Raising the flag is what makes Write include this field; assigning the backing
                // field directly would leave it out of the output.
                __isset.connectToGooglePlus = true;
                this._connectToGooglePlus = value;
            }
        }

        public bool FirstTimeGooglePlayLoginTried
        {
            get
            {
                return _firstTimeGooglePlayLoginTried;
            }
            set
            {
                __isset.firstTimeGooglePlayLoginTried = true;
                this._firstTimeGooglePlayLoginTried = value;
            }
        }

        public int CurrencyConversion
        {
            get
            {
                return _currencyConversion;
            }
            set
            {
                __isset.currencyConversion = true;
                this._currencyConversion = value;
            }
        }

        public bool ILocked
        {
            get
            {
                return _iLocked;
            }
            set
            {
                __isset.iLocked = true;
                this._iLocked = value;
            }
        }

        public int TotalRaceCount
        {
            get
            {
                return _totalRaceCount;
            }
            set
            {
                __isset.totalRaceCount = true;
                this._totalRaceCount = value;
            }
        }

        public Dictionary<string, SocialData> Social
        {
            get
            {
                return _social;
            }
            set
            {
                __isset.social = true;
                this._social = value;
            }
        }

        /// <summary>
        /// Public and mutable: clearing a flag here drops that field from the next Write and
        /// ToString without changing the stored value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool connectToGooglePlus;
            public bool firstTimeGooglePlayLoginTried;
            public bool currencyConversion;
            public bool iLocked;
            public bool totalRaceCount;
            public bool social;
        }

        public Account() {
        }

        /// <summary>
        /// Expects the protocol positioned at the start of an Account struct; nested SocialData
        /// structs are consumed by their own Read before this loop continues.
        /// </summary>
        public void Read (TProtocol iprot)
        {
            TField field;
            iprot.ReadStructBegin();
            // Reads fields until the Stop marker. Each field is dispatched by its ID, so the order
            // in the input does not matter.
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        // A field whose wire type differs from the expected one is skipped,
                        // leaving the property and its flag as they were.
                        if (field.Type == TType.Bool) {
                            ConnectToGooglePlus = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Bool) {
                            FirstTimeGooglePlayLoginTried = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I32) {
                            CurrencyConversion = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Bool) {
                            ILocked = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I32) {
                            TotalRaceCount = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Map) {
                            {
                                // A new dictionary replaces any previous one, so Social holds only
                                // what this input lists; a repeated key keeps its last value.
                                Social = new Dictionary<string, SocialData>();
                                TMap _map0 = iprot.ReadMapBegin();
                                for( int _i1 = 0; _i1 < _map0.Count; ++_i1)
                                {
                                    string _key2;
                                    SocialData _val3;
                                    _key2 = iprot.ReadString();
                                    _val3 = new SocialData();
                                    _val3.Read(iprot);
                                    Social[_key2] = _val3;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown IDs are skipped rather than rejected, so input carrying fields this
                    // class lacks can still be read.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Fields go out in ascending ID order, 1 to 6, each guarded by its __isset flag.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Account");
            oprot.WriteStructBegin(struc);
            // One TField is reused for every field; Name, Type and ID are all overwritten before
            // each WriteFieldBegin.
            TField field = new TField();
            if (__isset.connectToGooglePlus) {
                field.Name = "connectToGooglePlus";
                field.Type = TType.Bool;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(ConnectToGooglePlus);
                oprot.WriteFieldEnd();
            }
            if (__isset.firstTimeGooglePlayLoginTried) {
                field.Name = "firstTimeGooglePlayLoginTried";
                field.Type = TType.Bool;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(FirstTimeGooglePlayLoginTried);
                oprot.WriteFieldEnd();
            }
            if (__isset.currencyConversion) {
                field.Name = "currencyConversion";
                field.Type = TType.I32;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(CurrencyConversion);
                oprot.WriteFieldEnd();
            }
            if (__isset.iLocked) {
                field.Name = "iLocked";
                field.Type = TType.Bool;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(ILocked);
                oprot.WriteFieldEnd();
            }
            if (__isset.totalRaceCount) {
                field.Name = "totalRaceCount";
                field.Type = TType.I32;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(TotalRaceCount);
                oprot.WriteFieldEnd();
            }
            // Social needs both its flag and a non-null value. Setting it to null raises the flag
            // but the field is still omitted, so a reader sees no field 6.
            if (Social != null && __isset.social) {
                field.Name = "social";
                field.Type = TType.Map;
                field.ID = 6;
                oprot.WriteFieldBegin(field);
                {
                    // The map header gives the key type, the value type and the entry count, and
                    // the count must match the number of pairs written below.
                    oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Social.Count));
                    foreach (string _iter4 in Social.Keys)
                    {
                        oprot.WriteString(_iter4);
                        Social[_iter4].Write(oprot);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            // The Stop marker ends the struct, and Read's loop relies on it to finish.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            // Each present field adds a leading comma, so with only TotalRaceCount set to 5 the
            // result is "Account(, TotalRaceCount: 5)".
            StringBuilder __sb = new StringBuilder("Account(");
            if (__isset.connectToGooglePlus) {
                __sb.Append(", ConnectToGooglePlus: ");
                __sb.Append(ConnectToGooglePlus);
            }
            if (__isset.firstTimeGooglePlayLoginTried) {
                __sb.Append(", FirstTimeGooglePlayLoginTried: ");
                __sb.Append(FirstTimeGooglePlayLoginTried);
            }
            if (__isset.currencyConversion) {
                __sb.Append(", CurrencyConversion: ");
                __sb.Append(CurrencyConversion);
            }
            if (__isset.iLocked) {
                __sb.Append(", ILocked: ");
                __sb.Append(ILocked);
            }
            if (__isset.totalRaceCount) {
                __sb.Append(", TotalRaceCount: ");
                __sb.Append(TotalRaceCount);
            }
            if (Social != null && __isset.social) {
                __sb.Append(", Social: ");
                // Appends the dictionary object itself, which prints its type name rather than its
                // entries.
                __sb.Append(Social);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
