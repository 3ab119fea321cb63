/*
 * Holds a player's soft and hard currency gains and consumption, plus a list of log strings, and
 * moves them over a Thrift protocol. Each property setter also raises a matching flag in __isset.
 * Write emits only flagged fields, and Read sets the properties, so the flags get raised again. A
 * value read from the wire is therefore written back out on the next Write. ToString follows the
 * same flags.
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
  [Serializable]
  public partial class BalanceInfo : TBase
  {
    /// <summary>
    /// Backing fields for the properties below; a zero here is indistinguishable from "never set"
    /// except through the matching __isset flag.
    /// </summary>
    private int _softGain;
    private int _softConsume;
    private int _hardGain;
    private int _hardConsume;
    private List<string> _log;

    /// <summary>
    /// Assigning any value, including 0, marks the field as set, so it will be written even if it
    /// equals the default.
    /// </summary>
    public int SoftGain { get { return _softGain; } set { __isset.softGain = true; this._softGain = value; } }
    public int SoftConsume { get { return _softConsume; } set { __isset.softConsume = true; this._softConsume = value; } }
    public int HardGain { get { return _hardGain; } set { __isset.hardGain = true; this._hardGain = value; } }
    public int HardConsume { get { return _hardConsume; } set { __isset.hardConsume = true; this._hardConsume = value; } }
    public List<string> Log { get { return _log; } set { __isset.log = true; this._log = value; } }

    /// <summary>
    /// Public so callers can clear a flag by hand; a cleared flag makes Write and ToString drop
    /// that field while its value stays in the backing field.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool softGain; public bool softConsume; public bool hardGain; public bool hardConsume; public bool log; }

    public BalanceInfo() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Fields may arrive in any order and the loop runs until a Stop marker. Fields that are
      // absent keep whatever value and flag the object already had.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A field with ID 1 but a non-I32 type is skipped whole, so SoftGain and its flag stay
            // unchanged rather than being misread.
            if (field.Type == TType.I32) { SoftGain = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { SoftConsume = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { HardGain = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { HardConsume = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.List) {
              {
                // A fresh list replaces any previous one. Its length comes from the list header,
                // and the strings are appended in wire order.
                Log = new List<string>();
                TList _list17 = iprot.ReadListBegin();
                for( int _i18 = 0; _i18 < _list17.Count; ++_i18)
                {
                  string _elem19;
                  _elem19 = iprot.ReadString();
                  Log.Add(_elem19);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown field IDs are skipped rather than rejected, so senders with extra fields can
          // still be read.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("BalanceInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Example: after SoftGain = 5 alone, the output is field 1 as I32 5 followed by Stop.
      if (__isset.softGain) {
        field.Name = "softGain"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(SoftGain); oprot.WriteFieldEnd();
      }
      if (__isset.softConsume) {
        field.Name = "softConsume"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(SoftConsume); oprot.WriteFieldEnd();
      }
      if (__isset.hardGain) {
        field.Name = "hardGain"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(HardGain); oprot.WriteFieldEnd();
      }
      if (__isset.hardConsume) {
        field.Name = "hardConsume"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(HardConsume); oprot.WriteFieldEnd();
      }
      // Log = null still raises the flag, but the null check keeps field 5 out of the output.
      if (Log != null && __isset.log) {
        field.Name = "log"; field.Type = TType.List; field.ID = 5;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.String, Log.Count));
          foreach (string _iter20 in Log)
          {
            oprot.WriteString(_iter20);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends the field loop in Read; without it a reader would run into
      // the next struct's bytes.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BalanceInfo(");
      // __first suppresses the separator before the first printed field, e.g. SoftGain 5 and
      // HardConsume 0 give "BalanceInfo(SoftGain: 5, HardConsume: 0)".
      bool __first = true;
      if (__isset.softGain) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SoftGain: "); __sb.Append(SoftGain); }
      if (__isset.softConsume) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SoftConsume: "); __sb.Append(SoftConsume); }
      if (__isset.hardGain) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("HardGain: "); __sb.Append(HardGain); }
      if (__isset.hardConsume) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("HardConsume: "); __sb.Append(HardConsume); }
      if (Log != null && __isset.log) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Log: "); __sb.Append(Log); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
