/*
 * Identifies a player to the services through up to four optional fields: uid as raw bytes, and
 * uuid, name and deviceId as strings. Each property setter marks its field in __isset. Write puts
 * a field on the wire only when it is both flagged and non-null. Read fills the fields through the
 * setters in whatever order they arrive. GetStateRequest embeds this struct and hands it the
 * protocol for its own Read and Write.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.common
{
  /// <summary>
  /// Who is asking: the profile's online uid, the login service's UUID, the nickname and (optionally) the device.
  /// </summary>
  [Serializable]
  public partial class PlayerId : TBase
  {
    private byte[] _uid;
    private string _uuid;
    private string _name;
    private string _deviceId;

    /// <summary>
    /// Assigning null still sets the flag, but Write and ToString skip the field because they also
    /// test for null.
    /// </summary>
    public byte[] Uid { get { return _uid; } set { __isset.uid = true; this._uid = value; } }
    public string Uuid { get { return _uuid; } set { __isset.uuid = true; this._uuid = value; } }
    public string Name { get { return _name; } set { __isset.name = true; this._name = value; } }
    public string DeviceId { get { return _deviceId; } set { __isset.deviceId = true; this._deviceId = value; } }

    /// <summary>
    /// This is public and mutable, so code can set or clear a flag directly without touching the
    /// value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool uid; public bool uuid; public bool name; public bool deviceId; }

    public PlayerId() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Fields are read until the Stop marker. An ID or wire type this struct does not expect is
      // skipped, so the stream stays aligned for the next field.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Thrift carries binary data under the String type tag. ReadBinary returns the bytes
            // undecoded, while ReadString decodes the other fields as text.
            if (field.Type == TType.String) { Uid = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { Uuid = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { Name = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.String) { DeviceId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PlayerId");
      oprot.WriteStructBegin(struc);
      // One TField is reused for every field. Each block sets Name, Type and ID again before
      // WriteFieldBegin.
      TField field = new TField();
      if (Uid != null && __isset.uid) {
        field.Name = "uid"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(Uid); oprot.WriteFieldEnd();
      }
      if (Uuid != null && __isset.uuid) {
        field.Name = "uuid"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(Uuid); oprot.WriteFieldEnd();
      }
      if (Name != null && __isset.name) {
        field.Name = "name"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(Name); oprot.WriteFieldEnd();
      }
      if (DeviceId != null && __isset.deviceId) {
        field.Name = "deviceId"; field.Type = TType.String; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteString(DeviceId); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PlayerId(");
      bool __first = true;
      // StringBuilder.Append on a byte array appends the type name rather than the bytes, so the
      // uid content never appears here.
      if (Uid != null && __isset.uid) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Uid: "); __sb.Append(Uid); }
      if (Uuid != null && __isset.uuid) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Uuid: "); __sb.Append(Uuid); }
      if (Name != null && __isset.name) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Name: "); __sb.Append(Name); }
      if (DeviceId != null && __isset.deviceId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("DeviceId: "); __sb.Append(DeviceId); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
