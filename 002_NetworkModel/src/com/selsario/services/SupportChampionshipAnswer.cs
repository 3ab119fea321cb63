/*
 * Struct with a single optional string, RequestId, in field 1. A missing field never makes Read
 * fail: an empty struct leaves RequestId null and unflagged, and Write then sends only the Stop
 * marker.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.services
{
  [Serializable]
  public partial class SupportChampionshipAnswer : TBase
  {
    private string _requestId;

    /// <summary>
    /// The setter flags the field even when given null. Write and ToString check for null as well,
    /// so a null RequestId is never sent.
    /// </summary>
    public string RequestId { get { return _requestId; } set { __isset.requestId = true; this._requestId = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool requestId; }

    public SupportChampionshipAnswer() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A field 1 of any type other than string is skipped, which leaves RequestId unset.
            if (field.Type == TType.String) { RequestId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SupportChampionshipAnswer");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (RequestId != null && __isset.requestId) {
        field.Name = "requestId"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(RequestId); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SupportChampionshipAnswer(");
      bool __first = true;
      // With RequestId unset the text is just "SupportChampionshipAnswer()".
      if (RequestId != null && __isset.requestId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequestId: "); __sb.Append(RequestId); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
