/*
 * Carries a list of GroupTournamentLeaderboardPlayerInfo rows as field 1 of a Thrift struct. Read
 * builds a new list and, for each element the list header announces, creates a row and calls its
 * Read, so each row parses its own fields from the same stream in sequence. Write sends a
 * struct-typed list header followed by each row's Write. Nothing is sent for the list unless it is
 * both flagged and non-null.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.grouptournament
{
  [Serializable]
  public partial class GroupTournamentLeaderboardResponse : TBase
  {
    private List<GroupTournamentLeaderboardPlayerInfo> _playerInfoList;

    /// <summary>
    /// The setter keeps the caller's list reference, so edits to that list after assignment are
    /// reflected when the response is written.
    /// </summary>
    public List<GroupTournamentLeaderboardPlayerInfo> PlayerInfoList { get { return _playerInfoList; } set { __isset.playerInfoList = true; this._playerInfoList = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerInfoList; }

    public GroupTournamentLeaderboardResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.List) {
              {
                // Any earlier list is replaced, not appended to.
                PlayerInfoList = new List<GroupTournamentLeaderboardPlayerInfo>();
                TList _list109 = iprot.ReadListBegin();
                // Rows are added in stream order, so the list order matches the order the sender
                // wrote them in.
                for( int _i110 = 0; _i110 < _list109.Count; ++_i110)
                {
                  GroupTournamentLeaderboardPlayerInfo _elem111;
                  _elem111 = new GroupTournamentLeaderboardPlayerInfo();
                  // Each row's Read consumes everything up to its own Stop marker, which leaves
                  // the stream positioned at the next row.
                  _elem111.Read(iprot);
                  PlayerInfoList.Add(_elem111);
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
      TStruct struc = new TStruct("GroupTournamentLeaderboardResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // An empty but non-null list is still written, as a header with count 0.
      if (PlayerInfoList != null && __isset.playerInfoList) {
        field.Name = "playerInfoList"; field.Type = TType.List; field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The header carries TType.Struct and the row count. For three rows, the reader expects
          // exactly three nested structs.
          oprot.WriteListBegin(new TList(TType.Struct, PlayerInfoList.Count));
          foreach (GroupTournamentLeaderboardPlayerInfo _iter112 in PlayerInfoList)
          {
            // Every entry must be non-null, since each one is written through its own Write.
            _iter112.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentLeaderboardResponse(");
      bool __first = true;
      // StringBuilder.Append receives the list object itself, not its rows one by one.
      if (PlayerInfoList != null && __isset.playerInfoList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerInfoList: "); __sb.Append(PlayerInfoList); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
