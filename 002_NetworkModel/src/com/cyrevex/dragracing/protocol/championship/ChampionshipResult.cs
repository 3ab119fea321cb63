/*
 * Holds one championship result record and moves it to and from a Thrift protocol stream. Each
 * property setter also raises a flag in __isset. Write emits only the fields whose flag is raised,
 * and for the two reference fields only when the value is also not null, so a record read from the
 * wire goes back out with the same set of fields. Read fills the properties by field ID (1 id, 2
 * prize, 3 startDate, 4 endDate) and skips anything else, and ToString lists the same flagged
 * fields.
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
  /// <summary>
  /// Outcome of a finished championship for the player; StartDate and EndDate are Java milliseconds.
  /// </summary>
  [Serializable]
  public partial class ChampionshipResult : TBase
  {
    /// <summary>
    /// Field 1 on the wire, read and written as Thrift binary; the setter stores the array
    /// reference it is given.
    /// </summary>
    private byte[] _id;
    private ChampionshipPrize _prize;
    private long _startDate;
    private long _endDate;

    /// <summary>
    /// Assigning through a property raises the matching __isset flag even when the value is null;
    /// Write and ToString still leave out a null Id or Prize because they test both the flag and
    /// the value.
    /// </summary>
    public byte[] Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public ChampionshipPrize Prize { get { return _prize; } set { __isset.prize = true; this._prize = value; } }
    /// <summary>
    /// For the two long fields the flag alone decides presence: a StartDate never read stays 0 with
    /// its flag false and is omitted, while explicitly setting 0 sends 0.
    /// </summary>
    public long StartDate { get { return _startDate; } set { __isset.startDate = true; this._startDate = value; } }
    public long EndDate { get { return _endDate; } set { __isset.endDate = true; this._endDate = value; } }

    /// <summary>
    /// Public and mutable; clearing a flag by hand drops that field from Write and ToString without
    /// touching the stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id; public bool prize; public bool startDate; public bool endDate; }

    public ChampionshipResult() {
    }

    /// <summary>
    /// Consumes fields until the Stop marker. A field with an unknown ID, or with a known ID but an
    /// unexpected wire type, is skipped, leaving that property and its flag as they were.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Id = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // A fresh ChampionshipPrize is created before reading, so a second field 2 in one
            // stream replaces the first rather than merging into it.
            if (field.Type == TType.Struct) { Prize = new ChampionshipPrize(); Prize.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I64) { StartDate = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I64) { EndDate = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    /// <summary>
    /// Emits the fields in ID order 1 to 4, then the Stop marker that Read depends on to end its
    /// loop.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipResult");
      oprot.WriteStructBegin(struc);
      // One TField is reused; every block sets name, type and ID before WriteFieldBegin, so
      // nothing carries over from the previous field.
      TField field = new TField();
      if (Id != null && __isset.id) {
        field.Name = "id"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(Id); oprot.WriteFieldEnd();
      }
      if (Prize != null && __isset.prize) {
        field.Name = "prize"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); Prize.Write(oprot); oprot.WriteFieldEnd();
      }
      if (__isset.startDate) {
        field.Name = "startDate"; field.Type = TType.I64; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI64(StartDate); oprot.WriteFieldEnd();
      }
      if (__isset.endDate) {
        field.Name = "endDate"; field.Type = TType.I64; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI64(EndDate); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// With only the two dates flagged, for example StartDate 5 and EndDate 9, this yields
    /// "ChampionshipResult(StartDate: 5, EndDate: 9)"; __first keeps the separator off the first
    /// entry.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipResult(");
      bool __first = true;
      if (Id != null && __isset.id) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (Prize != null && __isset.prize) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Prize: "); __sb.Append(Prize); }
      if (__isset.startDate) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("StartDate: "); __sb.Append(StartDate); }
      if (__isset.endDate) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("EndDate: "); __sb.Append(EndDate); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
