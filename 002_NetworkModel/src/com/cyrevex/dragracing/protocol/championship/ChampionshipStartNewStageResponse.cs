/*
 * Carries the single yes/no outcome returned for a request to start a new championship stage, and
 * moves it to and from a Thrift protocol stream. Setting Success raises its flag in __isset, and
 * Write and ToString include the field only when that flag is up, so an instance that was never
 * assigned writes a struct holding nothing but the stop marker.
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
  public partial class ChampionshipStartNewStageResponse : TBase
  {
    private bool _success;

    /// <summary>
    /// Assigning any value, even false, marks the field present; Read assigns through this setter,
    /// so a decoded false still counts as sent.
    /// </summary>
    public bool Success { get { return _success; } set { __isset.success = true; this._success = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool success; }

    public ChampionshipStartNewStageResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Fields arrive in any order until the Stop marker; an ID other than 1, or ID 1 with a
      // non-boolean type, is skipped so the stream stays aligned and Success keeps its previous
      // value.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Bool) { Success = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipStartNewStageResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.success) {
        field.Name = "success"; field.Type = TType.Bool; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBool(Success); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipStartNewStageResponse(");
      bool __first = true;
      // Example: after Success = true the result is "ChampionshipStartNewStageResponse(Success:
      // True)"; with the flag down it is "ChampionshipStartNewStageResponse()".
      if (__isset.success) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Success: "); __sb.Append(Success); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
