/*
 * A pair of integer amounts, ingame and bought, that must both be present on the wire. Write
 * always sends both fields. Read throws if either field is missing, so a Currency cannot be read
 * back partly filled.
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
  public partial class Currency : TBase
  {
    /// <summary>
    /// Plain auto-properties with no set-flags; their value, even 0, is always serialised.
    /// </summary>
    public int Ingame { get; set; }
    public int Bought { get; set; }

    public Currency() {
    }

    public Currency(int ingame, int bought) : this() {
      this.Ingame = ingame;
      this.Bought = bought;
    }

    public void Read (TProtocol iprot)
    {
      // Local presence flags exist only for the duration of this read and are used for the
      // required-field check below.
      bool isset_ingame = false;
      bool isset_bought = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { Ingame = iprot.ReadI32(); isset_ingame = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Bought = iprot.ReadI32(); isset_bought = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Checked after ReadStructEnd, so the whole struct is consumed first. Example: a message
      // with only field 1 still sets Ingame, then throws INVALID_DATA for the missing bought.
      if (!isset_ingame)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_bought)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Currency");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // No flag or null checks: both fields are written unconditionally, which keeps Write output
      // acceptable to Read.
      field.Name = "ingame"; field.Type = TType.I32; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Ingame); oprot.WriteFieldEnd();
      field.Name = "bought"; field.Type = TType.I32; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Bought); oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Currency(");
      // __first is always true before the first append, so output is "Currency(Ingame: x, Bought:
      // y)".
      bool __first = true;
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Ingame: "); __sb.Append(Ingame);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Bought: "); __sb.Append(Bought);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
