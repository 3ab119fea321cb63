/*
 * Carries a championship ID as raw bytes, plus Offset and Count integers. Read matches IDs 1 to 3
 * against their expected wire types and assigns through the setters so decoded fields are flagged.
 * Write sends the bytes only when they are non-null and flagged, and each integer whenever it is
 * flagged. Nothing here checks ranges, so negative or zero Offset and Count values pass through
 * unchanged.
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
  public partial class ChampionshipLeaderboardRequest : TBase
  {
    private byte[] _championshipId;
    /// <summary>
    /// Offset and Count default to 0, and only their flags separate an explicit 0 from an omitted
    /// field.
    /// </summary>
    private int _offset;
    private int _count;

    public byte[] ChampionshipId { get { return _championshipId; } set { __isset.championshipId = true; this._championshipId = value; } }
    public int Offset { get { return _offset; } set { __isset.offset = true; this._offset = value; } }
    public int Count { get { return _count; } set { __isset.count = true; this._count = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool championshipId; public bool offset; public bool count; }

    public ChampionshipLeaderboardRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The binary ID is tagged with the String type on the wire, so it is matched against
            // String and read with ReadBinary.
            if (field.Type == TType.String) { ChampionshipId = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Offset = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { Count = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unrecognized IDs, and known IDs with a mismatched type, are skipped, which leaves
          // earlier values and flags as they were.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipLeaderboardRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (ChampionshipId != null && __isset.championshipId) {
        field.Name = "championshipId"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(ChampionshipId); oprot.WriteFieldEnd();
      }
      // Only the flag gates the integers, so an Offset explicitly set to 0 is written while an
      // untouched Offset is left out.
      if (__isset.offset) {
        field.Name = "offset"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Offset); oprot.WriteFieldEnd();
      }
      if (__isset.count) {
        field.Name = "count"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Count); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// For example, Offset 20 and Count 10 with no ID set print
    /// "ChampionshipLeaderboardRequest(Offset: 20, Count: 10)".
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipLeaderboardRequest(");
      bool __first = true;
      if (ChampionshipId != null && __isset.championshipId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChampionshipId: "); __sb.Append(ChampionshipId); }
      if (__isset.offset) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Offset: "); __sb.Append(Offset); }
      if (__isset.count) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Count: "); __sb.Append(Count); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
