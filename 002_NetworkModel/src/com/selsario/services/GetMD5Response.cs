/*
 * Serializes a response that pairs a required SaveServiceResult with an optional MD5 string,
 * reading and writing it on a Thrift protocol stream. Read throws if the result is missing. Write
 * always sends the result and sends the MD5 only when it was assigned and is non-null.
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
  [Serializable]
  public partial class GetMD5Response : TBase
  {
    private string _mD5;

    /// <summary>
    /// No isset tracking; the result is always written, so a default instance sends the enum's zero
    /// value.
    /// </summary>
    public SaveServiceResult Result { get; set; }
    public string MD5 { get { return _mD5; } set { __isset.mD5 = true; this._mD5 = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool mD5; }

    public GetMD5Response() {
    }

    /// <summary>
    /// Sets only the result, so the MD5 field stays unflagged and is omitted until it is assigned.
    /// </summary>
    public GetMD5Response(SaveServiceResult result) : this() {
      this.Result = result;
    }

    public void Read (TProtocol iprot)
    {
      bool isset_result = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The integer is cast to the enum without range checking, so a number that matches no
            // named member is stored as-is.
            if (field.Type == TType.I32) { Result = (SaveServiceResult)iprot.ReadI32(); isset_result = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { MD5 = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // A missing MD5 is accepted; only a missing result rejects the response.
      if (!isset_result)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GetMD5Response");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "result"; field.Type = TType.I32; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteI32((int)Result); oprot.WriteFieldEnd();
      // Both conditions are required: the flag must be set and the value must be non-null.
      if (MD5 != null && __isset.mD5) {
        field.Name = "mD5"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(MD5); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GetMD5Response(");
      bool __first = true;
      // Enums are appended by member name, or as the number when the value matches no member.
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Result: "); __sb.Append(Result);
      if (MD5 != null && __isset.mD5) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MD5: "); __sb.Append(MD5); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
