/*
 * Holds one prize bracket, keyed by a rank or a rank percentage, with the car, cash, crate, mod
 * and score-boost amounts it pays, and moves it to and from a Thrift protocol. Every property
 * setter raises the matching __isset flag, and Write and ToString emit only flagged fields, so an
 * assigned 0 is sent while a field that was never assigned is left out. Read assigns through the
 * properties, so each field it accepts ends up flagged the same way. The nine fields use IDs 1 to
 * 9 in declaration order; Write emits them in that order and always finishes with a stop marker.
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
  /// A prize bracket: the rank (or the top percent of ranks) it is paid for and what it pays.
  /// </summary>
  [Serializable]
  public partial class ChampionshipPrize : TBase
  {
    /// <summary>
    /// The backing fields start at 0 or null; only __isset tells a received 0 apart from a field
    /// that never arrived.
    /// </summary>
    private int _rank;
    private int _rankInPercent;
    private string _car;
    private int _cash;
    private int _realCash;
    private int _ironCrates;
    private int _platinumCrates;
    private int _silverMods;
    private int _nextChampionshipScoreBoostInPercent;

    /// <summary>
    /// Writing through these properties is what marks a field for sending; assigning a backing
    /// field directly would change the value without flagging it.
    /// </summary>
    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public int RankInPercent { get { return _rankInPercent; } set { __isset.rankInPercent = true; this._rankInPercent = value; } }
    public string Car { get { return _car; } set { __isset.car = true; this._car = value; } }
    public int Cash { get { return _cash; } set { __isset.cash = true; this._cash = value; } }
    public int RealCash { get { return _realCash; } set { __isset.realCash = true; this._realCash = value; } }
    public int IronCrates { get { return _ironCrates; } set { __isset.ironCrates = true; this._ironCrates = value; } }
    public int PlatinumCrates { get { return _platinumCrates; } set { __isset.platinumCrates = true; this._platinumCrates = value; } }
    public int SilverMods { get { return _silverMods; } set { __isset.silverMods = true; this._silverMods = value; } }
    public int NextChampionshipScoreBoostInPercent { get { return _nextChampionshipScoreBoostInPercent; } set { __isset.nextChampionshipScoreBoostInPercent = true; this._nextChampionshipScoreBoostInPercent = value; } }

    /// <summary>
    /// The flags are public, so clearing one by hand hides that field from Write and ToString while
    /// its value stays in place.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rank; public bool rankInPercent; public bool car; public bool cash; public bool realCash; public bool ironCrates; public bool platinumCrates; public bool silverMods; public bool nextChampionshipScoreBoostInPercent; }

    public ChampionshipPrize() {
    }

    /// <summary>
    /// Each field is matched by ID and then checked for its expected wire type; on a mismatch the
    /// value is skipped, so the property keeps its default and stays unflagged.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // For example, a rank sent as I32 7 sets Rank to 7 and __isset.rank to true; the same
            // ID sent as a string is skipped and leaves Rank at 0, unflagged.
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { RankInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // Car is the only text field; it is read as a string, and the cash, crate and percent
            // fields around it are 32-bit ints.
            if (field.Type == TType.String) { Car = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { Cash = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { RealCash = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.I32) { IronCrates = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            if (field.Type == TType.I32) { PlatinumCrates = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 8:
            if (field.Type == TType.I32) { SilverMods = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 9:
            if (field.Type == TType.I32) { NextChampionshipScoreBoostInPercent = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown IDs are skipped by their declared type, so a prize that carries extra fields
          // still parses.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        // ReadFieldEnd runs after every field, including the skipped ones, so the protocol's field
        // framing stays balanced.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipPrize");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // The value fields are written whenever their flag is set, with no range check, so 0 or a
      // negative rank goes out as given.
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      if (__isset.rankInPercent) {
        field.Name = "rankInPercent"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RankInPercent); oprot.WriteFieldEnd();
      }
      // Car needs both a non-null value and its flag; after Car = null the flag is true, but Write
      // still omits the field, so a reader sees car as unset.
      if (Car != null && __isset.car) {
        field.Name = "car"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(Car); oprot.WriteFieldEnd();
      }
      if (__isset.cash) {
        field.Name = "cash"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Cash); oprot.WriteFieldEnd();
      }
      if (__isset.realCash) {
        field.Name = "realCash"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RealCash); oprot.WriteFieldEnd();
      }
      if (__isset.ironCrates) {
        field.Name = "ironCrates"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(IronCrates); oprot.WriteFieldEnd();
      }
      if (__isset.platinumCrates) {
        field.Name = "platinumCrates"; field.Type = TType.I32; field.ID = 7;
        oprot.WriteFieldBegin(field); oprot.WriteI32(PlatinumCrates); oprot.WriteFieldEnd();
      }
      if (__isset.silverMods) {
        field.Name = "silverMods"; field.Type = TType.I32; field.ID = 8;
        oprot.WriteFieldBegin(field); oprot.WriteI32(SilverMods); oprot.WriteFieldEnd();
      }
      if (__isset.nextChampionshipScoreBoostInPercent) {
        field.Name = "nextChampionshipScoreBoostInPercent"; field.Type = TType.I32; field.ID = 9;
        oprot.WriteFieldBegin(field); oprot.WriteI32(NextChampionshipScoreBoostInPercent); oprot.WriteFieldEnd();
      }
      // The stop marker ends the struct; the Read loop above depends on it to know when to return.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipPrize(");
      bool __first = true;
      // __first adds the comma separator only between the fields that appear; for example, with
      // just Car "x" and Cash 5 set, the result is "ChampionshipPrize(Car: x, Cash: 5)".
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (__isset.rankInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RankInPercent: "); __sb.Append(RankInPercent); }
      if (Car != null && __isset.car) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Car: "); __sb.Append(Car); }
      if (__isset.cash) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Cash: "); __sb.Append(Cash); }
      if (__isset.realCash) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RealCash: "); __sb.Append(RealCash); }
      if (__isset.ironCrates) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("IronCrates: "); __sb.Append(IronCrates); }
      if (__isset.platinumCrates) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlatinumCrates: "); __sb.Append(PlatinumCrates); }
      if (__isset.silverMods) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SilverMods: "); __sb.Append(SilverMods); }
      if (__isset.nextChampionshipScoreBoostInPercent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("NextChampionshipScoreBoostInPercent: "); __sb.Append(NextChampionshipScoreBoostInPercent); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
