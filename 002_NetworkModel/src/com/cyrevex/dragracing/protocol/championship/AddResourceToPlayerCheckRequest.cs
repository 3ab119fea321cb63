/*
 * Request message with one optional field, a PlayerId struct at ID 1. Read walks field headers
 * until the stop marker and builds a new PlayerId through that type's own Read. Write sends the
 * field only when it was set through the property and is non-null, so an empty request is just a
 * stop marker.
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
  public partial class AddResourceToPlayerCheckRequest : TBase
  {
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;

    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId; }

    public AddResourceToPlayerCheckRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // The for header reads the next field header on each pass and ends on TType.Stop, so
      // ReadFieldEnd runs only for real fields.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) { PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId(); PlayerId.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("AddResourceToPlayerCheckRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerId.Write(oprot); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AddResourceToPlayerCheckRequest(");
      bool __first = true;
      // __first suppresses the separator before the first printed field. With PlayerId unset, the
      // result is just the class name and empty parentheses.
      if (PlayerId != null && __isset.playerId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
