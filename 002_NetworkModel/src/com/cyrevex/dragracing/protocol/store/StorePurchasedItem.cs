/*
 * Describes one purchased store item: an optional StoreStatus with ID 1, an optional Payload
 * string with ID 2, and an optional nested ItemStoreInfo struct with ID 3. It is an element of
 * StoreGetAllPurchasesResponse's item list, whose Read and Write call this class's Read and Write
 * for every element. Each field has an __isset flag raised by its setter, and serialization and
 * ToString follow those flags.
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
  public partial class StorePurchasedItem : TBase
  {
    private StoreStatus _status;
    private string _payload;
    private ItemStoreInfo _itemStoreInfo;

    public StoreStatus Status { get { return _status; } set { __isset.status = true; this._status = value; } }
    public string Payload { get { return _payload; } set { __isset.payload = true; this._payload = value; } }
    public ItemStoreInfo ItemStoreInfo { get { return _itemStoreInfo; } set { __isset.itemStoreInfo = true; this._itemStoreInfo = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool status; public bool payload; public bool itemStoreInfo; }

    public StorePurchasedItem() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A status that arrives as another type, such as a string, is skipped; Status then
            // stays 0 and is not marked set.
            if (field.Type == TType.I32) { Status = (StoreStatus)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { Payload = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // A new ItemStoreInfo reads its own fields from the same stream, so the nested struct
            // is consumed in full before this loop reads the next field header. A field 3 with the
            // wrong type is skipped instead.
            if (field.Type == TType.Struct) { ItemStoreInfo = new ItemStoreInfo(); ItemStoreInfo.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("StorePurchasedItem");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Fields are written in ID order. Status relies on its flag alone, while Payload and
      // ItemStoreInfo are also left out when null.
      if (__isset.status) {
        field.Name = "status"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)Status); oprot.WriteFieldEnd();
      }
      if (Payload != null && __isset.payload) {
        field.Name = "payload"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(Payload); oprot.WriteFieldEnd();
      }
      if (ItemStoreInfo != null && __isset.itemStoreInfo) {
        field.Name = "itemStoreInfo"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); ItemStoreInfo.Write(oprot); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("StorePurchasedItem(");
      bool __first = true;
      // __first inserts a separator only before the second and later set fields. An item with only
      // Payload set therefore prints as StorePurchasedItem(Payload: value).
      if (__isset.status) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Status: "); __sb.Append(Status); }
      if (Payload != null && __isset.payload) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Payload: "); __sb.Append(Payload); }
      if (ItemStoreInfo != null && __isset.itemStoreInfo) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ItemStoreInfo: "); __sb.Append(ItemStoreInfo); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
