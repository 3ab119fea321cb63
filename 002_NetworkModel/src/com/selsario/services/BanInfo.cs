/*
 * Serializes a ban record to and from a Thrift protocol stream, with all three fields optional.
 * Each property setter raises a flag in the public __isset struct. Read fills only the fields
 * present and never throws for a missing one. Write and ToString emit only the flagged fields, and
 * the description is also skipped when it is null.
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
  /// Why and for how long an account is banned: BanDate in Java milliseconds, BanTerm in seconds (-1 for ever).
  /// </summary>
  [Serializable]
  public partial class BanInfo : TBase
  {
    private string _banDescription;
    /// <summary>
    /// Defaults to 0; only __isset.banDate tells an unset date apart from one that was set to zero.
    /// </summary>
    private long _banDate;
    private long _banTerm;

    public string BanDescription { get { return _banDescription; } set { __isset.banDescription = true; this._banDescription = value; } }
    public long BanDate { get { return _banDate; } set { __isset.banDate = true; this._banDate = value; } }
    /// <summary>
    /// Assigning any value, including -1, raises the flag so that the term is written.
    /// </summary>
    public long BanTerm { get { return _banTerm; } set { __isset.banTerm = true; this._banTerm = value; } }

    /// <summary>
    /// Public and writable; clearing a flag drops that field from Write and ToString without
    /// changing its stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool banDescription; public bool banDate; public bool banTerm; }

    public BanInfo() {
    }

    /// <summary>
    /// There are no required checks, and fields are not reset first, so reading into a reused
    /// instance keeps earlier values for any field missing from the new payload.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { BanDescription = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I64) { BanDate = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I64) { BanTerm = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("BanInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // The string field needs both the flag and a non-null value, while the two longs need only
      // the flag. For example, a BanTerm that was never assigned is omitted even though it reads
      // as 0.
      if (BanDescription != null && __isset.banDescription) {
        field.Name = "banDescription"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(BanDescription); oprot.WriteFieldEnd();
      }
      if (__isset.banDate) {
        field.Name = "banDate"; field.Type = TType.I64; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI64(BanDate); oprot.WriteFieldEnd();
      }
      if (__isset.banTerm) {
        field.Name = "banTerm"; field.Type = TType.I64; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI64(BanTerm); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BanInfo(");
      bool __first = true;
      // With no fields flagged, the output is just "BanInfo()".
      if (BanDescription != null && __isset.banDescription) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BanDescription: "); __sb.Append(BanDescription); }
      if (__isset.banDate) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BanDate: "); __sb.Append(BanDate); }
      if (__isset.banTerm) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BanTerm: "); __sb.Append(BanTerm); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
