/*
 * Holds one opaque byte array in field 1 and moves it over a Thrift protocol without looking
 * inside it. The property setter raises __isset.raceContext, and Write emits the field only when
 * that flag is set and the array is non-null.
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
  /// A race context as issued by the server: compact RaceContext bytes, sent back unchanged.
  /// </summary>
  [Serializable]
  public partial class RaceContextSigned : TBase
  {
    private byte[] _raceContext;

    public byte[] RaceContext { get { return _raceContext; } set { __isset.raceContext = true; this._raceContext = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool raceContext; }

    public RaceContextSigned() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Thrift binary data shares the String wire type, so the check accepts String and the
            // value is read with ReadBinary rather than ReadString.
            if (field.Type == TType.String) { RaceContext = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("RaceContextSigned");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // An empty array passes the null check and is written as a zero-length value.
      if (RaceContext != null && __isset.raceContext) {
        field.Name = "raceContext"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(RaceContext); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceContextSigned(");
      bool __first = true;
      // Appending a byte array prints the array's type name, not its bytes, so logs never show the
      // content.
      if (RaceContext != null && __isset.raceContext) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceContext: "); __sb.Append(RaceContext); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
