/*
 * Describes one stock colour option and serialises it over a Thrift protocol: two required
 * integers (Id and Color) and two optional ones (FinishType and PriceId). The optional properties
 * record in the shared __isset struct whether they were ever assigned. Write and ToString check
 * those flags to decide which fields to emit. Read assigns through the same setters, so the flags
 * track what actually arrived, while the required fields are checked with local flags inside Read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace dr3d.model
{
    /// <summary>
    /// A stock colour: packed RGB, finish and price id.
    /// </summary>
    [Serializable]
    public class CustomizationColor : TBase
    {
        /// <summary>
        /// Backing fields for the optional values. They stay at 0 (FinishType NORMAL) when never
        /// set, which can be told apart from a real zero only through __isset.
        /// </summary>
        private PaintFinishType _finishType;
        private int _priceId;

        public int Id { get; set; }

        public int Color { get; set; }

        public PaintFinishType FinishType
        {
            get
            {
                return _finishType;
            }
            set
            {
                // Assignment is what marks the field present; assigning NORMAL still counts, so it
                // will be written.
                __isset.finishType = true;
                this._finishType = value;
            }
        }

        public int PriceId
        {
            get
            {
                return _priceId;
            }
            set
            {
                __isset.priceId = true;
                this._priceId = value;
            }
        }

        /// <summary>
        /// Presence flags for the optional fields only. They are public, so clearing one by hand
        /// suppresses that field on the next Write without touching its value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool finishType;
            public bool priceId;
        }

        public CustomizationColor() {
        }

        /// <summary>
        /// Sets only the required pair; the optional flags stay false, so Write emits just fields 1
        /// and 2.
        /// </summary>
        public CustomizationColor(int id, int color) : this() {
            this.Id = id;
            this.Color = color;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_id = false;
            bool isset_color = false;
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
                        if (field.Type == TType.I32) {
                            Id = iprot.ReadI32();
                            isset_id = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            Color = iprot.ReadI32();
                            isset_color = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // The integer is cast to the enum with no range check, so a value outside the
                    // six named members is kept as an unnamed PaintFinishType.
                    case 3:
                        if (field.Type == TType.I32) {
                            FinishType = (PaintFinishType)iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            PriceId = iprot.ReadI32();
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
            // Only Id and Color are enforced; a missing FinishType or PriceId leaves its flag
            // false and its value at the default. For example, a stream with only fields 1 and 3
            // fails here because Color never arrived.
            if (!isset_id)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_color)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("CustomizationColor");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "id";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Id);
            oprot.WriteFieldEnd();
            field.Name = "color";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Color);
            oprot.WriteFieldEnd();
            // Optional fields are emitted only when flagged, so a colour read without field 4 is
            // written back without it too.
            if (__isset.finishType) {
                field.Name = "finishType";
                field.Type = TType.I32;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32((int)FinishType);
                oprot.WriteFieldEnd();
            }
            if (__isset.priceId) {
                field.Name = "priceId";
                field.Type = TType.I32;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(PriceId);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("CustomizationColor(");
            __sb.Append(", Id: ");
            __sb.Append(Id);
            __sb.Append(", Color: ");
            __sb.Append(Color);
            if (__isset.finishType) {
                __sb.Append(", FinishType: ");
                __sb.Append(FinishType);
            }
            if (__isset.priceId) {
                __sb.Append(", PriceId: ");
                __sb.Append(PriceId);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
