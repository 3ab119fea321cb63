/*
 * Holds a PlayerId and a group tournament id string as a Thrift struct. It uses the same two field
 * ids and types as GroupTournamentLeaderboardGetPlayerRequest, but under its own struct name.
 * Fields may arrive in any order, unknown ones are skipped, and only flagged, non-null values are
 * written.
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
  public partial class GroupTournamentLotteryRequest : TBase
  {
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
    private string _groupTournamentId;

    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public string GroupTournamentId { get { return _groupTournamentId; } set { __isset.groupTournamentId = true; this._groupTournamentId = value; } }

    /// <summary>
    /// Flags start false after construction, so a new request writes an empty struct until its
    /// properties are assigned.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId; public bool groupTournamentId; }

    public GroupTournamentLotteryRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // The loop exits only on a Stop field. Every field seen before that is either read or
      // skipped, so the stream stays aligned.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A fresh PlayerId is built and then filled by its own Read, which replaces any
            // previous one.
            if (field.Type == TType.Struct) { PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId(); PlayerId.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // A field 2 of a non-String type is skipped, so GroupTournamentId keeps its previous
            // value.
            if (field.Type == TType.String) { GroupTournamentId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentLotteryRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Assigning PlayerId = null raises the flag, but this null check still leaves field 1 out.
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerId.Write(oprot); oprot.WriteFieldEnd();
      }
      if (GroupTournamentId != null && __isset.groupTournamentId) {
        field.Name = "groupTournamentId"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(GroupTournamentId); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentLotteryRequest(");
      bool __first = true;
      // Mirrors Write's conditions, so the text lists exactly the fields that would be sent.
      if (PlayerId != null && __isset.playerId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      if (GroupTournamentId != null && __isset.groupTournamentId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GroupTournamentId: "); __sb.Append(GroupTournamentId); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
