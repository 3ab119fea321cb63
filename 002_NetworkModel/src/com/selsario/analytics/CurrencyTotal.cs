/*
 * Running totals of currency received and bought, each field optional. Setters raise flags in
 * __isset, and Write and ToString look only at flagged fields. Read raises flags again through the
 * setters, so a read-then-write round trip sends out the same fields. Missing fields are simply
 * left at their current value, with no error.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.analytics
{
  [Serializable]
  public partial class CurrencyTotal : TBase
  {
    private int _received;
    private int _bought;

    /// <summary>
    /// Setting either property, even to 0, marks it for serialisation.
    /// </summary>
    public int Received { get { return _received; } set { __isset.received = true; this._received = value; } }
    public int Bought { get { return _bought; } set { __isset.bought = true; this._bought = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool received; public bool bought; }

    public CurrencyTotal() {
    }

    /// <summary>
    /// Missing fields raise no error and leave existing values and flags untouched, which is why a
    /// fresh instance read from an empty struct stays all-unset.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { Received = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // A Bought field of the wrong type is skipped, keeping any earlier Bought value.
            if (field.Type == TType.I32) { Bought = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("CurrencyTotal");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A freshly constructed CurrencyTotal has no flags set and writes only the Stop marker, i.e.
      // an empty struct.
      if (__isset.received) {
        field.Name = "received"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Received); oprot.WriteFieldEnd();
      }
      if (__isset.bought) {
        field.Name = "bought"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Bought); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CurrencyTotal(");
      bool __first = true;
      // A fresh instance prints "CurrencyTotal()"; after Bought = 4 it prints
      // "CurrencyTotal(Bought: 4)".
      if (__isset.received) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Received: "); __sb.Append(Received); }
      if (__isset.bought) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Bought: "); __sb.Append(Bought); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
