/*
 * Response message with four optional fields: a bool at ID 1, a list of AddingResource structs at
 * ID 2, a list of strings at ID 3 and a CareerStatus enum sent as i32 at ID 4. Property setters
 * raise __isset flags, and Read assigns through them. Write and ToString emit only flagged fields,
 * and the two lists must also be non-null. Each list is framed by a header holding its element
 * type and count, and Read loops exactly that count.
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
  /// Resources, cars and a career position granted to the player by the server.
  /// </summary>
  [Serializable]
  public partial class AddResourceToPlayerCheckResponse : TBase
  {
    private bool _containsResource;
    private List<AddingResource> _resourceList;
    private List<string> _carList;
    private CareerStatus _careerStatus;

    public bool ContainsResource { get { return _containsResource; } set { __isset.containsResource = true; this._containsResource = value; } }
    public List<AddingResource> ResourceList { get { return _resourceList; } set { __isset.resourceList = true; this._resourceList = value; } }
    public List<string> CarList { get { return _carList; } set { __isset.carList = true; this._carList = value; } }
    public CareerStatus CareerStatus { get { return _careerStatus; } set { __isset.careerStatus = true; this._careerStatus = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool containsResource; public bool resourceList; public bool carList; public bool careerStatus; }

    public AddResourceToPlayerCheckResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Bool) { ContainsResource = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // A fresh list replaces any earlier one, so a repeated field 2 keeps only its last
                // occurrence rather than appending.
                ResourceList = new List<AddingResource>();
                TList _list69 = iprot.ReadListBegin();
                // The loop bound comes from the list header. For a count of 3, exactly three
                // AddingResource structs are read, each through its own Read. A count of 0 yields
                // an empty but non-null, flagged list.
                for( int _i70 = 0; _i70 < _list69.Count; ++_i70)
                {
                  AddingResource _elem71;
                  _elem71 = new AddingResource();
                  _elem71.Read(iprot);
                  ResourceList.Add(_elem71);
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
                CarList = new List<string>();
                TList _list72 = iprot.ReadListBegin();
                for( int _i73 = 0; _i73 < _list72.Count; ++_i73)
                {
                  string _elem74;
                  _elem74 = iprot.ReadString();
                  CarList.Add(_elem74);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            // The cast accepts any i32, so a number with no matching CareerStatus member is stored
            // as is rather than rejected.
            if (field.Type == TType.I32) { CareerStatus = (CareerStatus)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("AddResourceToPlayerCheckResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Only the flag is tested, so an explicitly set false is still written as field 1.
      if (__isset.containsResource) {
        field.Name = "containsResource"; field.Type = TType.Bool; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBool(ContainsResource); oprot.WriteFieldEnd();
      }
      // A null list is omitted even when flagged, while an empty list is written as a header with
      // count 0.
      if (ResourceList != null && __isset.resourceList) {
        field.Name = "resourceList"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The header states element type Struct and the current Count, and the loop writes
          // exactly that many elements. The list must therefore not change size during Write.
          oprot.WriteListBegin(new TList(TType.Struct, ResourceList.Count));
          foreach (AddingResource _iter75 in ResourceList)
          {
            _iter75.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (CarList != null && __isset.carList) {
        field.Name = "carList"; field.Type = TType.List; field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.String, CarList.Count));
          foreach (string _iter76 in CarList)
          {
            oprot.WriteString(_iter76);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (__isset.careerStatus) {
        field.Name = "careerStatus"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)CareerStatus); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AddResourceToPlayerCheckResponse(");
      bool __first = true;
      if (__isset.containsResource) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ContainsResource: "); __sb.Append(ContainsResource); }
      // StringBuilder.Append(object) uses List<T>.ToString, which gives the type name, so the
      // items themselves do not appear in the text.
      if (ResourceList != null && __isset.resourceList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ResourceList: "); __sb.Append(ResourceList); }
      if (CarList != null && __isset.carList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CarList: "); __sb.Append(CarList); }
      if (__isset.careerStatus) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CareerStatus: "); __sb.Append(CareerStatus); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
