/*
 * Holds three integer fields for one player's group tournament standing as a Thrift struct, with
 * presence flags raised by the property setters. Read assigns a field through its property only
 * when the wire id matches and the type is I32. Write emits exactly the flagged fields, and
 * ToString prints the same subset in id order.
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
  /// <summary>
  /// The player's standing: group (league) number, victory points and zero-based place.
  /// </summary>
  [Serializable]
  public partial class GroupTournamentUser : TBase
  {
    private int _groupNumber;
    private int _victoryPoints;
    private int _currentPlace;

    /// <summary>
    /// Value-type properties have no null state, so the __isset flag alone decides presence, and a
    /// flagged value of 0 is still written.
    /// </summary>
    public int GroupNumber { get { return _groupNumber; } set { __isset.groupNumber = true; this._groupNumber = value; } }
    public int VictoryPoints { get { return _victoryPoints; } set { __isset.victoryPoints = true; this._victoryPoints = value; } }
    public int CurrentPlace { get { return _currentPlace; } set { __isset.currentPlace = true; this._currentPlace = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool groupNumber; public bool victoryPoints; public bool currentPlace; }

    public GroupTournamentUser() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Fields may arrive in any order, and a repeated id overwrites the earlier value.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A mismatched wire type for id 1 is skipped, so GroupNumber keeps its default 0 and
            // its flag stays false.
            if (field.Type == TType.I32) { GroupNumber = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { VictoryPoints = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { CurrentPlace = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentUser");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Only the flag is tested here, because an int cannot be null.
      if (__isset.groupNumber) {
        field.Name = "groupNumber"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(GroupNumber); oprot.WriteFieldEnd();
      }
      if (__isset.victoryPoints) {
        field.Name = "victoryPoints"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(VictoryPoints); oprot.WriteFieldEnd();
      }
      if (__isset.currentPlace) {
        field.Name = "currentPlace"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(CurrentPlace); oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends the reader's field loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Separators come from __first. With GroupNumber 2 and CurrentPlace 0 set but VictoryPoints
    /// unset, the result is GroupTournamentUser(GroupNumber: 2, CurrentPlace: 0).
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentUser(");
      bool __first = true;
      if (__isset.groupNumber) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GroupNumber: "); __sb.Append(GroupNumber); }
      if (__isset.victoryPoints) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("VictoryPoints: "); __sb.Append(VictoryPoints); }
      if (__isset.currentPlace) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentPlace: "); __sb.Append(CurrentPlace); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
