/*
 * Serializes a two-integer spend record to and from a Thrift protocol stream. Read walks the
 * incoming fields until the stop marker, fills SpendType and Amount, and rejects a struct that
 * lacks either one. Write always emits both values under the same ids that Read expects.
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
  public partial class SpendInfo : TBase
  {
    public int SpendType { get; set; }
    public int Amount { get; set; }

    public SpendInfo() {
    }

    public SpendInfo(int spendType, int amount) : this() {
      this.SpendType = spendType;
      this.Amount = amount;
    }

    /// <summary>
    /// Field id 1 fills SpendType and id 2 fills Amount, but only when the wire type is I32.
    /// Unknown ids and wrongly typed fields are skipped rather than rejected, so extra fields from
    /// another writer do not break parsing.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_spendType = false;
      bool isset_amount = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { SpendType = iprot.ReadI32(); isset_spendType = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Amount = iprot.ReadI32(); isset_amount = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Both checks run only after ReadStructEnd, so the whole struct has been consumed from the
      // stream before a missing field throws INVALID_DATA.
      if (!isset_spendType)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_amount)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Both fields are required, so they are written unconditionally and there is no isset
    /// tracking; a default-constructed instance writes zeros.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SpendInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "spendType"; field.Type = TType.I32; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteI32(SpendType); oprot.WriteFieldEnd();
      field.Name = "amount"; field.Type = TType.I32; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Amount); oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Renders the record as text; for example, SpendType 3 and Amount 50 give
    /// "SpendInfo(SpendType: 3, Amount: 50)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SpendInfo(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SpendType: "); __sb.Append(SpendType);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Amount: "); __sb.Append(Amount);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
