/*
 * Holds two optional values, a double gas amount and an int count of extra slots, and moves them
 * across a Thrift protocol. Neither field is required. Read accepts a struct with no fields and
 * leaves both values untouched. Write emits a field only when its __isset flag is true, and the
 * setters raise those flags, so assigning a value, even zero, is what makes it travel.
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
    /// Gas tank state: the stored amount and extra slots bought above the base size.
    /// </summary>
    [Serializable]
    public class Inventory : TBase
    {
        /// <summary>
        /// Backing values reached only through the properties, so each assignment also records that
        /// the value is present.
        /// </summary>
        private double _gas;
        private int _additionalGasSlots;

        public double Gas
        {
            get
            {
                return _gas;
            }
            set
            {
                // Read also goes through this setter, so a gas value received on the wire is
                // written back out on the next Write.
                __isset.gas = true;
                this._gas = value;
            }
        }

        public int AdditionalGasSlots
        {
            get
            {
                return _additionalGasSlots;
            }
            set
            {
                __isset.additionalGasSlots = true;
                this._additionalGasSlots = value;
            }
        }

        /// <summary>
        /// Both flags start false, so a new Inventory writes an empty struct holding only the stop
        /// marker.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool gas;
            public bool additionalGasSlots;
        }

        public Inventory() {
        }

        /// <summary>
        /// There are no presence checks. A missing field leaves the old value and flag untouched,
        /// so reading into a reused object keeps earlier data.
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
                        if (field.Type == TType.Double) {
                            Gas = iprot.ReadDouble();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        // Field 2 must arrive as I32. A different wire type is skipped rather than
                        // converted, and AdditionalGasSlots keeps its prior value.
                        if (field.Type == TType.I32) {
                            AdditionalGasSlots = iprot.ReadI32();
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
            TStruct struc = new TStruct("Inventory");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Example: setting only Gas = 3.5 writes field 1 alone, and a reader then sees
            // AdditionalGasSlots as 0 with its flag false.
            if (__isset.gas) {
                field.Name = "gas";
                field.Type = TType.Double;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteDouble(Gas);
                oprot.WriteFieldEnd();
            }
            if (__isset.additionalGasSlots) {
                field.Name = "additionalGasSlots";
                field.Type = TType.I32;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(AdditionalGasSlots);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Inventory(");
            // Unset fields are left out, so a fresh Inventory prints "Inventory()".
            if (__isset.gas) {
                __sb.Append(", Gas: ");
                __sb.Append(Gas);
            }
            if (__isset.additionalGasSlots) {
                __sb.Append(", AdditionalGasSlots: ");
                __sb.Append(AdditionalGasSlots);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
