/*
 * Pairs a group tournament id string with a GroupTournamentPrize struct, and the setter of each
 * raises its presence flag. For field 2, Read creates a fresh GroupTournamentPrize and delegates
 * to its Read. Write delegates back to Prize.Write, and ToString appends the prize through its own
 * ToString.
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
  public partial class GroupTournamentUserReward : TBase
  {
    private string _groupTournamentId;
    private GroupTournamentPrize _prize;

    public string GroupTournamentId { get { return _groupTournamentId; } set { __isset.groupTournamentId = true; this._groupTournamentId = value; } }
    /// <summary>
    /// Setting Prize to null still raises the flag, but Write and ToString skip it, because both
    /// also require a non-null value.
    /// </summary>
    public GroupTournamentPrize Prize { get { return _prize; } set { __isset.prize = true; this._prize = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool groupTournamentId; public bool prize; }

    public GroupTournamentUserReward() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The id string is read only when the wire type is String; any other type is skipped
            // and the flag stays false.
            if (field.Type == TType.String) { GroupTournamentId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Each read of id 2 builds a new prize object that replaces any previous one, so
            // nested values are never merged.
            if (field.Type == TType.Struct) { Prize = new GroupTournamentPrize(); Prize.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentUserReward");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Fields go out in id order, 1 then 2, though Read accepts them in either order.
      if (GroupTournamentId != null && __isset.groupTournamentId) {
        field.Name = "groupTournamentId"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(GroupTournamentId); oprot.WriteFieldEnd();
      }
      if (Prize != null && __isset.prize) {
        field.Name = "prize"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); Prize.Write(oprot); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentUserReward(");
      bool __first = true;
      if (GroupTournamentId != null && __isset.groupTournamentId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GroupTournamentId: "); __sb.Append(GroupTournamentId); }
      if (Prize != null && __isset.prize) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Prize: "); __sb.Append(Prize); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
