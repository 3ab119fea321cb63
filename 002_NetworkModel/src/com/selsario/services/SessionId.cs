/*
 * Struct with two required byte arrays, Key in field 1 and IV in field 2. Read accepts the fields
 * in any order by id and then throws TProtocolException INVALID_DATA if either one never arrived,
 * so Read never returns a half-filled SessionId. Write always sends both fields, with no null
 * check and no set flag.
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
  /// Session key for the support answer: the AES key encrypted with the service's RSA key, and the IV.
  /// </summary>
  [Serializable]
  public partial class SessionId : TBase
  {
    public byte[] Key { get; set; }
    public byte[] IV { get; set; }

    public SessionId() {
    }

    public SessionId(byte[] key, byte[] iV) : this() {
      this.Key = key;
      this.IV = iV;
    }

    public void Read (TProtocol iprot)
    {
      // Local flags take the place of an __isset struct because these are plain auto-properties.
      // Whether both fields are present is checked only after parsing ends.
      bool isset_key = false;
      bool isset_iV = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Key = iprot.ReadBinary(); isset_key = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { IV = iprot.ReadBinary(); isset_iV = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Checked after ReadStructEnd, so the whole struct is consumed from the stream even when it
      // is rejected.
      if (!isset_key)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_iV)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SessionId");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "key"; field.Type = TType.String; field.ID = 1;
      // Both fields are always sent, so Key and IV must be assigned before Write is called.
      oprot.WriteFieldBegin(field); oprot.WriteBinary(Key); oprot.WriteFieldEnd();
      field.Name = "iV"; field.Type = TType.String; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteBinary(IV); oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SessionId(");
      bool __first = true;
      // Append(object) calls ToString on the byte array, which prints the array's type name rather
      // than its bytes.
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Key: "); __sb.Append(Key);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("IV: "); __sb.Append(IV);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
