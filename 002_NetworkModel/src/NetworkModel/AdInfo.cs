/*
 * Pairs a string ID with a raw byte payload and moves them through a Thrift protocol as a struct
 * with field IDs 1 and 2. Setters raise the matching __isset flag; Write and ToString include a
 * field only when its flag is set and its value is non-null, and Read fills fields by ID and wire
 * type until the Stop marker. No constructor sets defaults, so a fresh instance writes an empty
 * struct.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;
namespace NetworkModel
{
[Serializable]
public partial class AdInfo : TBase
{
  private string _id;
  private byte[] _purchases;

  [Serializable]
  public struct Isset {
    public bool id;
    public bool purchases;
  }

  public string Id {
    get {
      return _id;
    }
    set {
      __isset.id = true;
      _id = value;
    }
  }

  public byte[] Purchases {
    get {
      return _purchases;
    }
    set {
      __isset.purchases = true;
      _purchases = value;
    }
  }

  public Isset __isset;

  public void Read (TProtocol iprot)
  {
    iprot.ReadStructBegin();
    while (true)
    {
      TField field = iprot.ReadFieldBegin();
      if (field.Type == TType.Stop) { 
        break;
      }
      switch (field.ID)
      {
        case 1:
          if (field.Type == TType.String) {
            Id = iprot.ReadString();
          } else { 
            TProtocolUtil.Skip(iprot, field.Type);
          }
          break;
        case 2:
          // Binary data travels under the String wire type, so the type check is TType.String
          // while the value is read back as bytes.
          if (field.Type == TType.String) {
            Purchases = iprot.ReadBinary();
          } else { 
            TProtocolUtil.Skip(iprot, field.Type);
          }
          break;
        // Unknown IDs are consumed and ignored so extra fields from the writer do not break
        // reading.
        default: 
          TProtocolUtil.Skip(iprot, field.Type);
          break;
      }
      iprot.ReadFieldEnd();
    }
    iprot.ReadStructEnd();
  }

  public void Write(TProtocol oprot) {
    TStruct struc = new TStruct("AdInfo");
    oprot.WriteStructBegin(struc);
    TField field = new TField();
    if (Id != null && __isset.id) {
      field.Name = "id";
      field.Type = TType.String;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(Id);
      oprot.WriteFieldEnd();
    }
    if (Purchases != null && __isset.purchases) {
      field.Name = "purchases";
      // Tagged String to match the reader's check for field 2; WriteBinary puts the raw bytes in
      // that slot.
      field.Type = TType.String;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteBinary(Purchases);
      oprot.WriteFieldEnd();
    }
    oprot.WriteFieldStop();
    oprot.WriteStructEnd();
  }

  public override string ToString() {
    StringBuilder __sb = new StringBuilder("AdInfo(");
    bool __first = true;
    if (Id != null && __isset.id) {
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Id: ");
      __sb.Append(Id);
    }
    if (Purchases != null && __isset.purchases) {
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Purchases: ");
      __sb.Append(Purchases);
    }
    __sb.Append(")");
    return __sb.ToString();
  }
}
}
