/*
 * Carries a best time, a double, for a CarClass and Distance pair over Thrift, with all three
 * fields required. Read decodes fields in any order, tracks which ones arrived in local flags and
 * throws once the struct ends if any is missing. Write always emits all three in ID order. There
 * is no __isset state, since nothing is optional.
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
    /// Best time of a car class over one distance.
    /// </summary>
    [Serializable]
    public class TimeStat : TBase
    {
        /// <summary>
        /// Plain auto-properties with no presence tracking: Write sends whatever they hold, so a
        /// default instance writes BestTime as 0.
        /// </summary>
        public string CarClass { get; set; }

        public string Distance { get; set; }

        public double BestTime { get; set; }

        public TimeStat() {
        }

        /// <summary>
        /// Sets every required field so the instance has a value for each before Write.
        /// </summary>
        public TimeStat(string carClass, string distance, double bestTime) : this() {
            this.CarClass = carClass;
            this.Distance = distance;
            this.BestTime = bestTime;
        }

        public void Read (TProtocol iprot)
        {
            // Local presence flags live only for this call; they exist to enforce the required
            // fields after the loop.
            bool isset_carClass = false;
            bool isset_distance = false;
            bool isset_bestTime = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                // The Stop marker ends the field list; apart from exceptions thrown by the
                // protocol calls, it is the loop's only exit.
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        if (field.Type == TType.String) {
                            CarClass = iprot.ReadString();
                            isset_carClass = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.String) {
                            Distance = iprot.ReadString();
                            isset_distance = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        // Field 3 must arrive as a Double; an I32 under ID 3 is skipped and then
                        // counts as missing.
                        if (field.Type == TType.Double) {
                            BestTime = iprot.ReadDouble();
                            isset_bestTime = true;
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
            // Checks run after ReadStructEnd, so the whole struct is consumed first. The first
            // missing field throws TProtocolException with INVALID_DATA, and properties already
            // read stay set on the instance.
            if (!isset_carClass)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_distance)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_bestTime)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("TimeStat");
            oprot.WriteStructBegin(struc);
            // One TField is reused for every header, its Name, Type and ID overwritten before each
            // WriteFieldBegin.
            TField field = new TField();
            field.Name = "carClass";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(CarClass);
            oprot.WriteFieldEnd();
            field.Name = "distance";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Distance);
            oprot.WriteFieldEnd();
            field.Name = "bestTime";
            field.Type = TType.Double;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(BestTime);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            // Prints all three values in declaration order without presence checks, since a
            // successful Read leaves none absent.
            StringBuilder __sb = new StringBuilder("TimeStat(");
            __sb.Append(", CarClass: ");
            __sb.Append(CarClass);
            __sb.Append(", Distance: ");
            __sb.Append(Distance);
            __sb.Append(", BestTime: ");
            __sb.Append(BestTime);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
