/*
 * Response carrying an optional list of ExtraBonus structs as field 1. Read builds a new list and
 * decodes each element in order through ExtraBonus.Read. Write sends a list header with element
 * type Struct and the count, then each element's own Write. The field is sent only when BonusList
 * is both assigned and non-null.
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
  public partial class GetExtraBonusOnStartResponse : TBase
  {
    private List<ExtraBonus> _bonusList;

    public List<ExtraBonus> BonusList { get { return _bonusList; } set { __isset.bonusList = true; this._bonusList = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool bonusList; }

    public GetExtraBonusOnStartResponse() {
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
                // Any earlier list is replaced rather than appended to.
                BonusList = new List<ExtraBonus>();
                // The header supplies the element count. The loop reads exactly that many structs
                // and decodes each one as an ExtraBonus.
                TList _list57 = iprot.ReadListBegin();
                for( int _i58 = 0; _i58 < _list57.Count; ++_i58)
                {
                  ExtraBonus _elem59;
                  _elem59 = new ExtraBonus();
                  _elem59.Read(iprot);
                  BonusList.Add(_elem59);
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
      TStruct struc = new TStruct("GetExtraBonusOnStartResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (BonusList != null && __isset.bonusList) {
        field.Name = "bonusList"; field.Type = TType.List; field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // The count is taken at write time. Two bonuses produce a header of (Struct, 2) followed
          // by two encoded structs, and an empty list still writes the field with a count of 0.
          oprot.WriteListBegin(new TList(TType.Struct, BonusList.Count));
          foreach (ExtraBonus _iter60 in BonusList)
          {
            _iter60.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetExtraBonusOnStartResponse(");
      bool __first = true;
      // StringBuilder.Append on a List uses List<T>.ToString, which yields the type name rather
      // than the bonus values.
      if (BonusList != null && __isset.bonusList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BonusList: "); __sb.Append(BonusList); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
