/*
 * Holds one tournament day: a list of bonus car strings (field 1) and a bonus car class string
 * (field 2). Read decodes the list one string at a time and the class as a single string. Write
 * sends each field only when it is set and non-null. GroupTournamentCurrent holds a list of these
 * as its days.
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
  /// A tournament day; BonusCarClass is the name of a common CarClass member.
  /// </summary>
  [Serializable]
  public partial class GroupTournamentDay : TBase
  {
    private List<string> _bonusCars;
    private string _bonusCarClass;

    public List<string> BonusCars { get { return _bonusCars; } set { __isset.bonusCars = true; this._bonusCars = value; } }
    public string BonusCarClass { get { return _bonusCarClass; } set { __isset.bonusCarClass = true; this._bonusCarClass = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool bonusCars; public bool bonusCarClass; }

    public GroupTournamentDay() {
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
                // A fresh list replaces any earlier one. The header's count fixes how many strings
                // are read, so a header of 2 reads exactly two strings.
                BonusCars = new List<string>();
                TList _list85 = iprot.ReadListBegin();
                for( int _i86 = 0; _i86 < _list85.Count; ++_i86)
                {
                  string _elem87;
                  // Each element is added as read, so duplicate names and empty strings stay in
                  // the list.
                  _elem87 = iprot.ReadString();
                  BonusCars.Add(_elem87);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            // BonusCarClass is kept as a plain string, and nothing here checks it against CarClass
            // or GroupTournamentCarClass.
            if (field.Type == TType.String) { BonusCarClass = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentDay");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (BonusCars != null && __isset.bonusCars) {
        field.Name = "bonusCars"; field.Type = TType.List; field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The header declares String elements and BonusCars.Count, and then each string follows
          // in list order.
          oprot.WriteListBegin(new TList(TType.String, BonusCars.Count));
          foreach (string _iter88 in BonusCars)
          {
            oprot.WriteString(_iter88);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (BonusCarClass != null && __isset.bonusCarClass) {
        field.Name = "bonusCarClass"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(BonusCarClass); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentDay(");
      bool __first = true;
      // BonusCars is appended through List.ToString, so only the type name appears, not the car
      // names.
      if (BonusCars != null && __isset.bonusCars) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusCars: "); __sb.Append(BonusCars); }
      if (BonusCarClass != null && __isset.bonusCarClass) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusCarClass: "); __sb.Append(BonusCarClass); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
