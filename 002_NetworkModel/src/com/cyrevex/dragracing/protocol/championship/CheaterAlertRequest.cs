/*
 * Reports a player together with a log of BalanceDelta records: the player as a nested PlayerId
 * struct under ID 1, and the log as a list of structs under ID 2. Read and Write walk the list
 * element by element, delegating each entry's encoding to BalanceDelta's own Read and Write. On
 * Write, each field is gated by its __isset flag plus a non-null check.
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
  public partial class CheaterAlertRequest : TBase
  {
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
    /// <summary>
    /// Entries are kept in the order they arrive on the wire and are written back in list order.
    /// </summary>
    private List<com.selsario.analytics.BalanceDelta> _balanceLog;

    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public List<com.selsario.analytics.BalanceDelta> BalanceLog { get { return _balanceLog; } set { __isset.balanceLog = true; this._balanceLog = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId; public bool balanceLog; }

    public CheaterAlertRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) { PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId(); PlayerId.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // The log is replaced, not appended to, whenever field 2 is read. The header count
                // fixes how many BalanceDelta structs follow, so a count of 0 yields an empty but
                // flagged list.
                BalanceLog = new List<com.selsario.analytics.BalanceDelta>();
                TList _list77 = iprot.ReadListBegin();
                for( int _i78 = 0; _i78 < _list77.Count; ++_i78)
                {
                  com.selsario.analytics.BalanceDelta _elem79;
                  _elem79 = new com.selsario.analytics.BalanceDelta();
                  // Each BalanceDelta consumes its own struct body, leaving the stream at the next
                  // element or at the list end.
                  _elem79.Read(iprot);
                  BalanceLog.Add(_elem79);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("CheaterAlertRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerId.Write(oprot); oprot.WriteFieldEnd();
      }
      // An empty but non-null log is still written, as a list header with a count of 0; a null log
      // omits field 2 entirely.
      if (BalanceLog != null && __isset.balanceLog) {
        field.Name = "balanceLog"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, BalanceLog.Count));
          foreach (com.selsario.analytics.BalanceDelta _iter80 in BalanceLog)
          {
            _iter80.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CheaterAlertRequest(");
      bool __first = true;
      if (PlayerId != null && __isset.playerId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      // The list is appended through its own ToString, so its type name appears rather than its
      // entries.
      if (BalanceLog != null && __isset.balanceLog) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BalanceLog: "); __sb.Append(BalanceLog); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
