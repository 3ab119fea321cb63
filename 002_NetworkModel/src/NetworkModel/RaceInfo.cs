/*
 * Holds a list of RaceOpperation gear entries and an optional nitro entry, and moves them to and
 * from a Thrift protocol. Read walks the incoming fields by ID and builds each nested
 * RaceOpperation through its own Read. Write emits the list as field 1, and the nitro entry as
 * field 2 only once it has been assigned. The __isset flag, set by the NitroOn setter, lets Write
 * and ToString tell an assigned nitro entry from an untouched one.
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
    /// Gear shifts of a ladder race and the last nitro use, replayed by the ladder AI.
    /// </summary>
    [Serializable]
    public class RaceInfo : TBase
    {
        /// <summary>
        /// Backing field for NitroOn, kept private so every assignment passes through the setter
        /// and marks __isset.nitroOn.
        /// </summary>
        private RaceOpperation _nitroOn;

        public List<RaceOpperation> Gears { get; set; }

        public RaceOpperation NitroOn
        {
            get
            {
                return _nitroOn;
            }
            set
            {
                // The flag turns true on any assignment, null included, so Write and ToString also
                // check for null.
                __isset.nitroOn = true;
                this._nitroOn = value;
            }
        }

        /// <summary>
        /// Isset is a struct, so a new RaceInfo starts with nitroOn false until NitroOn is
        /// assigned.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool nitroOn;
        }

        public RaceInfo() {
        }

        /// <summary>
        /// Sets only Gears, the one field Read requires; the nitro entry stays unset.
        /// </summary>
        public RaceInfo(List<RaceOpperation> gears) : this() {
            this.Gears = gears;
        }

        public void Read (TProtocol iprot)
        {
            // Records whether field 1 arrived, so the required-field check can run after the whole
            // struct is consumed.
            bool isset_gears = false;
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
                        if (field.Type == TType.List) {
                            {
                                // A fresh list replaces any earlier Gears each time field 1 is
                                // read, so a repeated field keeps only the last list.
                                Gears = new List<RaceOpperation>();
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    RaceOpperation _elem2;
                                    _elem2 = new RaceOpperation();
                                    // Each element reads itself and throws if any of its four
                                    // required fields is missing.
                                    _elem2.Read(iprot);
                                    Gears.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_gears = true;
                        } else { 
                            // A field 1 with the wrong wire type is skipped and leaves isset_gears
                            // false, so the check below throws.
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Struct) {
                            // Goes through the setter, so a nitro entry that was read is marked
                            // set and will be written back.
                            NitroOn = new RaceOpperation();
                            NitroOn.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default: 
                        // Unknown field IDs are skipped, so extra fields from a sender do not stop
                        // the read.
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // Thrown only after ReadStructEnd, once the whole struct has been consumed from the
            // protocol.
            if (!isset_gears)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Gears must be non-null here because its Count is read unconditionally; the list is
        /// always written as field 1, even when empty.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("RaceInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "gears";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
                oprot.WriteListBegin(new TList(TType.Struct, Gears.Count));
                foreach (RaceOpperation _iter3 in Gears)
                {
                    _iter3.Write(oprot);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            if (NitroOn != null && __isset.nitroOn) {
                field.Name = "nitroOn";
                field.Type = TType.Struct;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                NitroOn.Write(oprot);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("RaceInfo(");
            __sb.Append(", Gears: ");
            __sb.Append(Gears);
            if (NitroOn != null && __isset.nitroOn) {
                __sb.Append(", NitroOn: ");
                __sb.Append(NitroOn== null ? "<null>" : NitroOn.ToString());
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
