/*
 * Response message with one optional bool, RequestResult, at field ID 1. Write and ToString check
 * the __isset.requestResult flag that the setter raises, and Read assigns through that setter.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.championship
{
  [Serializable]
  public partial class AddTicketsToPlayerResponse : TBase
  {
    private bool _requestResult;

    public bool RequestResult { get { return _requestResult; } set { __isset.requestResult = true; this._requestResult = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool requestResult; }

    public AddTicketsToPlayerResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A field 1 of another wire type is skipped, which leaves RequestResult false and
            // unflagged, so Write then omits it entirely.
            if (field.Type == TType.Bool) { RequestResult = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("AddTicketsToPlayerResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // The flag lets an explicit false be sent. A response whose setter was never called writes
      // only the stop marker.
      if (__isset.requestResult) {
        field.Name = "requestResult"; field.Type = TType.Bool; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBool(RequestResult); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AddTicketsToPlayerResponse(");
      bool __first = true;
      // With the flag clear, ToString gives only the class name and empty parentheses.
      if (__isset.requestResult) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequestResult: "); __sb.Append(RequestResult); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
