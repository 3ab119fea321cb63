/*
 * A Thrift exception struct with one optional string field, reason, as field 1. It derives from
 * TException, so it can be thrown, and it implements TBase, so it is read and written like any
 * other struct. The Reason setter marks the field present, and Write omits it when it is unset or
 * null.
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
  /// Declared failure of the game's HTTP services (championship, group tournament, ladder).
  /// </summary>
  [Serializable]
  public partial class ServiceException : TException, TBase
  {
    private string _reason;

    /// <summary>
    /// Reason lives only in this field and is never passed to the base exception.
    /// </summary>
    public string Reason { get { return _reason; } set { __isset.reason = true; this._reason = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool reason; }

    public ServiceException() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Reason = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ServiceException");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (Reason != null && __isset.reason) {
        field.Name = "reason"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(Reason); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Overriding ToString replaces the usual exception text, so the result lists only the reason,
    /// with no type name or stack trace.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ServiceException(");
      bool __first = true;
      if (Reason != null && __isset.reason) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Reason: "); __sb.Append(Reason); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
