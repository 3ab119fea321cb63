/*
 * Carries a code and a user id as a two-field struct. Write always emits both strings, Code as
 * field 1 and UserId as field 2. Read returns only if both arrive with string type, so the two
 * fields are required in both directions.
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
  public partial class DeviceCodeActivationRequest : TBase
  {
    public string Code { get; set; }
    public string UserId { get; set; }

    public DeviceCodeActivationRequest() {
    }

    public DeviceCodeActivationRequest(string code, string userId) : this() {
      this.Code = code;
      this.UserId = userId;
    }

    /// <summary>
    /// Loops field by field until the Stop marker. A field with a known id but the wrong wire type
    /// is skipped rather than read, so it does not count as present.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_code = false;
      bool isset_userId = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Code = iprot.ReadString(); isset_code = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { UserId = iprot.ReadString(); isset_userId = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The checks run only after ReadStructEnd, so the whole struct is consumed before a missing
      // field throws INVALID_DATA. For example, input holding only field 1 passes this check and
      // fails the next one.
      if (!isset_code)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_userId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("DeviceCodeActivationRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "code"; field.Type = TType.String; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteString(Code); oprot.WriteFieldEnd();
      field.Name = "userId"; field.Type = TType.String; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteString(UserId); oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("DeviceCodeActivationRequest(");
      bool __first = true;
      // __first is always true at this point, so no separator comes before Code. The output reads
      // "DeviceCodeActivationRequest(Code: x, UserId: y)".
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Code: "); __sb.Append(Code);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("UserId: "); __sb.Append(UserId);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
