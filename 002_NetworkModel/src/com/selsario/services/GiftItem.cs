/*
 * Serializes one gift entry, an id string and a count, to and from a Thrift protocol stream. Both
 * fields are optional. Their setters flag them in __isset, Read fills only the fields that arrive,
 * and Write and ToString emit only the flagged fields; the id must also be non-null.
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
  /// One item of a gift: a crate, car or upgrade-part id and how many.
  /// </summary>
  [Serializable]
  public partial class GiftItem : TBase
  {
    private string _id;
    private int _count;

    public string Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    /// <summary>
    /// An explicit Count of 0 is flagged and therefore written, whereas a count that was never
    /// assigned is left out.
    /// </summary>
    public int Count { get { return _count; } set { __isset.count = true; this._count = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id; public bool count; }

    public GiftItem() {
    }

    /// <summary>
    /// Fields with the wrong wire type are skipped, which leaves the earlier value and flag
    /// unchanged; no field is required.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Id = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Count = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GiftItem");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // The id requires both the flag and a non-null value, while the count needs only the flag.
      if (Id != null && __isset.id) {
        field.Name = "id"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(Id); oprot.WriteFieldEnd();
      }
      if (__isset.count) {
        field.Name = "count"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Count); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GiftItem(");
      bool __first = true;
      // For example, Id "x" with Count 3 gives "GiftItem(Id: x, Count: 3)".
      if (Id != null && __isset.id) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (__isset.count) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Count: "); __sb.Append(Count); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
