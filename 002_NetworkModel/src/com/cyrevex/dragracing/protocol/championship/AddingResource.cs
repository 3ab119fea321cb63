/*
 * Thrift struct with three optional fields: ResourceType as an enum sent as i32 (ID 1), Count as
 * i32 (ID 2) and Comment as a string (ID 3). Setters raise __isset flags and Read assigns through
 * them, so a decoded instance flags exactly the fields that arrived with the expected type. Write
 * and ToString emit only flagged fields, and Comment also only when it is non-null.
 * AddResourceToPlayerCheckResponse reads and writes lists of these through Read and Write.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.championship
{
  /// <summary>
  /// Currency granted to the player by the server, with a comment to show.
  /// </summary>
  [Serializable]
  public partial class AddingResource : TBase
  {
    private ResourceType _resourceType;
    private int _count;
    private string _comment;

    public ResourceType ResourceType { get { return _resourceType; } set { __isset.resourceType = true; this._resourceType = value; } }
    /// <summary>
    /// Count is checked neither for range nor for sign here; whatever i32 arrives is stored.
    /// </summary>
    public int Count { get { return _count; } set { __isset.count = true; this._count = value; } }
    public string Comment { get { return _comment; } set { __isset.comment = true; this._comment = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool resourceType; public bool count; public bool comment; }

    public AddingResource() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The enum cast does not validate, so an unknown numeric code is kept as an unnamed
            // ResourceType value instead of failing.
            if (field.Type == TType.I32) { ResourceType = (ResourceType)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Count = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { Comment = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("AddingResource");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.resourceType) {
        field.Name = "resourceType"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)ResourceType); oprot.WriteFieldEnd();
      }
      if (__isset.count) {
        field.Name = "count"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Count); oprot.WriteFieldEnd();
      }
      // Setting Comment to null raises the flag, but the field is still left out of the output.
      if (Comment != null && __isset.comment) {
        field.Name = "comment"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(Comment); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AddingResource(");
      bool __first = true;
      // ResourceType prints through the enum's ToString: a named member shows its name, and an
      // unnamed value shows its number.
      if (__isset.resourceType) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ResourceType: "); __sb.Append(ResourceType); }
      if (__isset.count) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Count: "); __sb.Append(Count); }
      if (Comment != null && __isset.comment) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Comment: "); __sb.Append(Comment); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
