/*
 * Thrift struct returned when save data is pulled, with a required result code and optional raw
 * save bytes. Read loops over the fields until the Stop marker, skipping unknown IDs and
 * mismatched types, and throws INVALID_DATA if the result never arrived. Write always sends the
 * result and sends the bytes only when they are flagged and non-null.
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
  public partial class PullSaveResponse : TBase
  {
    /// <summary>
    /// Holds the pulled save bytes; the SaveData setter also flags them for writing.
    /// </summary>
    private byte[] _saveData;

    public SaveServiceResult Result { get; set; }
    public byte[] SaveData { get { return _saveData; } set { __isset.saveData = true; this._saveData = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool saveData; }

    public PullSaveResponse() {
    }

    /// <summary>
    /// Leaves SaveData unflagged, so this form sends only the result code.
    /// </summary>
    public PullSaveResponse(SaveServiceResult result) : this() {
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
            // The cast does no range check, so an unknown code is kept as an undefined enum value.
            if (field.Type == TType.I32) { Result = (SaveServiceResult)iprot.ReadI32(); isset_result = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Binary data travels with the String wire type, so any other type for field 2 is
            // skipped.
            if (field.Type == TType.String) { SaveData = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The check comes after the whole struct is consumed, so SaveData may already be set when it
      // throws.
      if (!isset_result)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PullSaveResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "result"; field.Type = TType.I32; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteI32((int)Result); oprot.WriteFieldEnd();
      // Both the flag and a non-null array are needed, so an empty array is still sent but null is
      // not.
      if (SaveData != null && __isset.saveData) {
        field.Name = "saveData"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(SaveData); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PullSaveResponse(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Result: "); __sb.Append(Result);
      // The byte array is printed through Append(object), so the output shows its type name, not
      // its contents.
      if (SaveData != null && __isset.saveData) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SaveData: "); __sb.Append(SaveData); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
