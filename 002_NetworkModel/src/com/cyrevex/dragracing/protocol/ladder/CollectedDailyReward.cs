/*
 * Carries a 64-bit time and two 32-bit integers for one collected daily reward as a Thrift struct.
 * The setters raise presence flags. Read assigns a value only when both its id and its wire type
 * match: I64 for id 1, I32 for ids 2 and 3. Write and ToString include exactly the flagged values.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.ladder
{
  /// <summary>
  /// A daily reward the server has paid: when (Java ms), how much and for which rank.
  /// </summary>
  [Serializable]
  public partial class CollectedDailyReward : TBase
  {
    private long _time;
    private int _reward;
    private int _rank;

    /// <summary>
    /// Time uses a 64-bit field and the I64 wire type, while Reward and Rank use I32; changing any
    /// width breaks the matching type check in Read.
    /// </summary>
    public long Time { get { return _time; } set { __isset.time = true; this._time = value; } }
    public int Reward { get { return _reward; } set { __isset.reward = true; this._reward = value; } }
    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool time; public bool reward; public bool rank; }

    public CollectedDailyReward() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // An I32 value sent for id 1 fails the I64 check and is skipped, so Time stays 0 and
            // unflagged.
            if (field.Type == TType.I64) { Time = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Reward = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("CollectedDailyReward");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Value types are never null, so the flag alone decides whether each field is written, and
      // flagged zeros still go out.
      if (__isset.time) {
        field.Name = "time"; field.Type = TType.I64; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI64(Time); oprot.WriteFieldEnd();
      }
      if (__isset.reward) {
        field.Name = "reward"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Reward); oprot.WriteFieldEnd();
      }
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      // The Stop marker closes the struct and ends the reader's field loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CollectedDailyReward(");
      bool __first = true;
      // Example: with Time 1000 and Rank 3 set and Reward unset, the output is
      // CollectedDailyReward(Time: 1000, Rank: 3).
      if (__isset.time) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Time: "); __sb.Append(Time); }
      if (__isset.reward) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Reward: "); __sb.Append(Reward); }
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
