/*
 * Holds the reply to a purchase-link request: a WebGlStoreStatus and an optional link string. Each
 * is paired with a flag in __isset that its property setter raises. Read fills the properties from
 * a Thrift protocol, which raises the flags, and Write then emits only flagged fields, so a round
 * trip keeps absent fields absent. ToString follows the same flags.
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
  public partial class WebGlStoreGetPurchaseUrlResponse : TBase
  {
    private WebGlStoreStatus _status;
    private string _purchaseUrl;

    public WebGlStoreStatus Status { get { return _status; } set { __isset.status = true; this._status = value; } }
    public string PurchaseUrl { get { return _purchaseUrl; } set { __isset.purchaseUrl = true; this._purchaseUrl = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool status; public bool purchaseUrl; }

    public WebGlStoreGetPurchaseUrlResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A value outside SUCCESS and ERROR, say 7, is cast without a check and kept as an
            // unnamed enum value. A field with ID 1 but another wire type is skipped and leaves
            // the flag false.
            if (field.Type == TType.I32) { Status = (WebGlStoreStatus)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { PurchaseUrl = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("WebGlStoreGetPurchaseUrlResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Status is a value type, so only the flag decides whether it is written. An instance never
      // assigned a status sends no field 1, although its Status reads as SUCCESS (0).
      if (__isset.status) {
        field.Name = "status"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)Status); oprot.WriteFieldEnd();
      }
      if (PurchaseUrl != null && __isset.purchaseUrl) {
        field.Name = "purchaseUrl"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(PurchaseUrl); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("WebGlStoreGetPurchaseUrlResponse(");
      bool __first = true;
      if (__isset.status) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Status: "); __sb.Append(Status); }
      if (PurchaseUrl != null && __isset.purchaseUrl) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PurchaseUrl: "); __sb.Append(PurchaseUrl); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
