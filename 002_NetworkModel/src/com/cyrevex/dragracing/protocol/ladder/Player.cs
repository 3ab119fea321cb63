/*
 * Carries the player's ladder state across a Thrift TProtocol. Read decodes field IDs 1 to 12 into
 * typed properties, Write encodes the set ones back under the same IDs, and ToString lists that
 * same set in the same order. Presence is tracked by the __isset struct: the property setters
 * switch flags on, and Read sets them by going through those setters. Write and ToString consult
 * only these flags, plus a null check for the one reference-typed field, so an unset counter and a
 * counter set to 0 stay distinct on the wire. The nested CollectedDailyReward struct is read and
 * written by its own methods on the same protocol, so the whole tree moves in one pass.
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
  /// The player's ladder state; times are Java milliseconds.
  /// </summary>
  [Serializable]
  public partial class Player : TBase
  {
    /// <summary>
    /// Declaration order matches wire IDs 1 to 12. All counters and ranks are 32-bit, except
    /// _timeDayStarted, the only I64 field, and _cheater, a Thrift bool.
    /// </summary>
    private int _rank;
    private int _rankLastSuccessfulGame;
    private int _attemptsLeftThisDay;
    private int _attemptsPurchasesThisDay;
    private long _timeDayStarted;
    private int _dailyReward;
    private int _nextReward;
    private int _nextRewardRank;
    private int _racesLostSinceLastSuccessfulGame;
    private int _racesTotalSinceLastSuccessfulGame;
    private CollectedDailyReward _collectedDailyReward;
    private bool _cheater;

    /// <summary>
    /// Every setter marks its field present, so even AttemptsLeftThisDay = 0 or Cheater = false
    /// gets serialized afterwards; only writing to __isset directly lowers a flag.
    /// </summary>
    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public int RankLastSuccessfulGame { get { return _rankLastSuccessfulGame; } set { __isset.rankLastSuccessfulGame = true; this._rankLastSuccessfulGame = value; } }
    public int AttemptsLeftThisDay { get { return _attemptsLeftThisDay; } set { __isset.attemptsLeftThisDay = true; this._attemptsLeftThisDay = value; } }
    public int AttemptsPurchasesThisDay { get { return _attemptsPurchasesThisDay; } set { __isset.attemptsPurchasesThisDay = true; this._attemptsPurchasesThisDay = value; } }
    public long TimeDayStarted { get { return _timeDayStarted; } set { __isset.timeDayStarted = true; this._timeDayStarted = value; } }
    public int DailyReward { get { return _dailyReward; } set { __isset.dailyReward = true; this._dailyReward = value; } }
    public int NextReward { get { return _nextReward; } set { __isset.nextReward = true; this._nextReward = value; } }
    public int NextRewardRank { get { return _nextRewardRank; } set { __isset.nextRewardRank = true; this._nextRewardRank = value; } }
    public int RacesLostSinceLastSuccessfulGame { get { return _racesLostSinceLastSuccessfulGame; } set { __isset.racesLostSinceLastSuccessfulGame = true; this._racesLostSinceLastSuccessfulGame = value; } }
    public int RacesTotalSinceLastSuccessfulGame { get { return _racesTotalSinceLastSuccessfulGame; } set { __isset.racesTotalSinceLastSuccessfulGame = true; this._racesTotalSinceLastSuccessfulGame = value; } }
    public CollectedDailyReward CollectedDailyReward { get { return _collectedDailyReward; } set { __isset.collectedDailyReward = true; this._collectedDailyReward = value; } }
    public bool Cheater { get { return _cheater; } set { __isset.cheater = true; this._cheater = value; } }

    /// <summary>
    /// Public and mutable, so setting __isset.cheater = false hides field 12 from Write and
    /// ToString without changing the stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rank; public bool rankLastSuccessfulGame; public bool attemptsLeftThisDay; public bool attemptsPurchasesThisDay; public bool timeDayStarted; public bool dailyReward; public bool nextReward; public bool nextRewardRank; public bool racesLostSinceLastSuccessfulGame; public bool racesTotalSinceLastSuccessfulGame; public bool collectedDailyReward; public bool cheater; }

    /// <summary>
    /// Leaves every value at its default and every flag false, so Write on a fresh instance emits
    /// only the Stop marker.
    /// </summary>
    public Player() {
    }

    /// <summary>
    /// Decodes into this existing object without clearing it first, so reusing one Player for
    /// several messages leaves fields missing from the newer message at their older values, still
    /// flagged.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Handles one field header per pass until the Stop marker; each case must consume exactly
      // that field's payload, or the next header would be misread.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { RankLastSuccessfulGame = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { AttemptsLeftThisDay = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { AttemptsPurchasesThisDay = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            // Only an I64 payload is accepted here, so a field 5 sent as I32 is skipped and
            // TimeDayStarted and its flag stay unchanged.
            if (field.Type == TType.I64) { TimeDayStarted = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.I32) { DailyReward = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            if (field.Type == TType.I32) { NextReward = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 8:
            if (field.Type == TType.I32) { NextRewardRank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 9:
            if (field.Type == TType.I32) { RacesLostSinceLastSuccessfulGame = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 10:
            if (field.Type == TType.I32) { RacesTotalSinceLastSuccessfulGame = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 11:
            // A new CollectedDailyReward instance replaces any earlier one before reading, so
            // nested values never merge with stale ones.
            if (field.Type == TType.Struct) { CollectedDailyReward = new CollectedDailyReward(); CollectedDailyReward.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 12:
            if (field.Type == TType.Bool) { Cheater = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // IDs outside 1 to 12 are skipped along with their payload, so extra fields do not break
          // parsing.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Emits set fields in ascending ID order, each wrapped in WriteFieldBegin and WriteFieldEnd
    /// with the name, type and ID that Read expects; one TField is reused and overwritten for every
    /// field.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Player");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Value-typed fields depend only on the flag, so after Rank = 0 this writes field 1 as I32
      // with value 0.
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      if (__isset.rankLastSuccessfulGame) {
        field.Name = "rankLastSuccessfulGame"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RankLastSuccessfulGame); oprot.WriteFieldEnd();
      }
      if (__isset.attemptsLeftThisDay) {
        field.Name = "attemptsLeftThisDay"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(AttemptsLeftThisDay); oprot.WriteFieldEnd();
      }
      if (__isset.attemptsPurchasesThisDay) {
        field.Name = "attemptsPurchasesThisDay"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(AttemptsPurchasesThisDay); oprot.WriteFieldEnd();
      }
      if (__isset.timeDayStarted) {
        field.Name = "timeDayStarted"; field.Type = TType.I64; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI64(TimeDayStarted); oprot.WriteFieldEnd();
      }
      if (__isset.dailyReward) {
        field.Name = "dailyReward"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(DailyReward); oprot.WriteFieldEnd();
      }
      if (__isset.nextReward) {
        field.Name = "nextReward"; field.Type = TType.I32; field.ID = 7;
        oprot.WriteFieldBegin(field); oprot.WriteI32(NextReward); oprot.WriteFieldEnd();
      }
      if (__isset.nextRewardRank) {
        field.Name = "nextRewardRank"; field.Type = TType.I32; field.ID = 8;
        oprot.WriteFieldBegin(field); oprot.WriteI32(NextRewardRank); oprot.WriteFieldEnd();
      }
      if (__isset.racesLostSinceLastSuccessfulGame) {
        field.Name = "racesLostSinceLastSuccessfulGame"; field.Type = TType.I32; field.ID = 9;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RacesLostSinceLastSuccessfulGame); oprot.WriteFieldEnd();
      }
      if (__isset.racesTotalSinceLastSuccessfulGame) {
        field.Name = "racesTotalSinceLastSuccessfulGame"; field.Type = TType.I32; field.ID = 10;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RacesTotalSinceLastSuccessfulGame); oprot.WriteFieldEnd();
      }
      // The only reference-typed field also needs a non-null value, so assigning null sets the
      // flag but still omits field 11.
      if (CollectedDailyReward != null && __isset.collectedDailyReward) {
        field.Name = "collectedDailyReward"; field.Type = TType.Struct; field.ID = 11;
        oprot.WriteFieldBegin(field); CollectedDailyReward.Write(oprot); oprot.WriteFieldEnd();
      }
      // Written whenever flagged, so an explicit false is sent instead of being left for the
      // reader to default.
      if (__isset.cheater) {
        field.Name = "cheater"; field.Type = TType.Bool; field.ID = 12;
        oprot.WriteFieldBegin(field); oprot.WriteBool(Cheater); oprot.WriteFieldEnd();
      }
      // The Stop marker ends the reading loop on the other side; without it the reader would run
      // past the struct.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists only flagged fields in ID order, with a comma only between entries. Rank = 5 and
    /// Cheater = true give Player(Rank: 5, Cheater: True), and a fresh Player gives Player().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Player(");
      bool __first = true;
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (__isset.rankLastSuccessfulGame) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RankLastSuccessfulGame: "); __sb.Append(RankLastSuccessfulGame); }
      if (__isset.attemptsLeftThisDay) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("AttemptsLeftThisDay: "); __sb.Append(AttemptsLeftThisDay); }
      if (__isset.attemptsPurchasesThisDay) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("AttemptsPurchasesThisDay: "); __sb.Append(AttemptsPurchasesThisDay); }
      if (__isset.timeDayStarted) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("TimeDayStarted: "); __sb.Append(TimeDayStarted); }
      if (__isset.dailyReward) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("DailyReward: "); __sb.Append(DailyReward); }
      if (__isset.nextReward) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("NextReward: "); __sb.Append(NextReward); }
      if (__isset.nextRewardRank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("NextRewardRank: "); __sb.Append(NextRewardRank); }
      if (__isset.racesLostSinceLastSuccessfulGame) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RacesLostSinceLastSuccessfulGame: "); __sb.Append(RacesLostSinceLastSuccessfulGame); }
      if (__isset.racesTotalSinceLastSuccessfulGame) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RacesTotalSinceLastSuccessfulGame: "); __sb.Append(RacesTotalSinceLastSuccessfulGame); }
      // The nested struct is rendered through its own ToString via StringBuilder.Append(object).
      if (CollectedDailyReward != null && __isset.collectedDailyReward) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CollectedDailyReward: "); __sb.Append(CollectedDailyReward); }
      if (__isset.cheater) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Cheater: "); __sb.Append(Cheater); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
