/*
 * Describes one leaderboard row: rank, nickname, victory points, championship car class, car rank
 * and boosters. The six fields are optional and keyed by IDs 1 to 6. Read fills them through the
 * setters, so each decoded field is flagged in __isset. Write emits the integers and the enum
 * whenever they are flagged, but the string and the list only when they are also non-null.
 * ChampionshipLeaderboardGetPlayerResponse calls Read and Write on this type inside its own field
 * frame.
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
  public partial class ChampionshipLeaderboardPlayerInfo : TBase
  {
    /// <summary>
    /// The int and enum fields start at 0 and have no null state, so their flags alone show
    /// presence.
    /// </summary>
    private int _rank;
    private string _nickName;
    private int _victoryPoints;
    /// <summary>
    /// Stored as a ChampionshipCarClass but carried as an I32; a default instance holds 0, which is
    /// not one of the listed members.
    /// </summary>
    private ChampionshipCarClass _carClass;
    private int _carRank;
    private List<BoosterType> _boosters;

    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public string NickName { get { return _nickName; } set { __isset.nickName = true; this._nickName = value; } }
    public int VictoryPoints { get { return _victoryPoints; } set { __isset.victoryPoints = true; this._victoryPoints = value; } }
    public ChampionshipCarClass CarClass { get { return _carClass; } set { __isset.carClass = true; this._carClass = value; } }
    public int CarRank { get { return _carRank; } set { __isset.carRank = true; this._carRank = value; } }
    public List<BoosterType> Boosters { get { return _boosters; } set { __isset.boosters = true; this._boosters = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool rank; public bool nickName; public bool victoryPoints; public bool carClass; public bool carRank; public bool boosters; }

    public ChampionshipLeaderboardPlayerInfo() {
    }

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
            if (field.Type == TType.String) { NickName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { VictoryPoints = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            // The cast accepts any integer, so a number outside 11 to 16 is kept as an unnamed
            // enum value rather than rejected.
            if (field.Type == TType.I32) { CarClass = (ChampionshipCarClass)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { CarRank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.List) {
              {
                // Each field 6 starts a fresh list, so repeats replace rather than merge, and a
                // zero-count header leaves an empty, flagged list.
                Boosters = new List<BoosterType>();
                TList _list61 = iprot.ReadListBegin();
                for( int _i62 = 0; _i62 < _list61.Count; ++_i62)
                {
                  BoosterType _elem63;
                  // Elements are I32 values cast to BoosterType with no range check.
                  _elem63 = (BoosterType)iprot.ReadI32();
                  Boosters.Add(_elem63);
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
      TStruct struc = new TStruct("ChampionshipLeaderboardPlayerInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Rank is sent whenever it was assigned, even as 0, while a row whose Rank was never set
      // leaves the field out.
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      // A null nickname is dropped even if flagged, while an empty string is written.
      if (NickName != null && __isset.nickName) {
        field.Name = "nickName"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(NickName); oprot.WriteFieldEnd();
      }
      if (__isset.victoryPoints) {
        field.Name = "victoryPoints"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(VictoryPoints); oprot.WriteFieldEnd();
      }
      if (__isset.carClass) {
        field.Name = "carClass"; field.Type = TType.I32; field.ID = 4;
        // The enum goes out as its underlying int, so Chapter3 is written as 13, which Read casts
        // back.
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)CarClass); oprot.WriteFieldEnd();
      }
      if (__isset.carRank) {
        field.Name = "carRank"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(CarRank); oprot.WriteFieldEnd();
      }
      if (Boosters != null && __isset.boosters) {
        field.Name = "boosters"; field.Type = TType.List; field.ID = 6;
        oprot.WriteFieldBegin(field);
        {
          // The list header fixes the count at Boosters.Count, and the loop writes exactly that
          // many I32 values.
          oprot.WriteListBegin(new TList(TType.I32, Boosters.Count));
          foreach (BoosterType _iter64 in Boosters)
          {
            oprot.WriteI32((int)_iter64);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Lists fields in ID order with comma separators. For example, a row with only Rank 5 and
    /// NickName "Ace" prints "ChampionshipLeaderboardPlayerInfo(Rank: 5, NickName: Ace)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipLeaderboardPlayerInfo(");
      bool __first = true;
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (NickName != null && __isset.nickName) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("NickName: "); __sb.Append(NickName); }
      if (__isset.victoryPoints) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("VictoryPoints: "); __sb.Append(VictoryPoints); }
      if (__isset.carClass) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CarClass: "); __sb.Append(CarClass); }
      if (__isset.carRank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CarRank: "); __sb.Append(CarRank); }
      if (Boosters != null && __isset.boosters) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Boosters: "); __sb.Append(Boosters); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
