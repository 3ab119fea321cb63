/*
 * Describes a car's installed upgrades as seven optional lists of UpgradeCard, one per part
 * category, plus three optional boolean modification flags, and moves them across a Thrift
 * protocol. Each setter records presence in __isset. Write and ToString include a list only when
 * it is flagged and non-null, and a boolean only when it is flagged. Read rebuilds each list from
 * the element count in the list header and hands every element to UpgradeCard.Read, so one
 * malformed card aborts the whole read. IDs 1 to 7 are the lists in declaration order and 8 to 10
 * are the flags, and Read and Write must agree on them.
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
    /// Installed upgrade cards of a car, one list per category, and its modifications.
    /// </summary>
    [Serializable]
    public class Upgrades : TBase
    {
        /// <summary>
        /// Per-category card lists. Each is null until it is set or read. Write treats a null list
        /// as absent even when its flag is on.
        /// </summary>
        private List<UpgradeCard> _engine;
        private List<UpgradeCard> _induction;
        private List<UpgradeCard> _drivetrain;
        private List<UpgradeCard> _intake;
        private List<UpgradeCard> _tires;
        private List<UpgradeCard> _weight;
        private List<UpgradeCard> _nitro;
        /// <summary>
        /// Modification flags. Because false is also the default, only __isset shows whether false
        /// was received or assigned, or never set at all.
        /// </summary>
        private bool _raceMod;
        private bool _turboCharged;
        private bool _nitroSystem;

        public List<UpgradeCard> Engine
        {
            get
            {
                return _engine;
            }
            set
            {
                // Setting marks presence even when the new list is null. Write still omits the
                // field in that case because it also tests for null.
                __isset.engine = true;
                this._engine = value;
            }
        }

        public List<UpgradeCard> Induction
        {
            get
            {
                return _induction;
            }
            set
            {
                __isset.induction = true;
                this._induction = value;
            }
        }

        public List<UpgradeCard> Drivetrain
        {
            get
            {
                return _drivetrain;
            }
            set
            {
                __isset.drivetrain = true;
                this._drivetrain = value;
            }
        }

        public List<UpgradeCard> Intake
        {
            get
            {
                return _intake;
            }
            set
            {
                __isset.intake = true;
                this._intake = value;
            }
        }

        public List<UpgradeCard> Tires
        {
            get
            {
                return _tires;
            }
            set
            {
                __isset.tires = true;
                this._tires = value;
            }
        }

        public List<UpgradeCard> Weight
        {
            get
            {
                return _weight;
            }
            set
            {
                __isset.weight = true;
                this._weight = value;
            }
        }

        public List<UpgradeCard> Nitro
        {
            get
            {
                return _nitro;
            }
            set
            {
                __isset.nitro = true;
                this._nitro = value;
            }
        }

        public bool RaceMod
        {
            get
            {
                return _raceMod;
            }
            set
            {
                // Assigning false still marks the field present, so Write sends an explicit false
                // instead of leaving the field out.
                __isset.raceMod = true;
                this._raceMod = value;
            }
        }

        public bool TurboCharged
        {
            get
            {
                return _turboCharged;
            }
            set
            {
                __isset.turboCharged = true;
                this._turboCharged = value;
            }
        }

        public bool NitroSystem
        {
            get
            {
                return _nitroSystem;
            }
            set
            {
                __isset.nitroSystem = true;
                this._nitroSystem = value;
            }
        }

        /// <summary>
        /// Presence flags in field order. They are set by the property setters and never cleared
        /// anywhere in this class, so an assigned field keeps appearing in Write output until a
        /// caller clears its flag.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool engine;
            public bool induction;
            public bool drivetrain;
            public bool intake;
            public bool tires;
            public bool weight;
            public bool nitro;
            public bool raceMod;
            public bool turboCharged;
            public bool nitroSystem;
        }

        /// <summary>
        /// A new instance starts with every list null and every flag clear, so writing it produces
        /// an empty struct.
        /// </summary>
        public Upgrades() {
        }

        /// <summary>
        /// Reading into an existing instance replaces only what appears on the wire. Fields missing
        /// from the stream keep their previous values and presence flags.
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
                        // The field must carry the List wire type; any other type under ID 1 is
                        // skipped and Engine stays as it was.
                        if (field.Type == TType.List) {
                            {
                                // A new list replaces any earlier Engine, so if ID 1 appears twice
                                // in one struct only the last occurrence survives.
                                Engine = new List<UpgradeCard>();
                                TList _list0 = iprot.ReadListBegin();
                                // The loop count comes from the list header. A header with count 0
                                // yields an empty but present list, which differs from the null
                                // left when the field is missing entirely.
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    UpgradeCard _elem2;
                                    _elem2 = new UpgradeCard();
                                    // Each card reads its own nested struct, including its Stop
                                    // marker. It throws if category or grade is missing, which
                                    // ends this entire Read.
                                    _elem2.Read(iprot);
                                    Engine.Add(_elem2);
                                }
                                // ReadListEnd must follow the last element so the protocol is
                                // positioned at the next field header.
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                // Induction, Drivetrain, Intake, Tires, Weight and Nitro below
                                // follow the same pattern as Engine, under IDs 2 through 7.
                                Induction = new List<UpgradeCard>();
                                TList _list3 = iprot.ReadListBegin();
                                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                                {
                                    UpgradeCard _elem5;
                                    _elem5 = new UpgradeCard();
                                    _elem5.Read(iprot);
                                    Induction.Add(_elem5);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.List) {
                            {
                                Drivetrain = new List<UpgradeCard>();
                                TList _list6 = iprot.ReadListBegin();
                                for( int _i7 = 0; _i7 < _list6.Count; ++_i7)
                                {
                                    UpgradeCard _elem8;
                                    _elem8 = new UpgradeCard();
                                    _elem8.Read(iprot);
                                    Drivetrain.Add(_elem8);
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
                                Intake = new List<UpgradeCard>();
                                TList _list9 = iprot.ReadListBegin();
                                for( int _i10 = 0; _i10 < _list9.Count; ++_i10)
                                {
                                    UpgradeCard _elem11;
                                    _elem11 = new UpgradeCard();
                                    _elem11.Read(iprot);
                                    Intake.Add(_elem11);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.List) {
                            {
                                Tires = new List<UpgradeCard>();
                                TList _list12 = iprot.ReadListBegin();
                                for( int _i13 = 0; _i13 < _list12.Count; ++_i13)
                                {
                                    UpgradeCard _elem14;
                                    _elem14 = new UpgradeCard();
                                    _elem14.Read(iprot);
                                    Tires.Add(_elem14);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.List) {
                            {
                                Weight = new List<UpgradeCard>();
                                TList _list15 = iprot.ReadListBegin();
                                for( int _i16 = 0; _i16 < _list15.Count; ++_i16)
                                {
                                    UpgradeCard _elem17;
                                    _elem17 = new UpgradeCard();
                                    _elem17.Read(iprot);
                                    Weight.Add(_elem17);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.List) {
                            {
                                // The Nitro card list under ID 7 is separate from the NitroSystem
                                // flag under ID 10; reading one leaves the other untouched.
                                Nitro = new List<UpgradeCard>();
                                TList _list18 = iprot.ReadListBegin();
                                for( int _i19 = 0; _i19 < _list18.Count; ++_i19)
                                {
                                    UpgradeCard _elem20;
                                    _elem20 = new UpgradeCard();
                                    _elem20.Read(iprot);
                                    Nitro.Add(_elem20);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        // Booleans use the Bool wire type. A received false still goes through the
                        // setter and marks raceMod as present.
                        if (field.Type == TType.Bool) {
                            RaceMod = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 9:
                        if (field.Type == TType.Bool) {
                            TurboCharged = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 10:
                        if (field.Type == TType.Bool) {
                            NitroSystem = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown IDs, including any above 10, are skipped whole so that structs with
                    // extra fields still read.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Upgrades");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Both tests are needed: the flag says the field was assigned, and the null test
            // avoids walking a list that was assigned null. For example, after Engine = null the
            // flag is set but this block is skipped, so ID 1 is left out.
            if (Engine != null && __isset.engine) {
                field.Name = "engine";
                field.Type = TType.List;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                {
                    // The list header declares Struct as the element type and gives the count up
                    // front, so the reader knows how many UpgradeCard structs follow. Changing the
                    // list while this loop runs makes List enumeration throw.
                    oprot.WriteListBegin(new TList(TType.Struct, Engine.Count));
                    foreach (UpgradeCard _iter21 in Engine)
                    {
                        // Each card writes both of its required fields unconditionally.
                        _iter21.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Induction != null && __isset.induction) {
                field.Name = "induction";
                field.Type = TType.List;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Induction.Count));
                    foreach (UpgradeCard _iter22 in Induction)
                    {
                        _iter22.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Drivetrain != null && __isset.drivetrain) {
                field.Name = "drivetrain";
                field.Type = TType.List;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Drivetrain.Count));
                    foreach (UpgradeCard _iter23 in Drivetrain)
                    {
                        _iter23.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Intake != null && __isset.intake) {
                field.Name = "intake";
                field.Type = TType.List;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Intake.Count));
                    foreach (UpgradeCard _iter24 in Intake)
                    {
                        _iter24.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Tires != null && __isset.tires) {
                field.Name = "tires";
                field.Type = TType.List;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Tires.Count));
                    foreach (UpgradeCard _iter25 in Tires)
                    {
                        _iter25.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Weight != null && __isset.weight) {
                field.Name = "weight";
                field.Type = TType.List;
                field.ID = 6;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Weight.Count));
                    foreach (UpgradeCard _iter26 in Weight)
                    {
                        _iter26.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Nitro != null && __isset.nitro) {
                field.Name = "nitro";
                field.Type = TType.List;
                field.ID = 7;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Nitro.Count));
                    foreach (UpgradeCard _iter27 in Nitro)
                    {
                        _iter27.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // Booleans need only the flag test, since a bool cannot be null. An unset flag leaves
            // the field out instead of sending false.
            if (__isset.raceMod) {
                field.Name = "raceMod";
                field.Type = TType.Bool;
                field.ID = 8;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(RaceMod);
                oprot.WriteFieldEnd();
            }
            if (__isset.turboCharged) {
                field.Name = "turboCharged";
                field.Type = TType.Bool;
                field.ID = 9;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(TurboCharged);
                oprot.WriteFieldEnd();
            }
            if (__isset.nitroSystem) {
                field.Name = "nitroSystem";
                field.Type = TType.Bool;
                field.ID = 10;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(NitroSystem);
                oprot.WriteFieldEnd();
            }
            // The Stop marker ends the field sequence, and the reader's loop stops on it.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Upgrades(");
            // The same presence rule as Write applies here: a flagged but null list is left out of
            // the text.
            if (Engine != null && __isset.engine) {
                __sb.Append(", Engine: ");
                __sb.Append(Engine);
            }
            if (Induction != null && __isset.induction) {
                __sb.Append(", Induction: ");
                __sb.Append(Induction);
            }
            if (Drivetrain != null && __isset.drivetrain) {
                __sb.Append(", Drivetrain: ");
                __sb.Append(Drivetrain);
            }
            if (Intake != null && __isset.intake) {
                __sb.Append(", Intake: ");
                __sb.Append(Intake);
            }
            if (Tires != null && __isset.tires) {
                __sb.Append(", Tires: ");
                __sb.Append(Tires);
            }
            if (Weight != null && __isset.weight) {
                __sb.Append(", Weight: ");
                __sb.Append(Weight);
            }
            if (Nitro != null && __isset.nitro) {
                __sb.Append(", Nitro: ");
                __sb.Append(Nitro);
            }
            // A flag holding false is still printed, because only presence decides inclusion.
            if (__isset.raceMod) {
                __sb.Append(", RaceMod: ");
                __sb.Append(RaceMod);
            }
            if (__isset.turboCharged) {
                __sb.Append(", TurboCharged: ");
                __sb.Append(TurboCharged);
            }
            if (__isset.nitroSystem) {
                __sb.Append(", NitroSystem: ");
                __sb.Append(NitroSystem);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
