/*
 * Holds the paint applied to one part, a Color integer and a PaintFinishType, and serialises both
 * as required Thrift fields 1 and 2. Read matches fields by id and skips unknown or mistyped ones.
 * After the struct is consumed it throws INVALID_DATA if either field was missing. Write always
 * emits both.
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
    /// Paint of one part: packed RGB and finish.
    /// </summary>
    [Serializable]
    public class PaintInfo : TBase
    {
        public int Color { get; set; }

        /// <summary>
        /// Defaults to NORMAL, the enum's zero member, when never assigned.
        /// </summary>
        public PaintFinishType FinishType { get; set; }

        public PaintInfo() {
        }

        /// <summary>
        /// Sets both required fields. With the parameterless constructor, Color is 0 and FinishType
        /// NORMAL until assigned, and Write still emits them.
        /// </summary>
        public PaintInfo(int color, PaintFinishType finishType) : this() {
            this.Color = color;
            this.FinishType = finishType;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_color = false;
            bool isset_finishType = false;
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
                            Color = iprot.ReadI32();
                            isset_color = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            // Any integer is cast without checking that it names a member, so a
                            // finish outside 0 to 5 is kept and written back unchanged.
                            FinishType = (PaintFinishType)iprot.ReadI32();
                            isset_finishType = true;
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
            // Unlike in CustomizationColor, the finish is required here, so a stream carrying only
            // field 1 fails on the second check.
            if (!isset_color)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_finishType)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("PaintInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "color";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Color);
            oprot.WriteFieldEnd();
            field.Name = "finishType";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            // The enum goes out as its underlying integer, for example METALLIC as 3, matching the
            // cast in Read.
            oprot.WriteI32((int)FinishType);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("PaintInfo(");
            __sb.Append(", Color: ");
            __sb.Append(Color);
            __sb.Append(", FinishType: ");
            __sb.Append(FinishType);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
