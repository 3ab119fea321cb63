/*
 * Holds a workshop upgrade record as three optional Thrift fields: a nested UpgradeCard (ID 1),
 * CarClass as i32 (ID 2) and DoneTime as i64 (ID 3). Every property setter also raises its flag in
 * __isset, and Read assigns through those setters, so a field present on the wire ends up flagged.
 * Write and ToString then emit only flagged fields, which lets an explicit 0 be told apart from a
 * field never set. Read never clears flags, so an instance that is read into again keeps the
 * values and flags of fields the new message omits.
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
    /// The part being upgraded in the workshop, for which car class, and when it is done.
    /// </summary>
    [Serializable]
    public class WorkshopInfo : TBase
    {
        /// <summary>
        /// Assigning these backing fields directly bypasses the __isset flags, so Write would leave
        /// the value out.
        /// </summary>
        private UpgradeCard _upgradingElement;
        private int _carClass;
        private long _doneTime;

        public UpgradeCard UpgradingElement
        {
            get
            {
                return _upgradingElement;
            }
            set
            {
                __isset.upgradingElement = true;
                this._upgradingElement = value;
            }
        }

        public int CarClass
        {
            get
            {
                return _carClass;
            }
            set
            {
                __isset.carClass = true;
                this._carClass = value;
            }
        }

        public long DoneTime
        {
            get
            {
                return _doneTime;
            }
            set
            {
                __isset.doneTime = true;
                this._doneTime = value;
            }
        }

        /// <summary>
        /// This is a public field rather than a property, so callers can clear a flag in place. For
        /// example, __isset.doneTime = false makes Write drop DoneTime while _doneTime keeps its
        /// value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool upgradingElement;
            public bool carClass;
            public bool doneTime;
        }

        public WorkshopInfo() {
        }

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
                        if (field.Type == TType.Struct) {
                            // A new UpgradeCard is created for each occurrence. Its own Read
                            // consumes the nested struct from the same protocol before this loop
                            // reads the next field header.
                            UpgradingElement = new UpgradeCard();
                            UpgradingElement.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            CarClass = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I64) {
                            DoneTime = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown IDs and mismatched types are skipped, and no field is required here,
                    // so a struct with only the stop marker reads without error.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("WorkshopInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Both the flag and a non-null value are needed. Setting UpgradingElement to null
            // raises the flag, but the field is still omitted.
            if (UpgradingElement != null && __isset.upgradingElement) {
                field.Name = "upgradingElement";
                field.Type = TType.Struct;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                UpgradingElement.Write(oprot);
                oprot.WriteFieldEnd();
            }
            // Value-type fields need only the flag. CarClass = 0 set through the property is
            // written as 0, while a CarClass never set is absent from the output.
            if (__isset.carClass) {
                field.Name = "carClass";
                field.Type = TType.I32;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(CarClass);
                oprot.WriteFieldEnd();
            }
            if (__isset.doneTime) {
                field.Name = "doneTime";
                field.Type = TType.I64;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(DoneTime);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("WorkshopInfo(");
            if (UpgradingElement != null && __isset.upgradingElement) {
                __sb.Append(", UpgradingElement: ");
                __sb.Append(UpgradingElement== null ? "<null>" : UpgradingElement.ToString());
            }
            if (__isset.carClass) {
                __sb.Append(", CarClass: ");
                __sb.Append(CarClass);
            }
            if (__isset.doneTime) {
                __sb.Append(", DoneTime: ");
                __sb.Append(DoneTime);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
