/*
 * Struct with two optional fields, a string Uid in field 1 and a byte array Solution in field 2,
 * each flagged in __isset by its setter. Neither field is required, so Read accepts an answer with
 * either or both missing, and callers must check Solution for null before using it. Write and
 * ToString include a field only when it is flagged and non-null.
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
  /// Answer of the support service: the request id, and a Solution encrypted under the session key if there is one.
  /// </summary>
  [Serializable]
  public partial class SupportRequestAnswer : TBase
  {
    private string _uid;
    private byte[] _solution;

    /// <summary>
    /// Both setters flag their field even for null, so a flagged field is not proof of a value.
    /// </summary>
    public string Uid { get { return _uid; } set { __isset.uid = true; this._uid = value; } }
    public byte[] Solution { get { return _solution; } set { __isset.solution = true; this._solution = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool uid; public bool solution; }

    public SupportRequestAnswer() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Uid = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Solution is taken as raw bytes; nothing is decrypted or decoded in this struct.
            if (field.Type == TType.String) { Solution = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SupportRequestAnswer");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (Uid != null && __isset.uid) {
        field.Name = "uid"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(Uid); oprot.WriteFieldEnd();
      }
      // Uid and Solution are checked on their own, so an answer can carry a Solution without a
      // Uid.
      if (Solution != null && __isset.solution) {
        field.Name = "solution"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(Solution); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SupportRequestAnswer(");
      bool __first = true;
      if (Uid != null && __isset.uid) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Uid: "); __sb.Append(Uid); }
      // The byte array prints as its type name, so the solution bytes do not appear in the text.
      if (Solution != null && __isset.solution) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Solution: "); __sb.Append(Solution); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
