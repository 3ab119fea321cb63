/*
 * Serializes a wheel's colour and rim over Thrift as five required fields: A, R, G and B as
 * doubles with IDs 1 to 4, and RimId as a string with ID 5. Write always sends all five in ID
 * order and closes with a stop marker. Read accepts them in any order and skips unknown IDs and
 * fields of the wrong type. It then throws TProtocolException with INVALID_DATA if any of the five
 * was not read. Neither direction checks the channel range, so a value such as 1.5 or -0.2 passes
 * through unchanged.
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
    /// Custom wheel colour (0..1 channels) and rim.
    /// </summary>
    [Serializable]
    public class WheelPaint : TBase
    {
        /// <summary>
        /// Nothing in this class clamps the channels, so the 0..1 range depends on the code that
        /// sets them.
        /// </summary>
        public double A { get; set; }

        public double R { get; set; }

        public double G { get; set; }

        public double B { get; set; }

        public string RimId { get; set; }

        public WheelPaint() {
        }

        public WheelPaint(double a, double r, double g, double b, string rimId) : this() {
            this.A = a;
            this.R = r;
            this.G = g;
            this.B = b;
            this.RimId = rimId;
        }

        public void Read (TProtocol iprot)
        {
            // There is one presence flag per field, set only when the value was read with the
            // expected wire type. A field that arrived as, say, an i32 therefore counts as
            // missing.
            bool isset_a = false;
            bool isset_r = false;
            bool isset_g = false;
            bool isset_b = false;
            bool isset_rimId = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                // The field ID, not its position, selects the target property, so wire order does
                // not matter. A repeated ID simply overwrites the earlier value.
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.Double) {
                            A = iprot.ReadDouble();
                            isset_a = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Double) {
                            R = iprot.ReadDouble();
                            isset_r = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Double) {
                            G = iprot.ReadDouble();
                            isset_g = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Double) {
                            B = iprot.ReadDouble();
                            isset_b = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        // RimId is stored as read; no lookup or validation of the id happens here.
                        if (field.Type == TType.String) {
                            RimId = iprot.ReadString();
                            isset_rimId = true;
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
            // The checks run in field order and all raise the same INVALID_DATA code, so the
            // exception does not say which field was missing. With both G and B absent, the check
            // for G throws first.
            if (!isset_a)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_r)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_g)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_b)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_rimId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Unlike Read, Write keeps no presence state. Every property is emitted, so default 0.0
        /// channels are sent as real data.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("WheelPaint");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "a";
            field.Type = TType.Double;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(A);
            oprot.WriteFieldEnd();
            field.Name = "r";
            field.Type = TType.Double;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(R);
            oprot.WriteFieldEnd();
            field.Name = "g";
            field.Type = TType.Double;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(G);
            oprot.WriteFieldEnd();
            field.Name = "b";
            field.Type = TType.Double;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(B);
            oprot.WriteFieldEnd();
            field.Name = "rimId";
            field.Type = TType.String;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(RimId);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// The doubles are appended with StringBuilder.Append(double), so their text follows the
        /// current culture's number format.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("WheelPaint(");
            __sb.Append(", A: ");
            __sb.Append(A);
            __sb.Append(", R: ");
            __sb.Append(R);
            __sb.Append(", G: ");
            __sb.Append(G);
            __sb.Append(", B: ");
            __sb.Append(B);
            __sb.Append(", RimId: ");
            __sb.Append(RimId);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
