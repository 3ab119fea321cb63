/*
 * Serializes a gift to and from a Thrift protocol stream: an id, a list of GiftItem entries, a
 * list of Platform values and a comment. All four are optional. Each property setter flags its
 * field in __isset, and Write and ToString include only fields that are both flagged and non-null.
 * Read fills whatever fields arrive, parses each GiftItem with its own Read, and never rejects a
 * payload for missing fields.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.services
{
  /// <summary>
  /// A gift handed out at login, for the listed platforms (all when the list is empty).
  /// </summary>
  [Serializable]
  public partial class Gift : TBase
  {
    private string _giftId;
    private List<GiftItem> _items;
    private List<Platform> _platforms;
    private string _comment;

    public string GiftId { get { return _giftId; } set { __isset.giftId = true; this._giftId = value; } }
    /// <summary>
    /// Assigning a list flags it, and Write then sends it even if it is empty.
    /// </summary>
    public List<GiftItem> Items { get { return _items; } set { __isset.items = true; this._items = value; } }
    public List<Platform> Platforms { get { return _platforms; } set { __isset.platforms = true; this._platforms = value; } }
    public string Comment { get { return _comment; } set { __isset.comment = true; this._comment = value; } }

    /// <summary>
    /// Public and writable; a cleared flag hides its field from Write and ToString without changing
    /// the stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool giftId; public bool items; public bool platforms; public bool comment; }

    public Gift() {
    }

    /// <summary>
    /// Fields not present in the payload keep whatever values the instance already held.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { GiftId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // The list is replaced on each occurrence of the field. Its header gives the
                // count, and each element is a new GiftItem that reads its own nested struct. For
                // example, a count of 2 consumes two complete GiftItem structs in order.
                Items = new List<GiftItem>();
                TList _list1 = iprot.ReadListBegin();
                for( int _i2 = 0; _i2 < _list1.Count; ++_i2)
                {
                  GiftItem _elem3;
                  _elem3 = new GiftItem();
                  _elem3.Read(iprot);
                  Items.Add(_elem3);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                Platforms = new List<Platform>();
                TList _list4 = iprot.ReadListBegin();
                for( int _i5 = 0; _i5 < _list4.Count; ++_i5)
                {
                  Platform _elem6;
                  // Each platform is read as a 32-bit integer and cast to Platform without range
                  // checking.
                  _elem6 = (Platform)iprot.ReadI32();
                  Platforms.Add(_elem6);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.String) { Comment = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Gift");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (GiftId != null && __isset.giftId) {
        field.Name = "giftId"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(GiftId); oprot.WriteFieldEnd();
      }
      // Written as a list of Struct elements, with each item writing itself; a null element in the
      // list throws when its Write is called.
      if (Items != null && __isset.items) {
        field.Name = "items"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, Items.Count));
          foreach (GiftItem _iter7 in Items)
          {
            _iter7.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Platforms != null && __isset.platforms) {
        field.Name = "platforms"; field.Type = TType.List; field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          // A flagged empty list is written with a count of 0, which is distinct from omitting the
          // field altogether.
          oprot.WriteListBegin(new TList(TType.I32, Platforms.Count));
          foreach (Platform _iter8 in Platforms)
          {
            oprot.WriteI32((int)_iter8);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Comment != null && __isset.comment) {
        field.Name = "comment"; field.Type = TType.String; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteString(Comment); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Gift(");
      bool __first = true;
      if (GiftId != null && __isset.giftId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GiftId: "); __sb.Append(GiftId); }
      // The lists are appended through Append(object), which prints the collection type name
      // rather than the elements.
      if (Items != null && __isset.items) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Items: "); __sb.Append(Items); }
      if (Platforms != null && __isset.platforms) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Platforms: "); __sb.Append(Platforms); }
      if (Comment != null && __isset.comment) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Comment: "); __sb.Append(Comment); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
