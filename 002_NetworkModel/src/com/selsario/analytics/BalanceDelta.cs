/*
 * Records one balance change as six Thrift fields: a long Timestamp and five int counters. The
 * counters hold the spend type, the common and premium amounts spent, and the common and premium
 * amounts added. All fields are value types, so the __isset flags alone decide what Write sends
 * and ToString prints, and nothing is checked for null. Read sets each field through its setter as
 * it arrives, raising the flag, and keeps prior values for fields the wire lacks.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.analytics
{
  /// <summary>
  /// One change of the balance; Timestamp is Unix seconds and SpentType the spend type (255 for the opening entry).
  /// </summary>
  [Serializable]
  public partial class BalanceDelta : TBase
  {
    private long _timestamp;
    private int _spentType;
    private int _spentCommon;
    private int _spentPremium;
    private int _addCommon;
    private int _addPremium;

    /// <summary>
    /// Setting a property to 0 still raises its flag, so an explicit zero is sent while a field
    /// never set is omitted.
    /// </summary>
    public long Timestamp { get { return _timestamp; } set { __isset.timestamp = true; this._timestamp = value; } }
    public int SpentType { get { return _spentType; } set { __isset.spentType = true; this._spentType = value; } }
    public int SpentCommon { get { return _spentCommon; } set { __isset.spentCommon = true; this._spentCommon = value; } }
    public int SpentPremium { get { return _spentPremium; } set { __isset.spentPremium = true; this._spentPremium = value; } }
    public int AddCommon { get { return _addCommon; } set { __isset.addCommon = true; this._addCommon = value; } }
    public int AddPremium { get { return _addPremium; } set { __isset.addPremium = true; this._addPremium = value; } }

    /// <summary>
    /// The flags are a public struct field, so callers can read them to tell which amounts were
    /// present on the wire.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool timestamp; public bool spentType; public bool spentCommon; public bool spentPremium; public bool addCommon; public bool addPremium; }

    public BalanceDelta() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Timestamp needs an I64 on the wire. An I32 under ID 1 is skipped, not widened, and
            // the field stays unset.
            if (field.Type == TType.I64) { Timestamp = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // The spend fields are plain ints with no range check here, so a negative amount or
            // any SpentType value is stored as received.
            if (field.Type == TType.I32) { SpentType = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { SpentCommon = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { SpentPremium = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { AddCommon = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.I32) { AddPremium = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown IDs are skipped, so records with extra fields still load.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("BalanceDelta");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Fields are written in ID order 1 to 6, each only when flagged. For a delta with only
      // Timestamp and AddCommon set, Write emits fields 1 and 5 and then Stop.
      if (__isset.timestamp) {
        field.Name = "timestamp"; field.Type = TType.I64; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI64(Timestamp); oprot.WriteFieldEnd();
      }
      if (__isset.spentType) {
        field.Name = "spentType"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(SpentType); oprot.WriteFieldEnd();
      }
      if (__isset.spentCommon) {
        field.Name = "spentCommon"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(SpentCommon); oprot.WriteFieldEnd();
      }
      if (__isset.spentPremium) {
        field.Name = "spentPremium"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(SpentPremium); oprot.WriteFieldEnd();
      }
      if (__isset.addCommon) {
        field.Name = "addCommon"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(AddCommon); oprot.WriteFieldEnd();
      }
      if (__isset.addPremium) {
        field.Name = "addPremium"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(AddPremium); oprot.WriteFieldEnd();
      }
      // The Stop marker tells the reader's loop to end.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BalanceDelta(");
      bool __first = true;
      // With Timestamp 100 and AddCommon 5 set, the text is BalanceDelta(Timestamp: 100,
      // AddCommon: 5). The __first flag keeps the comma off the first entry.
      if (__isset.timestamp) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Timestamp: "); __sb.Append(Timestamp); }
      if (__isset.spentType) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SpentType: "); __sb.Append(SpentType); }
      if (__isset.spentCommon) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SpentCommon: "); __sb.Append(SpentCommon); }
      if (__isset.spentPremium) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SpentPremium: "); __sb.Append(SpentPremium); }
      if (__isset.addCommon) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("AddCommon: "); __sb.Append(AddCommon); }
      if (__isset.addPremium) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("AddPremium: "); __sb.Append(AddPremium); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
