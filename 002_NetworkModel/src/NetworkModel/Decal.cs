/*
 * Describes one decal placed on a car, with its identifier, placement, mirroring and colour, and
 * moves it through a Thrift protocol as nine required fields. Read collects the fields in any
 * order, skipping unknown IDs and mistyped values, then refuses the struct unless all nine
 * arrived. Write always sends all nine in ID order. DecalLayers reads and writes lists of these,
 * so a single incomplete decal makes the whole layer read fail.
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
    /// A placed decal: position and scale in thousandths, angle in 1/90 degree, colour bytes.
    /// </summary>
    [Serializable]
    public class Decal : TBase
    {
        /// <summary>
        /// This is a short integer on the wire, ranging from -32768 to 32767, as are X, Y, Angle
        /// and Scale.
        /// </summary>
        public short ShortDecalId { get; set; }

        public short X { get; set; }

        public short Y { get; set; }

        public short Angle { get; set; }

        public short Scale { get; set; }

        public bool Flipped { get; set; }

        /// <summary>
        /// The colour channels are signed bytes ranging from -128 to 127. A 0 to 255 value has to
        /// be converted before it is stored here: 200 is carried as -56, and 255 as -1.
        /// </summary>
        public sbyte R { get; set; }

        public sbyte G { get; set; }

        public sbyte B { get; set; }

        public Decal() {
        }

        /// <summary>
        /// Sets all nine required fields at once. The parameterless constructor leaves them at zero
        /// and false, and Write would send those values as they are.
        /// </summary>
        public Decal(short shortDecalId, short x, short y, short angle, short scale, bool flipped, sbyte r, sbyte g, sbyte b) : this() {
            this.ShortDecalId = shortDecalId;
            this.X = x;
            this.Y = y;
            this.Angle = angle;
            this.Scale = scale;
            this.Flipped = flipped;
            this.R = r;
            this.G = g;
            this.B = b;
        }

        public void Read (TProtocol iprot)
        {
            // There is one flag per required field. A field counts only when its ID arrives with
            // the expected wire type: I16 for the first five, Bool for Flipped and Byte for the
            // colours.
            bool isset_shortDecalId = false;
            bool isset_x = false;
            bool isset_y = false;
            bool isset_angle = false;
            bool isset_scale = false;
            bool isset_flipped = false;
            bool isset_r = false;
            bool isset_g = false;
            bool isset_b = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                // A repeated ID overwrites the earlier value, so the last occurrence wins.
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.I16) {
                            ShortDecalId = iprot.ReadI16();
                            isset_shortDecalId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I16) {
                            X = iprot.ReadI16();
                            isset_x = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I16) {
                            Y = iprot.ReadI16();
                            isset_y = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I16) {
                            Angle = iprot.ReadI16();
                            isset_angle = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I16) {
                            Scale = iprot.ReadI16();
                            isset_scale = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Bool) {
                            Flipped = iprot.ReadBool();
                            isset_flipped = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        // The colour fields expect the Byte wire type. A value sent as a wider
                        // integer type is skipped and then fails the presence check below.
                        if (field.Type == TType.Byte) {
                            R = iprot.ReadByte();
                            isset_r = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.Byte) {
                            G = iprot.ReadByte();
                            isset_g = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 9:
                        if (field.Type == TType.Byte) {
                            B = iprot.ReadByte();
                            isset_b = true;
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
            // The checks run in field ID order after ReadStructEnd, so the first missing field in
            // that order triggers the throw. The exception does not say which field was absent,
            // and fields read before the failure stay assigned on this instance.
            if (!isset_shortDecalId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_x)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_y)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_angle)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_scale)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_flipped)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_r)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_g)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_b)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Write has no presence check and sends every field, including zero values, so its output
        /// always passes Read's nine checks.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Decal");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "shortDecalId";
            field.Type = TType.I16;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI16(ShortDecalId);
            oprot.WriteFieldEnd();
            field.Name = "x";
            field.Type = TType.I16;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI16(X);
            oprot.WriteFieldEnd();
            field.Name = "y";
            field.Type = TType.I16;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI16(Y);
            oprot.WriteFieldEnd();
            field.Name = "angle";
            field.Type = TType.I16;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteI16(Angle);
            oprot.WriteFieldEnd();
            field.Name = "scale";
            field.Type = TType.I16;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteI16(Scale);
            oprot.WriteFieldEnd();
            field.Name = "flipped";
            field.Type = TType.Bool;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Flipped);
            oprot.WriteFieldEnd();
            field.Name = "r";
            field.Type = TType.Byte;
            field.ID = 7;
            oprot.WriteFieldBegin(field);
            // WriteByte takes the signed value unchanged, which matches ReadByte on the reading
            // side.
            oprot.WriteByte(R);
            oprot.WriteFieldEnd();
            field.Name = "g";
            field.Type = TType.Byte;
            field.ID = 8;
            oprot.WriteFieldBegin(field);
            oprot.WriteByte(G);
            oprot.WriteFieldEnd();
            field.Name = "b";
            field.Type = TType.Byte;
            field.ID = 9;
            oprot.WriteFieldBegin(field);
            oprot.WriteByte(B);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// The output starts "Decal(, ShortDecalId: " and appends each value in ID order. Colour
        /// channels print signed, for example "R: -56".
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Decal(");
            __sb.Append(", ShortDecalId: ");
            __sb.Append(ShortDecalId);
            __sb.Append(", X: ");
            __sb.Append(X);
            __sb.Append(", Y: ");
            __sb.Append(Y);
            __sb.Append(", Angle: ");
            __sb.Append(Angle);
            __sb.Append(", Scale: ");
            __sb.Append(Scale);
            __sb.Append(", Flipped: ");
            __sb.Append(Flipped);
            __sb.Append(", R: ");
            __sb.Append(R);
            __sb.Append(", G: ");
            __sb.Append(G);
            __sb.Append(", B: ");
            __sb.Append(B);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
