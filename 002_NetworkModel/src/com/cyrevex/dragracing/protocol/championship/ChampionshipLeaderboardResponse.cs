/*
 * Carries a championship leaderboard as a list of player entries and moves it to and from a Thrift
 * protocol. Read builds the list from field 1 and hands each element to
 * ChampionshipLeaderboardPlayerInfo.Read, which consumes that entry's bytes. Write sends field 1
 * only when the list is non-null and its __isset flag is raised, then ends with a stop marker. The
 * property setter raises that flag, so assigning the list is what makes it eligible for Write and
 * ToString.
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
  public partial class ChampionshipLeaderboardResponse : TBase
  {
    private List<ChampionshipLeaderboardPlayerInfo> _playerInfoList;

    /// <summary>
    /// The flag is raised even when null is assigned; Write and ToString still leave the field out
    /// because they also test for null.
    /// </summary>
    public List<ChampionshipLeaderboardPlayerInfo> PlayerInfoList { get { return _playerInfoList; } set { __isset.playerInfoList = true; this._playerInfoList = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerInfoList; }

    public ChampionshipLeaderboardResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Fields are read until the Stop marker, in whatever order they arrive; any ID other than 1
      // falls to the default branch and is skipped, so extra fields from a sender do not break
      // parsing.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier one, so a repeated field 1 keeps only its last
                // copy; a count of 0 leaves an empty list that is still marked set.
                PlayerInfoList = new List<ChampionshipLeaderboardPlayerInfo>();
                TList _list65 = iprot.ReadListBegin();
                for( int _i66 = 0; _i66 < _list65.Count; ++_i66)
                {
                  ChampionshipLeaderboardPlayerInfo _elem67;
                  _elem67 = new ChampionshipLeaderboardPlayerInfo();
                  // Each element reads its own nested struct, so the stream stays in step only if
                  // that Read consumes exactly one entry.
                  _elem67.Read(iprot);
                  PlayerInfoList.Add(_elem67);
                }
                iprot.ReadListEnd();
              }
            } else { 
              // A field 1 that is not a list is skipped, which leaves the list unchanged and
              // unflagged.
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
      TStruct struc = new TStruct("ChampionshipLeaderboardResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (PlayerInfoList != null && __isset.playerInfoList) {
        field.Name = "playerInfoList"; field.Type = TType.List; field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The header declares Count struct elements, and the loop below writes exactly that
          // many, so a reader's count matches the elements written.
          oprot.WriteListBegin(new TList(TType.Struct, PlayerInfoList.Count));
          foreach (ChampionshipLeaderboardPlayerInfo _iter68 in PlayerInfoList)
          {
            _iter68.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipLeaderboardResponse(");
      bool __first = true;
      // The list is passed to StringBuilder.Append(object), which appends the list object's own
      // ToString result.
      if (PlayerInfoList != null && __isset.playerInfoList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerInfoList: "); __sb.Append(PlayerInfoList); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
