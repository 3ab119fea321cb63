/*
 * The response to a group tournament state query, with four optional fields: the current
 * tournament (1), the user (2), the user list (3) and a list of user rewards (4). Read dispatches
 * on field ID and lets each nested struct decode itself. Write sends, in ID order, only fields
 * whose __isset flag is set and whose value is non-null. Fields missing from the wire keep their
 * previous values and flags, so reading into a reused instance can mix old and new data.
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
  public partial class GetStateResponse : TBase
  {
    private GroupTournamentCurrent _groupTournamentCurrent;
    private GroupTournamentUser _user;
    private GroupTournamentUserList _userList;
    private List<GroupTournamentUserReward> _rewardList;

    public GroupTournamentCurrent GroupTournamentCurrent { get { return _groupTournamentCurrent; } set { __isset.groupTournamentCurrent = true; this._groupTournamentCurrent = value; } }
    public GroupTournamentUser User { get { return _user; } set { __isset.user = true; this._user = value; } }
    public GroupTournamentUserList UserList { get { return _userList; } set { __isset.userList = true; this._userList = value; } }
    public List<GroupTournamentUserReward> RewardList { get { return _rewardList; } set { __isset.rewardList = true; this._rewardList = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool groupTournamentCurrent; public bool user; public bool userList; public bool rewardList; }

    public GetStateResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Each nested struct is created fresh before its Read, so it never inherits state from
            // an earlier response.
            if (field.Type == TType.Struct) { GroupTournamentCurrent = new GroupTournamentCurrent(); GroupTournamentCurrent.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Struct) { User = new GroupTournamentUser(); User.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.Struct) { UserList = new GroupTournamentUserList(); UserList.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            // The element count comes from the list header, and the loop reads exactly that many
            // rewards. A count of 0 still gives an empty, non-null list marked as set.
            if (field.Type == TType.List) {
              {
                // The list is replaced before reading, so if field 4 appears twice the rewards
                // from the first occurrence are discarded rather than appended to.
                RewardList = new List<GroupTournamentUserReward>();
                TList _list101 = iprot.ReadListBegin();
                for( int _i102 = 0; _i102 < _list101.Count; ++_i102)
                {
                  GroupTournamentUserReward _elem103;
                  _elem103 = new GroupTournamentUserReward();
                  _elem103.Read(iprot);
                  RewardList.Add(_elem103);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        // ReadFieldEnd runs after every field, including skipped ones, so each ReadFieldBegin is
        // paired with an end.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GetStateResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (GroupTournamentCurrent != null && __isset.groupTournamentCurrent) {
        field.Name = "groupTournamentCurrent"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); GroupTournamentCurrent.Write(oprot); oprot.WriteFieldEnd();
      }
      if (User != null && __isset.user) {
        field.Name = "user"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); User.Write(oprot); oprot.WriteFieldEnd();
      }
      if (UserList != null && __isset.userList) {
        field.Name = "userList"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); UserList.Write(oprot); oprot.WriteFieldEnd();
      }
      if (RewardList != null && __isset.rewardList) {
        field.Name = "rewardList"; field.Type = TType.List; field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          // The header declares struct elements and the current Count. Every element must be
          // non-null, because each one writes itself.
          oprot.WriteListBegin(new TList(TType.Struct, RewardList.Count));
          foreach (GroupTournamentUserReward _iter104 in RewardList)
          {
            _iter104.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetStateResponse(");
      bool __first = true;
      if (GroupTournamentCurrent != null && __isset.groupTournamentCurrent) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GroupTournamentCurrent: "); __sb.Append(GroupTournamentCurrent); }
      if (User != null && __isset.user) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("User: "); __sb.Append(User); }
      if (UserList != null && __isset.userList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("UserList: "); __sb.Append(UserList); }
      // List.ToString yields the type name, so the reward contents do not appear in this text.
      if (RewardList != null && __isset.rewardList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RewardList: "); __sb.Append(RewardList); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
