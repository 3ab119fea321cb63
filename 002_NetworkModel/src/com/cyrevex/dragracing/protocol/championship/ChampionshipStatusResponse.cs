/*
 * Bundles the reply to a championship status request: the current ChampionshipStatus, up to two
 * ChampionshipResult records, the server clock and a flag for queued championships. Nested structs
 * decode and encode themselves through their own Read and Write, called from inside this struct's
 * field loop, so the whole reply is read in one pass over the protocol. Each setter raises its
 * flag in __isset. Write and ToString include only flagged fields, and object fields also need a
 * non-null value.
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
  public partial class ChampionshipStatusResponse : TBase
  {
    private ChampionshipStatus _status;
    private ChampionshipResult _lastResult;
    /// <summary>
    /// LastResult and LastLastResult share the ChampionshipResult type and differ only in field IDs
    /// 2 and 3; swapping those IDs would swap the two records on decode.
    /// </summary>
    private ChampionshipResult _lastLastResult;
    /// <summary>
    /// This is a 64-bit value on the wire (I64); the code attaches no unit or epoch to it.
    /// </summary>
    private long _currentServerTime;
    private bool _isHaveQueuedChampionships;

    public ChampionshipStatus Status { get { return _status; } set { __isset.status = true; this._status = value; } }
    public ChampionshipResult LastResult { get { return _lastResult; } set { __isset.lastResult = true; this._lastResult = value; } }
    public ChampionshipResult LastLastResult { get { return _lastLastResult; } set { __isset.lastLastResult = true; this._lastLastResult = value; } }
    public long CurrentServerTime { get { return _currentServerTime; } set { __isset.currentServerTime = true; this._currentServerTime = value; } }
    public bool IsHaveQueuedChampionships { get { return _isHaveQueuedChampionships; } set { __isset.isHaveQueuedChampionships = true; this._isHaveQueuedChampionships = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool status; public bool lastResult; public bool lastLastResult; public bool currentServerTime; public bool isHaveQueuedChampionships; }

    public ChampionshipStatusResponse() {
    }

    /// <summary>
    /// Decodes in place without a reset, so fields missing from the stream keep their earlier
    /// values and flags.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Each nested struct is built new and then reads its own fields up to its own stop
            // marker, leaving the stream at this field's end so ReadFieldEnd lines up.
            if (field.Type == TType.Struct) { Status = new ChampionshipStatus(); Status.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Struct) { LastResult = new ChampionshipResult(); LastResult.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.Struct) { LastLastResult = new ChampionshipResult(); LastLastResult.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            // The value is accepted only with wire type I64; a 32-bit encoding of the time would
            // be skipped, leaving CurrentServerTime unset.
            if (field.Type == TType.I64) { CurrentServerTime = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.Bool) { IsHaveQueuedChampionships = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipStatusResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (Status != null && __isset.status) {
        field.Name = "status"; field.Type = TType.Struct; field.ID = 1;
        // Status.Write writes a complete nested struct, including its own stop marker, between
        // this field's begin and end.
        oprot.WriteFieldBegin(field); Status.Write(oprot); oprot.WriteFieldEnd();
      }
      if (LastResult != null && __isset.lastResult) {
        field.Name = "lastResult"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); LastResult.Write(oprot); oprot.WriteFieldEnd();
      }
      if (LastLastResult != null && __isset.lastLastResult) {
        field.Name = "lastLastResult"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); LastLastResult.Write(oprot); oprot.WriteFieldEnd();
      }
      // Value fields depend only on the flag, so a time of 0 that was explicitly assigned is still
      // written.
      if (__isset.currentServerTime) {
        field.Name = "currentServerTime"; field.Type = TType.I64; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI64(CurrentServerTime); oprot.WriteFieldEnd();
      }
      if (__isset.isHaveQueuedChampionships) {
        field.Name = "isHaveQueuedChampionships"; field.Type = TType.Bool; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteBool(IsHaveQueuedChampionships); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipStatusResponse(");
      bool __first = true;
      // Nested structs print through their own ToString; for example, "Status:
      // ChampionshipStatus(Day: 2)" appears when only Day is set on Status.
      if (Status != null && __isset.status) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Status: "); __sb.Append(Status); }
      if (LastResult != null && __isset.lastResult) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("LastResult: "); __sb.Append(LastResult); }
      if (LastLastResult != null && __isset.lastLastResult) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("LastLastResult: "); __sb.Append(LastLastResult); }
      if (__isset.currentServerTime) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentServerTime: "); __sb.Append(CurrentServerTime); }
      if (__isset.isHaveQueuedChampionships) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("IsHaveQueuedChampionships: "); __sb.Append(IsHaveQueuedChampionships); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
