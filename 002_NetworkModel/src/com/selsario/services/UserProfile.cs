/*
 * Struct with a required byte array Save in field 1 and three optional strings, DeviceId, Name and
 * SocialId, in fields 2 to 4. Save is a plain auto-property: Read tracks it with a local flag and
 * throws INVALID_DATA after consuming the whole struct if it was absent, and Write always sends
 * it. The optional strings carry __isset flags set by their setters and are written only when
 * flagged and non-null. A profile built with the one-argument constructor therefore sends just the
 * save.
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
  /// Who asks the support service: the compact cloud save of the player, and the device, name and social id.
  /// </summary>
  [Serializable]
  public partial class UserProfile : TBase
  {
    private string _deviceId;
    private string _name;
    private string _socialId;

    /// <summary>
    /// No set flag: whether Save is present is enforced only when reading.
    /// </summary>
    public byte[] Save { get; set; }
    public string DeviceId { get { return _deviceId; } set { __isset.deviceId = true; this._deviceId = value; } }
    public string Name { get { return _name; } set { __isset.name = true; this._name = value; } }
    public string SocialId { get { return _socialId; } set { __isset.socialId = true; this._socialId = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool deviceId; public bool name; public bool socialId; }

    public UserProfile() {
    }

    /// <summary>
    /// Sets only Save. The three strings stay unflagged and null, so Write leaves them out.
    /// </summary>
    public UserProfile(byte[] save) : this() {
      this.Save = save;
    }

    public void Read (TProtocol iprot)
    {
      bool isset_save = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Save is the one field whose absence Read rejects. The other cases only assign
            // optional properties.
            if (field.Type == TType.String) { Save = iprot.ReadBinary(); isset_save = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { DeviceId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { Name = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.String) { SocialId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Checked after ReadStructEnd, so the stream stays aligned even when the profile is
      // rejected.
      if (!isset_save)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("UserProfile");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Written first and unconditionally, so Save must be assigned before Write.
      field.Name = "save"; field.Type = TType.String; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteBinary(Save); oprot.WriteFieldEnd();
      // Each optional string needs both its flag and a non-null value; assigning null through a
      // setter flags the field but still omits it.
      if (DeviceId != null && __isset.deviceId) {
        field.Name = "deviceId"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(DeviceId); oprot.WriteFieldEnd();
      }
      if (Name != null && __isset.name) {
        field.Name = "name"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(Name); oprot.WriteFieldEnd();
      }
      if (SocialId != null && __isset.socialId) {
        field.Name = "socialId"; field.Type = TType.String; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteString(SocialId); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UserProfile(");
      bool __first = true;
      // Save prints as the byte array's type name, not its contents.
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Save: "); __sb.Append(Save);
      if (DeviceId != null && __isset.deviceId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("DeviceId: "); __sb.Append(DeviceId); }
      if (Name != null && __isset.name) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Name: "); __sb.Append(Name); }
      if (SocialId != null && __isset.socialId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SocialId: "); __sb.Append(SocialId); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
