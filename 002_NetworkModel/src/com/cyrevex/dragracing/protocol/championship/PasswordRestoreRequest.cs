/*
 * Password-restore request with one optional string, Email, as field 1. The setter raises
 * __isset.email, and Read assigns the value only when field 1 arrives as a string. Write and
 * ToString include it only when it is both flagged and non-null.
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
  [Serializable]
  public partial class PasswordRestoreRequest : TBase
  {
    private string _email;

    public string Email { get { return _email; } set { __isset.email = true; this._email = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool email; }

    public PasswordRestoreRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // If field 1 appears twice, the later value overwrites the earlier one.
            if (field.Type == TType.String) { Email = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PasswordRestoreRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // An empty string is non-null, so it is still written, as a zero-length string.
      if (Email != null && __isset.email) {
        field.Name = "email"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(Email); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PasswordRestoreRequest(");
      bool __first = true;
      // The address is printed as it is, so any logged text of this object contains it.
      if (Email != null && __isset.email) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Email: "); __sb.Append(Email); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
