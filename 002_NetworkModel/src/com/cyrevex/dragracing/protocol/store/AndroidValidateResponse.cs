/*
 * Wraps a single optional string result as a Thrift struct with field id 1, tracked by an __isset
 * flag that the setter turns on. Read accepts the field only when its wire type is a string and
 * skips anything else. Write sends it only when it is flagged and non-null, then ends with the
 * stop marker that the reader loop relies on.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.store
{
  [Serializable]
  public partial class AndroidValidateResponse : TBase
  {
    private string _encryptResult;

    public string EncryptResult { get { return _encryptResult; } set { __isset.encryptResult = true; this._encryptResult = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool encryptResult; }

    public AndroidValidateResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Each pass reads one field header, and the loop ends at the stop marker written by Write
      // below. ReadFieldEnd must follow every field, whether it was read or skipped.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { EncryptResult = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("AndroidValidateResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (EncryptResult != null && __isset.encryptResult) {
        field.Name = "encryptResult"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(EncryptResult); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AndroidValidateResponse(");
      bool __first = true;
      // With the result set to "ok", this yields AndroidValidateResponse(EncryptResult: ok); an
      // unset or null result gives AndroidValidateResponse().
      if (EncryptResult != null && __isset.encryptResult) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("EncryptResult: "); __sb.Append(EncryptResult); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
