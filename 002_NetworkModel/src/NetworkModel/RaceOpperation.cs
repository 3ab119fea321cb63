/*
 * Carries one gear-shift record of four numeric values and converts it to and from a Thrift
 * protocol. Write always emits all four values as fields 1 to 4 in a fixed order. Read accepts
 * them in any order and checks each ID against its expected wire type. After the stop marker, Read
 * throws INVALID_DATA if any of the four never arrived with the right type, so a record is either
 * complete or rejected. RaceInfo reads and writes these records for its gear list and its nitro
 * entry.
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
    /// One driver action in a race: gear, overrevs so far, rpm and race time in seconds.
    /// </summary>
    [Serializable]
    public class RaceOpperation : TBase
    {
        /// <summary>
        /// Field 1, an I32 on the wire.
        /// </summary>
        public int Gear { get; set; }

        /// <summary>
        /// Field 2, an I32 on the wire.
        /// </summary>
        public int OverrevsCount { get; set; }

        /// <summary>
        /// Field 3, a double on the wire.
        /// </summary>
        public double SwitchRpm { get; set; }

        /// <summary>
        /// Field 4, a double on the wire; every field is required, so there are no isset flags.
        /// </summary>
        public double Time { get; set; }

        public RaceOpperation() {
        }

        /// <summary>
        /// Fills all four required values; the parameterless constructor leaves them at 0, which
        /// Write still sends.
        /// </summary>
        public RaceOpperation(int gear, int overrevsCount, double switchRpm, double time) : this() {
            this.Gear = gear;
            this.OverrevsCount = overrevsCount;
            this.SwitchRpm = switchRpm;
            this.Time = time;
        }

        public void Read (TProtocol iprot)
        {
            // One flag per required field; each turns true only when its ID arrives with the
            // matching type.
            bool isset_gear = false;
            bool isset_overrevsCount = false;
            bool isset_switchRpm = false;
            bool isset_time = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                // A field with the right ID but the wrong type is skipped like an unknown one. For
                // example, a stream with gear, overrevsCount and time correct but switchRpm sent
                // as an I32 is read to the end, leaves isset_switchRpm false, and throws below.
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.I32) {
                            Gear = iprot.ReadI32();
                            isset_gear = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            OverrevsCount = iprot.ReadI32();
                            isset_overrevsCount = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Double) {
                            SwitchRpm = iprot.ReadDouble();
                            isset_switchRpm = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Double) {
                            Time = iprot.ReadDouble();
                            isset_time = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown IDs are skipped whole, whatever their type.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // The checks run in field order, so when several fields are missing the throw comes
            // from the first one.
            if (!isset_gear)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_overrevsCount)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_switchRpm)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_time)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("RaceOpperation");
            oprot.WriteStructBegin(struc);
            // One TField is reused for all four fields, with its name, type and ID overwritten
            // before each WriteFieldBegin.
            TField field = new TField();
            field.Name = "gear";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Gear);
            oprot.WriteFieldEnd();
            field.Name = "overrevsCount";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(OverrevsCount);
            oprot.WriteFieldEnd();
            field.Name = "switchRpm";
            field.Type = TType.Double;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(SwitchRpm);
            oprot.WriteFieldEnd();
            field.Name = "time";
            field.Type = TType.Double;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Time);
            oprot.WriteFieldEnd();
            // The stop marker is what ends the reading loop in Read.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            // Lists all four values in field order; for example, Gear 3 and OverrevsCount 1 appear
            // as ", Gear: 3, OverrevsCount: 1".
            StringBuilder __sb = new StringBuilder("RaceOpperation(");
            __sb.Append(", Gear: ");
            __sb.Append(Gear);
            __sb.Append(", OverrevsCount: ");
            __sb.Append(OverrevsCount);
            __sb.Append(", SwitchRpm: ");
            __sb.Append(SwitchRpm);
            __sb.Append(", Time: ");
            __sb.Append(Time);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
