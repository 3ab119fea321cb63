/*
 * Carries a player identifier and a BalanceInfo structure as a Thrift struct with two optional
 * fields. Read walks the incoming field stream up to the Stop marker and fills properties by field
 * ID. Write emits only fields that are both non-null and flagged in __isset, so the two methods
 * keep which fields are present as well as their values. Within the class, only the property
 * setters raise the flags, which is why Read assigns through them rather than through the backing
 * fields.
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
  public partial class BalanceInfoRequest : TBase
  {
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
    private com.selsario.analytics.BalanceInfo _balanceInfo;

    /// <summary>
    /// Assigning any value, including null, marks the field as set, but Write still omits it while
    /// the reference is null.
    /// </summary>
    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public com.selsario.analytics.BalanceInfo BalanceInfo { get { return _balanceInfo; } set { __isset.balanceInfo = true; this._balanceInfo = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId; public bool balanceInfo; }

    public BalanceInfoRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Each pass consumes one field header and dispatches by ID, so the order of fields on the
      // wire does not matter. The loop ends only on the Stop type.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A fresh PlayerId is created before reading, so an earlier instance is never mutated.
            // If field 1 arrives with a non-struct type it is skipped, and the old value and flag
            // stay as they were.
            if (field.Type == TType.Struct) { PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId(); PlayerId.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Struct) { BalanceInfo = new com.selsario.analytics.BalanceInfo(); BalanceInfo.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown IDs are skipped by their declared type, so a peer that adds fields does not
          // break this reader.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("BalanceInfoRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerId.Write(oprot); oprot.WriteFieldEnd();
      }
      if (BalanceInfo != null && __isset.balanceInfo) {
        field.Name = "balanceInfo"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); BalanceInfo.Write(oprot); oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends the reader's loop on the other side, and it is written even
      // when no field was.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists only the fields Write would emit, separated by commas through the __first flag.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BalanceInfoRequest(");
      bool __first = true;
      if (PlayerId != null && __isset.playerId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      if (BalanceInfo != null && __isset.balanceInfo) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BalanceInfo: "); __sb.Append(BalanceInfo); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
