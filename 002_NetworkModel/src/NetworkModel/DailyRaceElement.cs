/*
 * Carries the outcome of one daily race as two required booleans and reads and writes them as a
 * Thrift struct. It keeps no set flags: Write always sends both fields, and Read rejects a struct
 * that lacks either one.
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
    /// One daily race: played and won.
    /// </summary>
    [Serializable]
    public class DailyRaceElement : TBase
    {
        public bool Played { get; set; }

        public bool Result { get; set; }

        public DailyRaceElement() {
        }

        public DailyRaceElement(bool played, bool result) : this() {
            this.Played = played;
            this.Result = result;
        }

        public void Read (TProtocol iprot)
        {
            // These local flags record which required fields arrived with the right wire type. A
            // field of the wrong type is skipped and counts as missing.
            bool isset_played = false;
            bool isset_result = false;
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
                        if (field.Type == TType.Bool) {
                            Played = iprot.ReadBool();
                            isset_played = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Bool) {
                            Result = iprot.ReadBool();
                            isset_result = true;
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
            // The checks run after ReadStructEnd, so the stream is already past this struct when
            // the exception is thrown, and any field already read stays assigned. A struct holding
            // only played passes the first check and fails on the second.
            if (!isset_played)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_result)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Both fields are written even when false. A default instance goes out as played false and
        /// result false, and it reads back without error.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DailyRaceElement");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "played";
            field.Type = TType.Bool;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Played);
            oprot.WriteFieldEnd();
            field.Name = "result";
            field.Type = TType.Bool;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Result);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// The leading separator is printed too, for example "DailyRaceElement(, Played: True,
        /// Result: False)".
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DailyRaceElement(");
            __sb.Append(", Played: ");
            __sb.Append(Played);
            __sb.Append(", Result: ");
            __sb.Append(Result);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
