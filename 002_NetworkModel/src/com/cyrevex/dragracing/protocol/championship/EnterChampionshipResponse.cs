/*
 * Reply to the championship-entry request with three optional fields: a bool RequestResult (id 1),
 * a 32-bit TicketsCount (id 2) and a 64-bit NextTicketTTL (id 3). Each setter raises its __isset
 * flag, and Read assigns through the setters only when a field arrives with the expected type.
 * Write and ToString emit only flagged fields. A reader can tell "not sent" from false or zero
 * only through __isset.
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
  public partial class EnterChampionshipResponse : TBase
  {
    /// <summary>
    /// Backing fields. Their defaults of false, 0 and 0 look the same as sent values unless __isset
    /// is consulted.
    /// </summary>
    private bool _requestResult;
    private int _ticketsCount;
    private long _nextTicketTTL;

    public bool RequestResult { get { return _requestResult; } set { __isset.requestResult = true; this._requestResult = value; } }
    public int TicketsCount { get { return _ticketsCount; } set { __isset.ticketsCount = true; this._ticketsCount = value; } }
    public long NextTicketTTL { get { return _nextTicketTTL; } set { __isset.nextTicketTTL = true; this._nextTicketTTL = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool requestResult; public bool ticketsCount; public bool nextTicketTTL; }

    public EnterChampionshipResponse() {
    }

    /// <summary>
    /// Fields may come in any order or be missing, and an unknown id or wrong wire type is skipped.
    /// For example, a reply carrying only field 2 as I32 with value 3 gives TicketsCount 3, with
    /// RequestResult left false and __isset.requestResult false.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Bool) { RequestResult = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { TicketsCount = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I64) { NextTicketTTL = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("EnterChampionshipResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Each block is independent, so any subset of the three fields may appear on the wire,
      // always in id order.
      if (__isset.requestResult) {
        field.Name = "requestResult"; field.Type = TType.Bool; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBool(RequestResult); oprot.WriteFieldEnd();
      }
      if (__isset.ticketsCount) {
        field.Name = "ticketsCount"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(TicketsCount); oprot.WriteFieldEnd();
      }
      if (__isset.nextTicketTTL) {
        field.Name = "nextTicketTTL"; field.Type = TType.I64; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI64(NextTicketTTL); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("EnterChampionshipResponse(");
      bool __first = true;
      // __first puts ", " only between printed fields. With only TicketsCount 3 and NextTicketTTL
      // 60 set, the result is "EnterChampionshipResponse(TicketsCount: 3, NextTicketTTL: 60)".
      if (__isset.requestResult) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequestResult: "); __sb.Append(RequestResult); }
      if (__isset.ticketsCount) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("TicketsCount: "); __sb.Append(TicketsCount); }
      if (__isset.nextTicketTTL) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("NextTicketTTL: "); __sb.Append(NextTicketTTL); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
