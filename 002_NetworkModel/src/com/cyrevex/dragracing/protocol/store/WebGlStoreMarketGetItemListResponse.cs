/*
 * Holds the reply to an item-list request: a WebGlStoreStatus and a list of WebGlStoreMarketItem.
 * Read builds the list one element at a time through each item's own Read. Write mirrors it with a
 * struct list header and each item's Write, so both sides must agree on field IDs 1 and 2. Only
 * fields whose __isset flag was raised by a setter are written or printed.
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
  public partial class WebGlStoreMarketGetItemListResponse : TBase
  {
    private WebGlStoreStatus _status;
    private List<WebGlStoreMarketItem> _marketItemList;

    public WebGlStoreStatus Status { get { return _status; } set { __isset.status = true; this._status = value; } }
    public List<WebGlStoreMarketItem> MarketItemList { get { return _marketItemList; } set { __isset.marketItemList = true; this._marketItemList = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool status; public bool marketItemList; }

    public WebGlStoreMarketGetItemListResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A mismatched wire type, such as a string under ID 1, is skipped. The status then
            // keeps its prior value and its flag is unchanged.
            if (field.Type == TType.I32) { Status = (WebGlStoreStatus)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // Assigning through the property replaces any earlier list and raises the flag
                // before the items are read. An empty list on the wire therefore yields an empty,
                // flagged list.
                MarketItemList = new List<WebGlStoreMarketItem>();
                TList _list121 = iprot.ReadListBegin();
                for( int _i122 = 0; _i122 < _list121.Count; ++_i122)
                {
                  WebGlStoreMarketItem _elem123;
                  _elem123 = new WebGlStoreMarketItem();
                  _elem123.Read(iprot);
                  MarketItemList.Add(_elem123);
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
      TStruct struc = new TStruct("WebGlStoreMarketGetItemListResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.status) {
        field.Name = "status"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)Status); oprot.WriteFieldEnd();
      }
      // A list set to null is omitted even though its flag is true, because the setter raises the
      // flag for any value.
      if (MarketItemList != null && __isset.marketItemList) {
        field.Name = "marketItemList"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, MarketItemList.Count));
          foreach (WebGlStoreMarketItem _iter124 in MarketItemList)
          {
            _iter124.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("WebGlStoreMarketGetItemListResponse(");
      bool __first = true;
      if (__isset.status) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Status: "); __sb.Append(Status); }
      // Appending the list prints its type name rather than the items, since List<T> keeps the
      // default ToString.
      if (MarketItemList != null && __isset.marketItemList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MarketItemList: "); __sb.Append(MarketItemList); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
