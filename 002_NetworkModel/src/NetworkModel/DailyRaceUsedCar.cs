/*
 * Names one car model already used in the daily race and moves that single required string through
 * a Thrift protocol. Read fails unless field 1 arrives as a string, and Write always sends it.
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
    /// A car model used in the daily race.
    /// </summary>
    [Serializable]
    public class DailyRaceUsedCar : TBase
    {
        public string Model { get; set; }

        public DailyRaceUsedCar() {
        }

        public DailyRaceUsedCar(string model) : this() {
            this.Model = model;
        }

        public void Read (TProtocol iprot)
        {
            // This flag is set only when field 1 has the string wire type. Any other type for that
            // ID is skipped and leaves the field counted as missing.
            bool isset_model = false;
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
                        if (field.Type == TType.String) {
                            Model = iprot.ReadString();
                            isset_model = true;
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
            // The exception is thrown after the struct end has been consumed. An empty struct,
            // holding only the stop marker, fails here.
            if (!isset_model)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DailyRaceUsedCar");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "model";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            // Model is passed on as it is, with no null check in this method.
            oprot.WriteString(Model);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DailyRaceUsedCar(");
            __sb.Append(", Model: ");
            __sb.Append(Model);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
