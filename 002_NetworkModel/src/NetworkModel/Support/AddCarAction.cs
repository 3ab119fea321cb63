/*
 * Describes adding a car as a Thrift struct, with an optional model string (id 1) and an optional
 * race flag (id 2). The setters mark presence in __isset, and Read fills the fields through them
 * without throwing for missing ones. Write and ToString include only marked fields and skip a null
 * model.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel.Support
{
  [Serializable]
  public partial class AddCarAction : TBase
  {
    private string _model;
    private bool _race;

    public string Model { get { return _model; } set { __isset.model = true; this._model = value; } }
    public bool Race { get { return _race; } set { __isset.race = true; this._race = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool model; public bool race; }

    public AddCarAction() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // The loop condition tests the header just read, so the stop marker ends the loop before any
      // case of the switch runs.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Model = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Bool) { Race = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("AddCarAction");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (Model != null && __isset.model) {
        field.Name = "model"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(Model); oprot.WriteFieldEnd();
      }
      // Race is a bool, so the flag alone decides; a race explicitly set to false is still
      // written.
      if (__isset.race) {
        field.Name = "race"; field.Type = TType.Bool; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteBool(Race); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AddCarAction(");
      bool __first = true;
      // __first puts ", " only between entries. Example: with only Race = true the result is
      // "AddCarAction(Race: True)".
      if (Model != null && __isset.model) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Model: "); __sb.Append(Model); }
      if (__isset.race) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Race: "); __sb.Append(Race); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
