/*
 * Lottery outcome with five optional fields. Rank (id 1), RaceCount (2) and RaceTotalCount (3) are
 * 32-bit integers, WinChance (4) is a double and RealCash (5) is a 32-bit integer. Each setter
 * raises its __isset flag, and Read assigns only the fields whose wire type matches. Write and
 * ToString emit only flagged fields, in id order. Nothing in this class relates the values to each
 * other, so no check ties RaceCount to RaceTotalCount or limits the range of WinChance.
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
  public partial class LotteryResponse : TBase
  {
    private int _rank;
    private int _raceCount;
    private int _raceTotalCount;
    private double _winChance;
    private int _realCash;

    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public int RaceCount { get { return _raceCount; } set { __isset.raceCount = true; this._raceCount = value; } }
    public int RaceTotalCount { get { return _raceTotalCount; } set { __isset.raceTotalCount = true; this._raceTotalCount = value; } }
    public double WinChance { get { return _winChance; } set { __isset.winChance = true; this._winChance = value; } }
    public int RealCash { get { return _realCash; } set { __isset.realCash = true; this._realCash = value; } }

    /// <summary>
    /// Five independent flags. A receiver can tell a sent zero from a missing field only by reading
    /// these.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rank; public bool raceCount; public bool raceTotalCount; public bool winChance; public bool realCash; }

    public LotteryResponse() {
    }

    /// <summary>
    /// Types are checked per id. If field 4 arrives as I32 instead of Double, it is skipped,
    /// leaving WinChance 0.0 with __isset.winChance false, and the other fields still decode
    /// normally.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { RaceCount = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { RaceTotalCount = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.Double) { WinChance = iprot.ReadDouble(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { RealCash = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("LotteryResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      if (__isset.raceCount) {
        field.Name = "raceCount"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RaceCount); oprot.WriteFieldEnd();
      }
      if (__isset.raceTotalCount) {
        field.Name = "raceTotalCount"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RaceTotalCount); oprot.WriteFieldEnd();
      }
      // WriteDouble carries the full double value, so fractional chances such as 0.25 are kept as
      // they are.
      if (__isset.winChance) {
        field.Name = "winChance"; field.Type = TType.Double; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteDouble(WinChance); oprot.WriteFieldEnd();
      }
      if (__isset.realCash) {
        field.Name = "realCash"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RealCash); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("LotteryResponse(");
      bool __first = true;
      // With only Rank 2 and WinChance 0.25 set, the result is "LotteryResponse(Rank: 2,
      // WinChance: 0.25)". Append formats the double with the current culture, so the decimal
      // separator can differ between machines.
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (__isset.raceCount) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceCount: "); __sb.Append(RaceCount); }
      if (__isset.raceTotalCount) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceTotalCount: "); __sb.Append(RaceTotalCount); }
      if (__isset.winChance) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("WinChance: "); __sb.Append(WinChance); }
      if (__isset.realCash) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RealCash: "); __sb.Append(RealCash); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
