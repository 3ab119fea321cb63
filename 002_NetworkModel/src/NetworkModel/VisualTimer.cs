/*
 * Carries a timer value over Thrift. Write emits StartTime as field 1 (i64) and Duration as field
 * 2 (i32), then a stop marker, and Read consumes the same layout from any TProtocol. Both fields
 * are required on input. Read throws TProtocolException with INVALID_DATA if either is absent or
 * arrived with another wire type. Write keeps no presence flags and always sends both values, so a
 * timer built with the empty constructor goes out as 0 and 0.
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
    /// A countdown started at StartTime (ticks) running Duration seconds.
    /// </summary>
    [Serializable]
    public class VisualTimer : TBase
    {
        public long StartTime { get; set; }

        public int Duration { get; set; }

        public VisualTimer() {
        }

        public VisualTimer(long startTime, int duration) : this() {
            this.StartTime = startTime;
            this.Duration = duration;
        }

        public void Read (TProtocol iprot)
        {
            // These local flags track only this one Read call, so reading into a reused instance
            // still requires both fields to be present in this message.
            bool isset_startTime = false;
            bool isset_duration = false;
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
                        // A field with ID 1 but another wire type is skipped, not converted.
                        // StartTime keeps its previous value and the flag stays false, so Read
                        // fails after the loop.
                        if (field.Type == TType.I64) {
                            StartTime = iprot.ReadI64();
                            isset_startTime = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            Duration = iprot.ReadI32();
                            isset_duration = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown field IDs are skipped whole, so messages carrying extra fields still
                    // parse.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // These checks run only after ReadStructEnd, so the whole struct has been consumed
            // from the stream even when the exception is thrown.
            if (!isset_startTime)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_duration)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("VisualTimer");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "startTime";
            field.Type = TType.I64;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(StartTime);
            oprot.WriteFieldEnd();
            field.Name = "duration";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Duration);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("VisualTimer(");
            __sb.Append(", StartTime: ");
            __sb.Append(StartTime);
            __sb.Append(", Duration: ");
            __sb.Append(Duration);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
