/*
 * Carries one PasswordRestoreResult as a 32-bit integer in field 1. Assigning Result raises
 * __isset.result, and only a flagged result is written or printed.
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
  public partial class PasswordRestoreResponse : TBase
  {
    private PasswordRestoreResult _result;

    public PasswordRestoreResult Result { get { return _result; } set { __isset.result = true; this._result = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool result; }

    public PasswordRestoreResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The cast accepts any integer. A value of 7 becomes a PasswordRestoreResult with no
            // named member, and ToString prints it as "7".
            if (field.Type == TType.I32) { Result = (PasswordRestoreResult)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PasswordRestoreResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // If Result was never assigned, an empty struct is written. The receiver then reads Result
      // as SUCCESS (0) with the flag false, so callers must check __isset.
      if (__isset.result) {
        field.Name = "result"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)Result); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PasswordRestoreResponse(");
      bool __first = true;
      if (__isset.result) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Result: "); __sb.Append(Result); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
