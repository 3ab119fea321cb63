/*
 * Carries the outcome of a championship race: the player's rank and how it changed, the
 * participant count, score totals before and after bonus, and five bonus percentages. The class
 * moves these to and from a Thrift protocol under field IDs 1 to 11. All eleven fields are 32-bit
 * ints with no reference fields, so Write and ToString decide inclusion by __isset flags alone.
 * Those flags are raised by the property setters, which Read also uses, so a decoded response
 * marks exactly the fields it received with the I32 type. The class only stores these numbers and
 * does no arithmetic between them.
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
  /// <summary>
  /// Victory points after a race; the Bonus*InPercent fields break the earned score down.
  /// </summary>
  [Serializable]
  public partial class ChampionshipRaceResponse : TBase
  {
    /// <summary>
    /// Every backing field starts at 0, so only the matching __isset flag tells a received 0 apart
    /// from a field that never arrived.
    /// </summary>
    private int _rank;
    private int _rankEarned;
    private int _participants;
    private int _scoreTotal;
    /// <summary>
    /// The score fields are independent ints; nothing here derives ScoreEearnedWithBonus from the
    /// base score and the percentages, so whoever fills them keeps them consistent.
    /// </summary>
    private int _scoreEearnedWithoutBonus;
    private int _scoreEearnedWithBonus;
    /// <summary>
    /// The percentages are stored as plain ints and sent as they are, with no range check or
    /// scaling in this class.
    /// </summary>
    private int _bonusPreviousChampionshipInPercent;
    private int _bonusCarClassInPercent;
    private int _bonusCarInPercent;
    private int _bonusRaceCarInPercent;
    private int _bonusPurchasedBoosterInPercent;

    /// <summary>
    /// Assigning through a property is what marks the field for Write; setting a backing field
    /// directly changes the value without flagging it.
    /// </summary>
    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public int RankEarned { get { return _rankEarned; } set { __isset.rankEarned = true; this._rankEarned = value; } }
    public int Participants { get { return _participants; } set { __isset.participants = true; this._participants = value; } }
    public int ScoreTotal { get { return _scoreTotal; } set { __isset.scoreTotal = true; this._scoreTotal = value; } }
    public int ScoreEearnedWithoutBonus { get { return _scoreEearnedWithoutBonus; } set { __isset.scoreEearnedWithoutBonus = true; this._scoreEearnedWithoutBonus = value; } }
    public int ScoreEearnedWithBonus { get { return _scoreEearnedWithBonus; } set { __isset.scoreEearnedWithBonus = true; this._scoreEearnedWithBonus = value; } }
    public int BonusPreviousChampionshipInPercent { get { return _bonusPreviousChampionshipInPercent; } set { __isset.bonusPreviousChampionshipInPercent = true; this._bonusPreviousChampionshipInPercent = value; } }
    public int BonusCarClassInPercent { get { return _bonusCarClassInPercent; } set { __isset.bonusCarClassInPercent = true; this._bonusCarClassInPercent = value; } }
    public int BonusCarInPercent { get { return _bonusCarInPercent; } set { __isset.bonusCarInPercent = true; this._bonusCarInPercent = value; } }
    public int BonusRaceCarInPercent { get { return _bonusRaceCarInPercent; } set { __isset.bonusRaceCarInPercent = true; this._bonusRaceCarInPercent = value; } }
    public int BonusPurchasedBoosterInPercent { get { return _bonusPurchasedBoosterInPercent; } set { __isset.bonusPurchasedBoosterInPercent = true; this._bonusPurchasedBoosterInPercent = value; } }

    /// <summary>
    /// Public flags; clearing one hides the field from Write and ToString while its value stays.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rank; public bool rankEarned; public bool participants; public bool scoreTotal; public bool scoreEearnedWithoutBonus; public bool scoreEearnedWithBonus; public bool bonusPreviousChampionshipInPercent; public bool bonusCarClassInPercent; public bool bonusCarInPercent; public bool bonusRaceCarInPercent; public bool bonusPurchasedBoosterInPercent; }

    public ChampionshipRaceResponse() {
    }

    /// <summary>
    /// Fields are dispatched on field.ID alone, and the field name is never compared, so IDs, not
    /// names, must match what the sender uses.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A field with the right ID but a non-I32 type is skipped, which leaves the property
            // at 0 and its flag false.
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { RankEarned = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { Participants = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { ScoreTotal = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { ScoreEearnedWithoutBonus = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            // ScoreEearnedWithBonus is read independently of the other score fields; any of them
            // can be missing while the rest are present.
            if (field.Type == TType.I32) { ScoreEearnedWithBonus = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            if (field.Type == TType.I32) { BonusPreviousChampionshipInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 8:
            if (field.Type == TType.I32) { BonusCarClassInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 9:
            if (field.Type == TType.I32) { BonusCarInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 10:
            if (field.Type == TType.I32) { BonusRaceCarInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 11:
            // ID 11 is the last known field; anything higher reaches the default branch below.
            if (field.Type == TType.I32) { BonusPurchasedBoosterInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown IDs are skipped by their declared type, so extra fields from a sender do not
          // stop parsing.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        // ReadFieldEnd follows every field, including skipped ones, to keep the protocol framing
        // balanced.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipRaceResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Each field is written whenever its flag is set, so an explicitly assigned 0 rank or 0
      // percent is still sent.
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      if (__isset.rankEarned) {
        field.Name = "rankEarned"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RankEarned); oprot.WriteFieldEnd();
      }
      if (__isset.participants) {
        field.Name = "participants"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Participants); oprot.WriteFieldEnd();
      }
      if (__isset.scoreTotal) {
        field.Name = "scoreTotal"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(ScoreTotal); oprot.WriteFieldEnd();
      }
      if (__isset.scoreEearnedWithoutBonus) {
        field.Name = "scoreEearnedWithoutBonus"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(ScoreEearnedWithoutBonus); oprot.WriteFieldEnd();
      }
      if (__isset.scoreEearnedWithBonus) {
        field.Name = "scoreEearnedWithBonus"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(ScoreEearnedWithBonus); oprot.WriteFieldEnd();
      }
      if (__isset.bonusPreviousChampionshipInPercent) {
        field.Name = "bonusPreviousChampionshipInPercent"; field.Type = TType.I32; field.ID = 7;
        oprot.WriteFieldBegin(field); oprot.WriteI32(BonusPreviousChampionshipInPercent); oprot.WriteFieldEnd();
      }
      if (__isset.bonusCarClassInPercent) {
        field.Name = "bonusCarClassInPercent"; field.Type = TType.I32; field.ID = 8;
        oprot.WriteFieldBegin(field); oprot.WriteI32(BonusCarClassInPercent); oprot.WriteFieldEnd();
      }
      if (__isset.bonusCarInPercent) {
        field.Name = "bonusCarInPercent"; field.Type = TType.I32; field.ID = 9;
        oprot.WriteFieldBegin(field); oprot.WriteI32(BonusCarInPercent); oprot.WriteFieldEnd();
      }
      if (__isset.bonusRaceCarInPercent) {
        field.Name = "bonusRaceCarInPercent"; field.Type = TType.I32; field.ID = 10;
        oprot.WriteFieldBegin(field); oprot.WriteI32(BonusRaceCarInPercent); oprot.WriteFieldEnd();
      }
      if (__isset.bonusPurchasedBoosterInPercent) {
        field.Name = "bonusPurchasedBoosterInPercent"; field.Type = TType.I32; field.ID = 11;
        oprot.WriteFieldBegin(field); oprot.WriteI32(BonusPurchasedBoosterInPercent); oprot.WriteFieldEnd();
      }
      // The stop marker ends the struct and is what ends the reader's field loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipRaceResponse(");
      // __first adds ", " only between printed fields; for example, with only Rank 3 and
      // Participants 50 set, the result is "ChampionshipRaceResponse(Rank: 3, Participants: 50)".
      bool __first = true;
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (__isset.rankEarned) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RankEarned: "); __sb.Append(RankEarned); }
      if (__isset.participants) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Participants: "); __sb.Append(Participants); }
      if (__isset.scoreTotal) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ScoreTotal: "); __sb.Append(ScoreTotal); }
      if (__isset.scoreEearnedWithoutBonus) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ScoreEearnedWithoutBonus: "); __sb.Append(ScoreEearnedWithoutBonus); }
      if (__isset.scoreEearnedWithBonus) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ScoreEearnedWithBonus: "); __sb.Append(ScoreEearnedWithBonus); }
      if (__isset.bonusPreviousChampionshipInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusPreviousChampionshipInPercent: "); __sb.Append(BonusPreviousChampionshipInPercent); }
      if (__isset.bonusCarClassInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusCarClassInPercent: "); __sb.Append(BonusCarClassInPercent); }
      if (__isset.bonusCarInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusCarInPercent: "); __sb.Append(BonusCarInPercent); }
      if (__isset.bonusRaceCarInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusRaceCarInPercent: "); __sb.Append(BonusRaceCarInPercent); }
      if (__isset.bonusPurchasedBoosterInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusPurchasedBoosterInPercent: "); __sb.Append(BonusPurchasedBoosterInPercent); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
