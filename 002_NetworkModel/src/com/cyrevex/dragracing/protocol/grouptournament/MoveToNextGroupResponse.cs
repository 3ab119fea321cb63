/*
 * Returns a boolean result together with a GroupTournamentUser and a GroupTournamentUserList, each
 * tracked by a presence flag that its setter raises. Read dispatches on field ids 1 to 3 and hands
 * the nested structs to their own Read methods. Write sends the flagged fields in id order, and
 * ToString applies the same conditions as Write.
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
  public partial class MoveToNextGroupResponse : TBase
  {
    private bool _moveResult;
    private GroupTournamentUser _user;
    private GroupTournamentUserList _userList;

    /// <summary>
    /// MoveResult is a value type, so an unset result reads as false; check __isset.moveResult to
    /// tell a false that was sent from one that is missing.
    /// </summary>
    public bool MoveResult { get { return _moveResult; } set { __isset.moveResult = true; this._moveResult = value; } }
    public GroupTournamentUser User { get { return _user; } set { __isset.user = true; this._user = value; } }
    public GroupTournamentUserList UserList { get { return _userList; } set { __isset.userList = true; this._userList = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool moveResult; public bool user; public bool userList; }

    public MoveToNextGroupResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A non-Bool wire type for id 1 is skipped, and the flag stays false.
            if (field.Type == TType.Bool) { MoveResult = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Each nested struct is newly constructed before reading, so a value held from earlier
            // is replaced, not updated.
            if (field.Type == TType.Struct) { User = new GroupTournamentUser(); User.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.Struct) { UserList = new GroupTournamentUserList(); UserList.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("MoveToNextGroupResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // The bool is sent whenever it is flagged, including false, while User and UserList also
      // need a non-null reference.
      if (__isset.moveResult) {
        field.Name = "moveResult"; field.Type = TType.Bool; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBool(MoveResult); oprot.WriteFieldEnd();
      }
      if (User != null && __isset.user) {
        field.Name = "user"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); User.Write(oprot); oprot.WriteFieldEnd();
      }
      if (UserList != null && __isset.userList) {
        field.Name = "userList"; field.Type = TType.Struct; field.ID = 3;
        // UserList.Write emits only a Stop marker, so this field always arrives as an empty
        // struct.
        oprot.WriteFieldBegin(field); UserList.Write(oprot); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("MoveToNextGroupResponse(");
      bool __first = true;
      // Example: with MoveResult true and User set with GroupNumber 1, the output is
      // MoveToNextGroupResponse(MoveResult: True, User: GroupTournamentUser(GroupNumber: 1)).
      if (__isset.moveResult) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MoveResult: "); __sb.Append(MoveResult); }
      if (User != null && __isset.user) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("User: "); __sb.Append(User); }
      if (UserList != null && __isset.userList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("UserList: "); __sb.Append(UserList); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
