/*
 * Moves a car record of five required fields over a Thrift protocol: a string model in field 1,
 * three booleans in fields 2 to 4 and a byte array of upgrades in field 5. Unlike the optional
 * message types beside it, it has plain auto-properties and no __isset struct, so Write and
 * ToString always include every field. Read tracks which fields arrived in local flags. Only after
 * the whole struct is consumed does it throw TProtocolException with INVALID_DATA if any field is
 * missing.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.ladder
{
  /// <summary>
  /// A car of the player's garage: model, race mod, turbo and nitro flags, and the grades of its upgrades (each category ended by 0).
  /// </summary>
  [Serializable]
  public partial class SCar : TBase
  {
    public string Model { get; set; }
    public bool RaceMod { get; set; }
    public bool Turbo { get; set; }
    public bool Nitro { get; set; }
    public byte[] Upgrades { get; set; }

    public SCar() {
    }

    /// <summary>
    /// Sets all five values at once, which is how an instance is made ready for Write. The
    /// parameterless constructor leaves Model and Upgrades null and the three booleans false.
    /// </summary>
    public SCar(string model, bool raceMod, bool turbo, bool nitro, byte[] upgrades) : this() {
      this.Model = model;
      this.RaceMod = raceMod;
      this.Turbo = turbo;
      this.Nitro = nitro;
      this.Upgrades = upgrades;
    }

    public void Read (TProtocol iprot)
    {
      // These local flags start false on every call, so the required-field checks apply to each
      // message on its own and never to values left from an earlier read.
      bool isset_model = false;
      bool isset_raceMod = false;
      bool isset_turbo = false;
      bool isset_nitro = false;
      bool isset_upgrades = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Model = iprot.ReadString(); isset_model = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Bool) { RaceMod = iprot.ReadBool(); isset_raceMod = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.Bool) { Turbo = iprot.ReadBool(); isset_turbo = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.Bool) { Nitro = iprot.ReadBool(); isset_nitro = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            // A field with the right id but the wrong wire type is skipped and its flag stays
            // false, so it fails the required check below just like an absent field.
            if (field.Type == TType.String) { Upgrades = iprot.ReadBinary(); isset_upgrades = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The checks run after ReadStructEnd, so on failure the stream is already past this struct
      // and the properties hold whichever fields did arrive.
      if (!isset_model)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_raceMod)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_turbo)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_nitro)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_upgrades)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SCar");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // No field is guarded by a null check or a flag, so whatever Model and Upgrades hold is
      // passed straight to the protocol.
      field.Name = "model"; field.Type = TType.String; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteString(Model); oprot.WriteFieldEnd();
      field.Name = "raceMod"; field.Type = TType.Bool; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteBool(RaceMod); oprot.WriteFieldEnd();
      field.Name = "turbo"; field.Type = TType.Bool; field.ID = 3;
      oprot.WriteFieldBegin(field); oprot.WriteBool(Turbo); oprot.WriteFieldEnd();
      field.Name = "nitro"; field.Type = TType.Bool; field.ID = 4;
      oprot.WriteFieldBegin(field); oprot.WriteBool(Nitro); oprot.WriteFieldEnd();
      field.Name = "upgrades"; field.Type = TType.String; field.ID = 5;
      oprot.WriteFieldBegin(field); oprot.WriteBinary(Upgrades); oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SCar(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Model: "); __sb.Append(Model);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceMod: "); __sb.Append(RaceMod);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Turbo: "); __sb.Append(Turbo);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Nitro: "); __sb.Append(Nitro);
      // Upgrades appears as the byte array's type name, not its grades.
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Upgrades: "); __sb.Append(Upgrades);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
