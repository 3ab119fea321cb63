/*
 * A pair of optional 32-bit amounts, Cash as field 1 and Gold as field 2, used as the list
 * elements of GetExtraBonusOnStartResponse. The setters raise __isset flags. Read fills only the
 * fields that arrive as I32, and Write emits only the flagged ones.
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
  public partial class ExtraBonus : TBase
  {
    private int _cash;
    private int _gold;

    public int Cash { get { return _cash; } set { __isset.cash = true; this._cash = value; } }
    public int Gold { get { return _gold; } set { __isset.gold = true; this._gold = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool cash; public bool gold; }

    public ExtraBonus() {
    }

    /// <summary>
    /// Read never resets __isset or the values. Reading into an instance that was used before keeps
    /// earlier values and flags for fields absent from the new data.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { Cash = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Gold = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ExtraBonus");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // If only Gold was assigned, the struct goes out with field 2 alone. The receiver then has
      // Cash 0 with its flag false.
      if (__isset.cash) {
        field.Name = "cash"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Cash); oprot.WriteFieldEnd();
      }
      if (__isset.gold) {
        field.Name = "gold"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Gold); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ExtraBonus(");
      bool __first = true;
      // With both set to 100 and 5, the output is "ExtraBonus(Cash: 100, Gold: 5)". A single set
      // field is printed with no separator.
      if (__isset.cash) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Cash: "); __sb.Append(Cash); }
      if (__isset.gold) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Gold: "); __sb.Append(Gold); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
