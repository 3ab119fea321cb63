/*
 * Reply to the get-all-purchases call, holding an optional StoreStatus with ID 1, sent as a 32-bit
 * integer. It also holds an optional list of StorePurchasedItem structs with ID 2. Read rebuilds
 * the list by calling StorePurchasedItem.Read once per element, and Write mirrors this with a list
 * header followed by each item's own Write. Fields absent from the input keep their defaults, and
 * their __isset flags stay false.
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
  public partial class StoreGetAllPurchasesResponse : TBase
  {
    private StoreStatus _status;
    private List<StorePurchasedItem> _itemsStoreInfoList;

    public StoreStatus Status { get { return _status; } set { __isset.status = true; this._status = value; } }
    public List<StorePurchasedItem> ItemsStoreInfoList { get { return _itemsStoreInfoList; } set { __isset.itemsStoreInfoList = true; this._itemsStoreInfoList = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool status; public bool itemsStoreInfoList; }

    public StoreGetAllPurchasesResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { Status = (StoreStatus)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // A fresh list replaces any earlier one, so reading into a reused instance never
                // appends to old items. A header with Count 0 leaves an empty list that still
                // counts as set.
                ItemsStoreInfoList = new List<StorePurchasedItem>();
                TList _list125 = iprot.ReadListBegin();
                // The loop runs exactly the header's Count times; with Count 2, two
                // StorePurchasedItem structs are read in stream order and added.
                for( int _i126 = 0; _i126 < _list125.Count; ++_i126)
                {
                  StorePurchasedItem _elem127;
                  _elem127 = new StorePurchasedItem();
                  _elem127.Read(iprot);
                  ItemsStoreInfoList.Add(_elem127);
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
      TStruct struc = new TStruct("StoreGetAllPurchasesResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.status) {
        field.Name = "status"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)Status); oprot.WriteFieldEnd();
      }
      // Status is an enum and needs only its flag. The list also needs a non-null check, because
      // assigning null still sets the flag.
      if (ItemsStoreInfoList != null && __isset.itemsStoreInfoList) {
        field.Name = "itemsStoreInfoList"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The header declares struct elements and the current Count, which must equal the number
          // of items written next, so the list must not change while Write runs.
          oprot.WriteListBegin(new TList(TType.Struct, ItemsStoreInfoList.Count));
          foreach (StorePurchasedItem _iter128 in ItemsStoreInfoList)
          {
            _iter128.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("StoreGetAllPurchasesResponse(");
      bool __first = true;
      if (__isset.status) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Status: "); __sb.Append(Status); }
      // The list is appended through its own ToString rather than item by item.
      if (ItemsStoreInfoList != null && __isset.itemsStoreInfoList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ItemsStoreInfoList: "); __sb.Append(ItemsStoreInfoList); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
