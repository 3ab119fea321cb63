/*
 * Describes a paged leaderboard query as a Thrift struct: a PlayerId, a group tournament id
 * string, and integer Offset and Count. Read fills whichever of the four fields appear in the
 * stream with matching types and skips the rest. Write emits them in id order, guarding the two
 * references with null checks and the two integers only with their __isset flags. No value is
 * checked here, so any integer, including zero or a negative one, reaches the wire as given.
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
  public partial class GroupTournamentLeaderboardRequest : TBase
  {
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
    private string _groupTournamentId;
    /// <summary>
    /// Offset and Count have no bounds here. An unset Count is left off the wire rather than sent
    /// as 0.
    /// </summary>
    private int _offset;
    private int _count;

    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public string GroupTournamentId { get { return _groupTournamentId; } set { __isset.groupTournamentId = true; this._groupTournamentId = value; } }
    /// <summary>
    /// Only these setters raise the flags. Writing _offset or _count directly changes the value
    /// without it ever being sent.
    /// </summary>
    public int Offset { get { return _offset; } set { __isset.offset = true; this._offset = value; } }
    public int Count { get { return _count; } set { __isset.count = true; this._count = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId; public bool groupTournamentId; public bool offset; public bool count; }

    public GroupTournamentLeaderboardRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Read never clears fields first. Reusing one instance for several messages keeps any field
      // the newer stream leaves out.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // PlayerId is replaced by a fresh instance before its own Read runs, so nothing of an
            // earlier PlayerId survives.
            if (field.Type == TType.Struct) { PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId(); PlayerId.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { GroupTournamentId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { Offset = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            // Field 4 must arrive as I32; any other type is skipped and Count keeps its prior
            // value and flag.
            if (field.Type == TType.I32) { Count = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentLeaderboardRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerId.Write(oprot); oprot.WriteFieldEnd();
      }
      if (GroupTournamentId != null && __isset.groupTournamentId) {
        field.Name = "groupTournamentId"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(GroupTournamentId); oprot.WriteFieldEnd();
      }
      // Offset = 0 set through the property is written. A default 0 that was never assigned is
      // not.
      if (__isset.offset) {
        field.Name = "offset"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Offset); oprot.WriteFieldEnd();
      }
      if (__isset.count) {
        field.Name = "count"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Count); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      // WriteFieldStop comes before WriteStructEnd so the reader's loop in Read ends on the Stop
      // marker.
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentLeaderboardRequest(");
      bool __first = true;
      if (PlayerId != null && __isset.playerId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      if (GroupTournamentId != null && __isset.groupTournamentId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GroupTournamentId: "); __sb.Append(GroupTournamentId); }
      if (__isset.offset) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Offset: "); __sb.Append(Offset); }
      // With only Offset = 40 and Count = 20 set, the text is
      // GroupTournamentLeaderboardRequest(Offset: 40, Count: 20).
      if (__isset.count) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Count: "); __sb.Append(Count); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
