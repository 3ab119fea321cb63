/*
 * Returns a player's championship standing as four optional 32-bit integers: rank, participant
 * count, total score and a bonus percentage for purchased boosters. Because these are value types,
 * __isset alone decides presence. Write emits a field only if its setter ran, so an explicit zero
 * is sent while a never-assigned field is omitted. Read restores the flags by assigning through
 * the setters. Field IDs 1 to 4 must stay aligned between Read and Write.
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
  public partial class ChampionshipBonusResponse : TBase
  {
    /// <summary>
    /// The backing fields default to 0, and without the matching __isset flag that 0 means absent
    /// rather than a real value.
    /// </summary>
    private int _rank;
    private int _participants;
    private int _scoreTotal;
    private int _bonusPurchasedBoosterInPercent;

    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public int Participants { get { return _participants; } set { __isset.participants = true; this._participants = value; } }
    public int ScoreTotal { get { return _scoreTotal; } set { __isset.scoreTotal = true; this._scoreTotal = value; } }
    public int BonusPurchasedBoosterInPercent { get { return _bonusPurchasedBoosterInPercent; } set { __isset.bonusPurchasedBoosterInPercent = true; this._bonusPurchasedBoosterInPercent = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rank; public bool participants; public bool scoreTotal; public bool bonusPurchasedBoosterInPercent; }

    public ChampionshipBonusResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // If field 1 arrives with a non-I32 type it is skipped, so Rank keeps its previous
            // value and flag.
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Participants = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { ScoreTotal = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { BonusPurchasedBoosterInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown IDs are skipped, so a sender may add fields beyond 4.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipBonusResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // An int cannot be null, so the flag is the only gate; setting Rank = 0 still writes the
      // field.
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      if (__isset.participants) {
        field.Name = "participants"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Participants); oprot.WriteFieldEnd();
      }
      if (__isset.scoreTotal) {
        field.Name = "scoreTotal"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(ScoreTotal); oprot.WriteFieldEnd();
      }
      if (__isset.bonusPurchasedBoosterInPercent) {
        field.Name = "bonusPurchasedBoosterInPercent"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(BonusPurchasedBoosterInPercent); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Prints only flagged fields. For example, Rank set to 3 and ScoreTotal set to 120 give
    /// "ChampionshipBonusResponse(Rank: 3, ScoreTotal: 120)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipBonusResponse(");
      bool __first = true;
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (__isset.participants) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Participants: "); __sb.Append(Participants); }
      if (__isset.scoreTotal) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ScoreTotal: "); __sb.Append(ScoreTotal); }
      if (__isset.bonusPurchasedBoosterInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusPurchasedBoosterInPercent: "); __sb.Append(BonusPurchasedBoosterInPercent); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
