/*
 * Maps a ladder opponent to and from Thrift's field-tagged struct format. Read pulls fields off a
 * TProtocol by numeric ID into the typed properties, Write emits them back with the same IDs and
 * wire types, and ToString renders the same set as text. All three share the __isset flags, which
 * every property setter turns on, and a field counts as present only when its flag is set. The
 * nested RaceDetails value is handled by calling its own Read and Write on the same protocol.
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
  /// A ladder opponent; the rewards are in server units (the client scales them).
  /// </summary>
  [Serializable]
  public partial class Opponent : TBase
  {
    /// <summary>
    /// Read and Write use field IDs 1 to 6 in this declaration order, and _id travels as Thrift
    /// binary under wire type String.
    /// </summary>
    private byte[] _id;
    private int _rank;
    private RaceDetails _raceDetails;
    private int _dailyReward;
    private int _nextReward;
    private int _nextRewardRank;

    /// <summary>
    /// Each setter raises its __isset flag even for 0 or null, so assigning Rank = 0 makes Write
    /// emit field 2 with value 0, while a Rank that was never set is left out entirely.
    /// </summary>
    public byte[] Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public RaceDetails RaceDetails { get { return _raceDetails; } set { __isset.raceDetails = true; this._raceDetails = value; } }
    public int DailyReward { get { return _dailyReward; } set { __isset.dailyReward = true; this._dailyReward = value; } }
    public int NextReward { get { return _nextReward; } set { __isset.nextReward = true; this._nextReward = value; } }
    public int NextRewardRank { get { return _nextRewardRank; } set { __isset.nextRewardRank = true; this._nextRewardRank = value; } }

    /// <summary>
    /// Public so callers can clear a flag directly; setting __isset.dailyReward = false drops field
    /// 4 from Write and ToString while the stored value stays.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id; public bool rank; public bool raceDetails; public bool dailyReward; public bool nextReward; public bool nextRewardRank; }

    public Opponent() {
    }

    /// <summary>
    /// Fills this instance in place and never clears earlier values or flags, so a field absent
    /// from the stream keeps whatever the object held before.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Each pass reads one field header, and the loop ends only on the Stop marker that Write
      // emits last.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A known ID with an unexpected wire type is skipped rather than read, which leaves
            // the property and its flag untouched.
            if (field.Type == TType.String) { Id = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // A fresh RaceDetails replaces any previous one before its own Read consumes the
            // nested struct.
            if (field.Type == TType.Struct) { RaceDetails = new RaceDetails(); RaceDetails.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { DailyReward = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { NextReward = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.I32) { NextRewardRank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown IDs are skipped whole, so input carrying extra fields still parses.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Opponent");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Reference fields need both checks, because setting Id = null raises the flag but still
      // writes nothing.
      if (Id != null && __isset.id) {
        field.Name = "id"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(Id); oprot.WriteFieldEnd();
      }
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      if (RaceDetails != null && __isset.raceDetails) {
        field.Name = "raceDetails"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); RaceDetails.Write(oprot); oprot.WriteFieldEnd();
      }
      if (__isset.dailyReward) {
        field.Name = "dailyReward"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(DailyReward); oprot.WriteFieldEnd();
      }
      if (__isset.nextReward) {
        field.Name = "nextReward"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(NextReward); oprot.WriteFieldEnd();
      }
      if (__isset.nextRewardRank) {
        field.Name = "nextRewardRank"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(NextRewardRank); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// With only Rank = 3 and DailyReward = 100 set, the result is Opponent(Rank: 3, DailyReward:
    /// 100).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Opponent(");
      bool __first = true;
      if (Id != null && __isset.id) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (RaceDetails != null && __isset.raceDetails) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceDetails: "); __sb.Append(RaceDetails); }
      if (__isset.dailyReward) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("DailyReward: "); __sb.Append(DailyReward); }
      if (__isset.nextReward) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("NextReward: "); __sb.Append(NextReward); }
      if (__isset.nextRewardRank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("NextRewardRank: "); __sb.Append(NextRewardRank); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
