/*
 * Stores a product id, a receipt string and a 64-bit timestamp as an optional-field Thrift struct
 * with ids 1 to 3. Property setters record presence in __isset, and Read assigns a property only
 * when the wire type matches. Write and ToString emit the two strings only when they are flagged
 * and non-null, and the timestamp only when it is flagged. Because the timestamp is a value type,
 * its flag is the only way to tell an unset date from an explicit 0.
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
  /// <summary>
  /// A store purchase: product id, receipt and creation time (Java ms).
  /// </summary>
  [Serializable]
  public partial class ItemStoreInfo : TBase
  {
    private string _itemStoreId;
    private string _receipt;
    private long _createDate;

    public string ItemStoreId { get { return _itemStoreId; } set { __isset.itemStoreId = true; this._itemStoreId = value; } }
    public string Receipt { get { return _receipt; } set { __isset.receipt = true; this._receipt = value; } }
    public long CreateDate { get { return _createDate; } set { __isset.createDate = true; this._createDate = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool itemStoreId; public bool receipt; public bool createDate; }

    public ItemStoreInfo() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { ItemStoreId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { Receipt = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // A date sent as any other type, for example a 32-bit integer, is skipped, so
            // CreateDate keeps its earlier value and flag.
            if (field.Type == TType.I64) { CreateDate = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ItemStoreInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (ItemStoreId != null && __isset.itemStoreId) {
        field.Name = "itemStoreId"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(ItemStoreId); oprot.WriteFieldEnd();
      }
      if (Receipt != null && __isset.receipt) {
        field.Name = "receipt"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(Receipt); oprot.WriteFieldEnd();
      }
      // There is no null test here, unlike the strings: a CreateDate explicitly set to 0 is still
      // written, while one that was never set is omitted.
      if (__isset.createDate) {
        field.Name = "createDate"; field.Type = TType.I64; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI64(CreateDate); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ItemStoreInfo(");
      bool __first = true;
      if (ItemStoreId != null && __isset.itemStoreId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ItemStoreId: "); __sb.Append(ItemStoreId); }
      if (Receipt != null && __isset.receipt) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Receipt: "); __sb.Append(Receipt); }
      // With only CreateDate set to 1500, this yields ItemStoreInfo(CreateDate: 1500).
      if (__isset.createDate) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CreateDate: "); __sb.Append(CreateDate); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
