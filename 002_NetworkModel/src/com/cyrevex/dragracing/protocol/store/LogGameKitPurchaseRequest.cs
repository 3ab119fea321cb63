/*
 * Describes one purchase report with five required fields, carried as a Thrift struct with ids 1
 * to 5: a UUID, a 64-bit date, an app bundle, a receipt and a product id. Unlike the
 * optional-field structs, it keeps no __isset flags. Write always emits all five fields. Read
 * tracks presence in local flags and rejects the message after reading if any field is absent. The
 * five-argument constructor fills every required value in one call.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.store
{
  [Serializable]
  public partial class LogGameKitPurchaseRequest : TBase
  {
    /// <summary>
    /// These are plain auto-properties, and nothing records whether they were assigned, so a
    /// default instance has null strings and a Date of 0.
    /// </summary>
    public string Uuid { get; set; }
    public long Date { get; set; }
    public string AppBundle { get; set; }
    public string Receipt { get; set; }
    public string ProductId { get; set; }

    public LogGameKitPurchaseRequest() {
    }

    public LogGameKitPurchaseRequest(string uuid, long date, string appBundle, string receipt, string productId) : this() {
      this.Uuid = uuid;
      this.Date = date;
      this.AppBundle = appBundle;
      this.Receipt = receipt;
      this.ProductId = productId;
    }

    public void Read (TProtocol iprot)
    {
      // These locals decide validity rather than the properties, because a property's value cannot
      // tell an absent field from a null or zero one.
      bool isset_uuid = false;
      bool isset_date = false;
      bool isset_appBundle = false;
      bool isset_receipt = false;
      bool isset_productId = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Uuid = iprot.ReadString(); isset_uuid = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // A date field with a non-I64 wire type is skipped and leaves isset_date false, so the
            // message then fails the required check below.
            if (field.Type == TType.I64) { Date = iprot.ReadI64(); isset_date = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { AppBundle = iprot.ReadString(); isset_appBundle = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.String) { Receipt = iprot.ReadString(); isset_receipt = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.String) { ProductId = iprot.ReadString(); isset_productId = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The checks run only after ReadStructEnd, so the whole struct is consumed first. A stream
      // missing, say, the receipt throws INVALID_DATA even though the other four properties were
      // already assigned.
      if (!isset_uuid)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_date)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_appBundle)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_receipt)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_productId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("LogGameKitPurchaseRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Fields are written unconditionally in id order with no null check, so the output holds
      // whatever the properties contain.
      field.Name = "uuid"; field.Type = TType.String; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteString(Uuid); oprot.WriteFieldEnd();
      field.Name = "date"; field.Type = TType.I64; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteI64(Date); oprot.WriteFieldEnd();
      field.Name = "appBundle"; field.Type = TType.String; field.ID = 3;
      oprot.WriteFieldBegin(field); oprot.WriteString(AppBundle); oprot.WriteFieldEnd();
      field.Name = "receipt"; field.Type = TType.String; field.ID = 4;
      oprot.WriteFieldBegin(field); oprot.WriteString(Receipt); oprot.WriteFieldEnd();
      field.Name = "productId"; field.Type = TType.String; field.ID = 5;
      oprot.WriteFieldBegin(field); oprot.WriteString(ProductId); oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("LogGameKitPurchaseRequest(");
      bool __first = true;
      // Every field is printed, and a null string adds nothing after its label. After construction
      // with ("u", 5, "b", "r", "p") this gives LogGameKitPurchaseRequest(Uuid: u, Date: 5,
      // AppBundle: b, Receipt: r, ProductId: p).
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Uuid: "); __sb.Append(Uuid);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Date: "); __sb.Append(Date);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("AppBundle: "); __sb.Append(AppBundle);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Receipt: "); __sb.Append(Receipt);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ProductId: "); __sb.Append(ProductId);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
