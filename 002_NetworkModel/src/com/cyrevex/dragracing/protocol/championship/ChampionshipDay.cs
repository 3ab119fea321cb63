/*
 * Describes a championship day's bonus as a list of bonus car strings and a CarClass enum value.
 * Read builds a fresh string list from the list header and casts the class from an I32. Write
 * emits the list only when it is non-null and flagged. It emits the class whenever its flag is
 * set, since an enum cannot be null.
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
  public partial class ChampionshipDay : TBase
  {
    private List<string> _bonusCars;
    /// <summary>
    /// Holds the enum's zero value until assigned, and only __isset tells an unset class apart from
    /// a real zero.
    /// </summary>
    private com.cyrevex.dragracing.protocol.common.CarClass _bonusCarClass;

    public List<string> BonusCars { get { return _bonusCars; } set { __isset.bonusCars = true; this._bonusCars = value; } }
    public com.cyrevex.dragracing.protocol.common.CarClass BonusCarClass { get { return _bonusCarClass; } set { __isset.bonusCarClass = true; this._bonusCarClass = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool bonusCars; public bool bonusCarClass; }

    public ChampionshipDay() {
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
                // If field 1 arrives twice, the second list replaces the first rather than being
                // appended to it.
                BonusCars = new List<string>();
                TList _list37 = iprot.ReadListBegin();
                for( int _i38 = 0; _i38 < _list37.Count; ++_i38)
                {
                  string _elem39;
                  // Each element is read as a Thrift string, and the count in the list header
                  // fixes how many are read.
                  _elem39 = iprot.ReadString();
                  BonusCars.Add(_elem39);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            // The I32 is cast to CarClass without a range check, so unlisted numbers are kept as
            // they arrive.
            if (field.Type == TType.I32) { BonusCarClass = (com.cyrevex.dragracing.protocol.common.CarClass)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipDay");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (BonusCars != null && __isset.bonusCars) {
        field.Name = "bonusCars"; field.Type = TType.List; field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The header's String element type and count must match the strings the loop writes.
          oprot.WriteListBegin(new TList(TType.String, BonusCars.Count));
          foreach (string _iter40 in BonusCars)
          {
            oprot.WriteString(_iter40);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // Only the flag gates this field, so a class explicitly assigned the zero value is still
      // sent.
      if (__isset.bonusCarClass) {
        field.Name = "bonusCarClass"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)BonusCarClass); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipDay(");
      bool __first = true;
      if (BonusCars != null && __isset.bonusCars) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusCars: "); __sb.Append(BonusCars); }
      if (__isset.bonusCarClass) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusCarClass: "); __sb.Append(BonusCarClass); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
