/*
 * Holds four double channels A, R, G and B plus an integer Coat, and converts them to and from a
 * Thrift protocol stream. Write always emits all five values as fields 1 through 5, then a stop
 * marker. Read accepts the fields in any order and skips anything it does not recognise. It
 * rejects the struct unless each of the five arrived with the expected wire type. The field IDs
 * and types in the two methods must stay matched.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
    /// <summary>
    /// Implementing TBase lets the struct be nested in others and passed through any TProtocol. The
    /// attribute additionally permits ordinary .NET serialization of the five property values.
    /// </summary>
    [Serializable]
    public class Paint : TBase
    {

        /// <summary>
        /// Leaves every channel at 0.0 and Coat at 0 until they are assigned or read from a stream.
        /// </summary>
        public Paint() {
        }

        /// <summary>
        /// Chains to the parameterless constructor and then stores the five values as given; no
        /// range is checked, so channels outside any particular scale are kept unchanged.
        /// </summary>
        public Paint(double a, double r, double g, double b, int coat) : this() {
            this.A = a;
            this.R = r;
            this.G = g;
            this.B = b;
            this.Coat = coat;
        }

        public double A { get; set; }

        public double R { get; set; }

        public double G { get; set; }

        public double B { get; set; }

        public int Coat { get; set; }

        /// <summary>
        /// Matches each field header by its numeric ID, never by its name. An ID outside 1 to 5, or
        /// a known ID with the wrong wire type, is passed to TProtocolUtil.Skip so the stream stays
        /// aligned for the next header. If an ID repeats, the later value overwrites the earlier
        /// one.
        /// </summary>
        public void Read (TProtocol iprot)
        {
            // These local flags record which required fields actually arrived. They are checked
            // only after ReadStructEnd, so the whole struct is consumed before any failure is
            // reported.
            bool isset_a = false;
            bool isset_r = false;
            bool isset_g = false;
            bool isset_b = false;
            bool isset_coat = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                // A Stop header ends the field list and carries no meaningful ID, which is why
                // this test comes before the switch.
                if (field.Type == TType.Stop) { 
                    break;
                }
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
                        // Coat must arrive as a 32-bit integer. For example, a value sent as I64
                        // is skipped, isset_coat stays false, and the checks below then throw.
                        if (field.Type == TType.I32) {
                            Coat = iprot.ReadI32();
                            isset_coat = true;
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
            // All five fields are required. A missing or mistyped one raises TProtocolException
            // with INVALID_DATA, and properties already read before the failure stay assigned on
            // this instance.
            if (!isset_a)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_r)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_g)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_b)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_coat)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Emits every field unconditionally in ID order 1 to 5. One TField is reused, with its
        /// name, type and ID overwritten before each WriteFieldBegin; Read matches on ID and type
        /// alone.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Paint");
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
            field.Name = "coat";
            field.Type = TType.I32;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Coat);
            oprot.WriteFieldEnd();
            // The stop marker is what ends Read's loop. Without it, a reader would treat whatever
            // follows as more fields of this struct.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Builds a one-line debug string of all five values; the doubles are formatted by
        /// StringBuilder.Append using the current culture.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Paint(");
            __sb.Append(", A: ");
            __sb.Append(A);
            __sb.Append(", R: ");
            __sb.Append(R);
            __sb.Append(", G: ");
            __sb.Append(G);
            __sb.Append(", B: ");
            __sb.Append(B);
            __sb.Append(", Coat: ");
            __sb.Append(Coat);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
