/*
 * Holds a player's daily race state and moves it through a Thrift protocol as a struct of four
 * optional fields. Each property setter raises the matching flag in __isset. Write emits only
 * fields whose flag is raised, and the two lists only when they are also non-null, so a fresh
 * instance writes an empty struct. Read assigns through the same setters, so every field it
 * accepts is sent again by a later Write. Each list entry is read and written by its own
 * DailyRaceElement or DailyRaceUsedCar.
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
    /// Daily race: activation, end (UTC ticks), race results and cars already used.
    /// </summary>
    [Serializable]
    public class DailyRace : TBase
    {
        /// <summary>
        /// A backing field reaches the wire only when the property setter below has raised its
        /// __isset flag.
        /// </summary>
        private bool _activated;
        private long _lastDailyRaceEnd;
        private List<DailyRaceElement> _elements;
        private List<DailyRaceUsedCar> _usedCars;

        public bool Activated
        {
            get
            {
                return _activated;
            }
            set
            {
                // The flag is raised for any value, including false. An explicit Activated = false
                // is therefore written, while an untouched default is not.
                __isset.activated = true;
                this._activated = value;
            }
        }

        public long LastDailyRaceEnd
        {
            get
            {
                return _lastDailyRaceEnd;
            }
            set
            {
                __isset.lastDailyRaceEnd = true;
                this._lastDailyRaceEnd = value;
            }
        }

        public List<DailyRaceElement> Elements
        {
            get
            {
                return _elements;
            }
            set
            {
                // Assigning null still raises the flag, but Write and ToString also need a
                // non-null list, so a null list is left out.
                __isset.elements = true;
                this._elements = value;
            }
        }

        public List<DailyRaceUsedCar> UsedCars
        {
            get
            {
                return _usedCars;
            }
            set
            {
                __isset.usedCars = true;
                this._usedCars = value;
            }
        }

        /// <summary>
        /// This field is public and mutable, and all flags start false. Clearing a flag drops that
        /// field from Write and ToString without changing the stored value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool activated;
            public bool lastDailyRaceEnd;
            public bool elements;
            public bool usedCars;
        }

        public DailyRace() {
        }

        /// <summary>
        /// No field is required, so a stream missing any of them reads without error. Read never
        /// resets the object, so an absent field leaves its property and flag as they were before
        /// the call.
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
                // Field IDs 1 to 4 match those used by Write. An unknown ID, or a known ID with an
                // unexpected wire type, is skipped, so that value is ignored rather than rejected.
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.Bool) {
                            Activated = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I64) {
                            LastDailyRaceEnd = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.List) {
                            {
                                // The list is assigned before its entries are read, so if an
                                // entry's Read throws, Elements keeps the entries read so far. A
                                // repeated field 3 replaces the earlier list rather than appending
                                // to it.
                                Elements = new List<DailyRaceElement>();
                                // The count comes from the list header. A header of 3 runs the
                                // loop three times, and each DailyRaceElement consumes its own
                                // struct from the stream.
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    DailyRaceElement _elem2;
                                    _elem2 = new DailyRaceElement();
                                    _elem2.Read(iprot);
                                    Elements.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.List) {
                            {
                                UsedCars = new List<DailyRaceUsedCar>();
                                TList _list3 = iprot.ReadListBegin();
                                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                                {
                                    DailyRaceUsedCar _elem5;
                                    _elem5 = new DailyRaceUsedCar();
                                    _elem5.Read(iprot);
                                    UsedCars.Add(_elem5);
                                }
                                iprot.ReadListEnd();
                            }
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

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DailyRace");
            oprot.WriteStructBegin(struc);
            // One TField is reused, with its name, type and ID reset before each WriteFieldBegin.
            // Fields go out in ascending ID order.
            TField field = new TField();
            if (__isset.activated) {
                field.Name = "activated";
                field.Type = TType.Bool;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(Activated);
                oprot.WriteFieldEnd();
            }
            if (__isset.lastDailyRaceEnd) {
                field.Name = "lastDailyRaceEnd";
                field.Type = TType.I64;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(LastDailyRaceEnd);
                oprot.WriteFieldEnd();
            }
            if (Elements != null && __isset.elements) {
                field.Name = "elements";
                field.Type = TType.List;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                {
                    // Every entry is written by its own Write, so entries must be non-null. Each
                    // DailyRaceElement always writes both of its fields.
                    oprot.WriteListBegin(new TList(TType.Struct, Elements.Count));
                    foreach (DailyRaceElement _iter6 in Elements)
                    {
                        _iter6.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (UsedCars != null && __isset.usedCars) {
                field.Name = "usedCars";
                field.Type = TType.List;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, UsedCars.Count));
                    foreach (DailyRaceUsedCar _iter7 in UsedCars)
                    {
                        _iter7.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // The stop marker ends the struct, and Read relies on it to leave its loop.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Each part starts with ", ", so a struct with only Activated set prints as "DailyRace(,
        /// Activated: True)". Lists are appended through List's own ToString, which gives the
        /// list's type name rather than its entries.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DailyRace(");
            if (__isset.activated) {
                __sb.Append(", Activated: ");
                __sb.Append(Activated);
            }
            if (__isset.lastDailyRaceEnd) {
                __sb.Append(", LastDailyRaceEnd: ");
                __sb.Append(LastDailyRaceEnd);
            }
            if (Elements != null && __isset.elements) {
                __sb.Append(", Elements: ");
                __sb.Append(Elements);
            }
            if (UsedCars != null && __isset.usedCars) {
                __sb.Append(", UsedCars: ");
                __sb.Append(UsedCars);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
