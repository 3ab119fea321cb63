/*
 * Holds one group's settings as a Thrift struct: an integer group number, an integer bottom
 * boundary and a nested GroupTournamentPrize. Each field has a flag in __isset that records
 * whether it was assigned. Read fills the fields from a TProtocol stream one field at a time, and
 * Write emits only the flagged ones. Both hand the prize to GroupTournamentPrize.Read and Write,
 * so a settings object and its prize travel as one nested struct. ToString lists the same flagged
 * fields.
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
  /// Settings of one group (league): its number, the victory points needed to enter it and the prize for entering.
  /// </summary>
  [Serializable]
  public partial class GroupTournamentGroupsSettings : TBase
  {
    /// <summary>
    /// The field ids used for these values in Read and Write (1, 2 and 3) are what both ends of the
    /// stream agree on; renaming a field is harmless, but changing an id or type breaks the
    /// exchange.
    /// </summary>
    private int _groupNumber;
    private int _bottomBoundary;
    private GroupTournamentPrize _enterPrize;

    /// <summary>
    /// Assigning through a property is what marks the field as present. Writing _groupNumber
    /// directly leaves __isset.groupNumber false, and Write then omits the value.
    /// </summary>
    public int GroupNumber { get { return _groupNumber; } set { __isset.groupNumber = true; this._groupNumber = value; } }
    public int BottomBoundary { get { return _bottomBoundary; } set { __isset.bottomBoundary = true; this._bottomBoundary = value; } }
    public GroupTournamentPrize EnterPrize { get { return _enterPrize; } set { __isset.enterPrize = true; this._enterPrize = value; } }

    /// <summary>
    /// The flags are public and mutable, so a caller can clear one to drop a field from Write
    /// without changing the stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool groupNumber; public bool bottomBoundary; public bool enterPrize; }

    public GroupTournamentGroupsSettings() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Reads fields in whatever order the stream has them until the Stop marker. Read never
      // clears earlier values, so reusing an instance keeps fields that are absent from the new
      // stream.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { GroupNumber = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { BottomBoundary = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // The property is assigned before the nested Read runs, so enterPrize counts as
            // present even when the nested struct carries no fields.
            if (field.Type == TType.Struct) { EnterPrize = new GroupTournamentPrize(); EnterPrize.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown ids are skipped, so a stream that carries extra fields still parses.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentGroupsSettings");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // An int defaults to 0, so the flag, not the value, decides whether the field is sent.
      // GroupNumber = 0 set through the property is written as 0.
      if (__isset.groupNumber) {
        field.Name = "groupNumber"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(GroupNumber); oprot.WriteFieldEnd();
      }
      if (__isset.bottomBoundary) {
        field.Name = "bottomBoundary"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(BottomBoundary); oprot.WriteFieldEnd();
      }
      // Both a non-null prize and the flag are required. Setting EnterPrize = null marks it
      // present, yet nothing is written.
      if (EnterPrize != null && __isset.enterPrize) {
        field.Name = "enterPrize"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); EnterPrize.Write(oprot); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentGroupsSettings(");
      bool __first = true;
      // __first suppresses the leading comma. With only BottomBoundary = 100 set, the result is
      // GroupTournamentGroupsSettings(BottomBoundary: 100).
      if (__isset.groupNumber) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GroupNumber: "); __sb.Append(GroupNumber); }
      if (__isset.bottomBoundary) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BottomBoundary: "); __sb.Append(BottomBoundary); }
      if (EnterPrize != null && __isset.enterPrize) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("EnterPrize: "); __sb.Append(EnterPrize); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
