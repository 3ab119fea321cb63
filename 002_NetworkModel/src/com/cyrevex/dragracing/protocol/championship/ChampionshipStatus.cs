/*
 * Holds a player's view of one championship (identifiers, current day, per-day and prize lists,
 * rank, score, participant count, countdown timers and a link) and converts it to and from a
 * Thrift protocol. Every property setter raises its matching flag in __isset. Read fills
 * properties through those setters, and Write emits only flagged fields in ascending ID order;
 * reference fields must also be non-null. ToString follows the same rules. ChampionshipDay and
 * ChampionshipPrize elements handle their own encoding through their Read and Write, called once
 * per list entry.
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
  /// State of the running championship; the *InSeconds timers count from the moment of the reply.
  /// </summary>
  [Serializable]
  public partial class ChampionshipStatus : TBase
  {
    /// <summary>
    /// Id and LastChampionshipId travel as Thrift binary under the String wire type, so they are
    /// opaque byte arrays with no text encoding applied.
    /// </summary>
    private byte[] _id;
    private int _day;
    /// <summary>
    /// Day is a single number, while Days holds one ChampionshipDay per entry; nothing here ties
    /// Day to an index in Days.
    /// </summary>
    private List<ChampionshipDay> _days;
    private List<ChampionshipPrize> _prizes;
    private int _rank;
    private int _score;
    private int _participants;
    private int _dayEndsInSeconds;
    private int _championshipEndsInSeconds;
    private int _startsInSeconds;
    private int _vpToNextPosition;
    private byte[] _lastChampionshipId;
    private string _url;

    public byte[] Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public int Day { get { return _day; } set { __isset.day = true; this._day = value; } }
    public List<ChampionshipDay> Days { get { return _days; } set { __isset.days = true; this._days = value; } }
    public List<ChampionshipPrize> Prizes { get { return _prizes; } set { __isset.prizes = true; this._prizes = value; } }
    public int Rank { get { return _rank; } set { __isset.rank = true; this._rank = value; } }
    public int Score { get { return _score; } set { __isset.score = true; this._score = value; } }
    public int Participants { get { return _participants; } set { __isset.participants = true; this._participants = value; } }
    public int DayEndsInSeconds { get { return _dayEndsInSeconds; } set { __isset.dayEndsInSeconds = true; this._dayEndsInSeconds = value; } }
    public int ChampionshipEndsInSeconds { get { return _championshipEndsInSeconds; } set { __isset.championshipEndsInSeconds = true; this._championshipEndsInSeconds = value; } }
    public int StartsInSeconds { get { return _startsInSeconds; } set { __isset.startsInSeconds = true; this._startsInSeconds = value; } }
    public int VpToNextPosition { get { return _vpToNextPosition; } set { __isset.vpToNextPosition = true; this._vpToNextPosition = value; } }
    public byte[] LastChampionshipId { get { return _lastChampionshipId; } set { __isset.lastChampionshipId = true; this._lastChampionshipId = value; } }
    public string Url { get { return _url; } set { __isset.url = true; this._url = value; } }

    /// <summary>
    /// This is a public mutable struct field, so callers may set or clear a flag directly. Clearing
    /// one drops that field from Write and ToString without touching its value, and setting one for
    /// an int field that was never assigned writes 0.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id; public bool day; public bool days; public bool prizes; public bool rank; public bool score; public bool participants; public bool dayEndsInSeconds; public bool championshipEndsInSeconds; public bool startsInSeconds; public bool vpToNextPosition; public bool lastChampionshipId; public bool url; }

    public ChampionshipStatus() {
    }

    /// <summary>
    /// Decodes onto this instance without clearing it first, so fields absent from the stream keep
    /// whatever value and flag they already had; a fresh instance is the usual target.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The String wire type covers both binary and text in Thrift; ReadBinary keeps the raw
            // bytes for Id.
            if (field.Type == TType.String) { Id = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Day = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier one before filling, so a repeated field 3 in one
                // stream keeps only the last occurrence's entries. The header's Count drives the
                // loop: a count of 2 reads exactly two ChampionshipDay structs, and a count of 0
                // leaves an empty list that is still flagged as present.
                Days = new List<ChampionshipDay>();
                TList _list41 = iprot.ReadListBegin();
                for( int _i42 = 0; _i42 < _list41.Count; ++_i42)
                {
                  ChampionshipDay _elem43;
                  _elem43 = new ChampionshipDay();
                  // Each element consumes its own struct body from the shared protocol, so it must
                  // be read in full before the next one starts.
                  _elem43.Read(iprot);
                  Days.Add(_elem43);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.List) {
              {
                // Same pattern as Days: a fresh list, the element count from the header, and one
                // ChampionshipPrize read per entry.
                Prizes = new List<ChampionshipPrize>();
                TList _list44 = iprot.ReadListBegin();
                for( int _i45 = 0; _i45 < _list44.Count; ++_i45)
                {
                  ChampionshipPrize _elem46;
                  _elem46 = new ChampionshipPrize();
                  _elem46.Read(iprot);
                  Prizes.Add(_elem46);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) { Rank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.I32) { Score = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            if (field.Type == TType.I32) { Participants = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 8:
            // The countdowns are 32-bit seconds; a value sent as another type is skipped, and the
            // property keeps its prior value.
            if (field.Type == TType.I32) { DayEndsInSeconds = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 9:
            if (field.Type == TType.I32) { ChampionshipEndsInSeconds = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 10:
            if (field.Type == TType.I32) { StartsInSeconds = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 11:
            if (field.Type == TType.I32) { VpToNextPosition = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 12:
            if (field.Type == TType.String) { LastChampionshipId = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 13:
            // Url is read as text with ReadString, unlike the byte-array identifiers above.
            if (field.Type == TType.String) { Url = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown IDs, for example a field 14 from a newer peer, are skipped whole so the
          // remaining fields still decode.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipStatus");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Reference fields need both a non-null value and the flag; setting Id = null raises the
      // flag yet writes nothing.
      if (Id != null && __isset.id) {
        field.Name = "id"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(Id); oprot.WriteFieldEnd();
      }
      // Int fields depend on the flag alone, so an explicit Day = 0 is written while an untouched
      // Day is omitted.
      if (__isset.day) {
        field.Name = "day"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Day); oprot.WriteFieldEnd();
      }
      if (Days != null && __isset.days) {
        field.Name = "days"; field.Type = TType.List; field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          // The header declares struct elements and takes Days.Count before the elements are
          // enumerated, so Days must not be modified while Write runs.
          oprot.WriteListBegin(new TList(TType.Struct, Days.Count));
          foreach (ChampionshipDay _iter47 in Days)
          {
            // Each element's encoding is delegated to ChampionshipDay.Write, whose output
            // ChampionshipDay.Read must consume on the receiving side.
            _iter47.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Prizes != null && __isset.prizes) {
        field.Name = "prizes"; field.Type = TType.List; field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, Prizes.Count));
          foreach (ChampionshipPrize _iter48 in Prizes)
          {
            _iter48.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (__isset.rank) {
        field.Name = "rank"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Rank); oprot.WriteFieldEnd();
      }
      if (__isset.score) {
        field.Name = "score"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Score); oprot.WriteFieldEnd();
      }
      if (__isset.participants) {
        field.Name = "participants"; field.Type = TType.I32; field.ID = 7;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Participants); oprot.WriteFieldEnd();
      }
      if (__isset.dayEndsInSeconds) {
        field.Name = "dayEndsInSeconds"; field.Type = TType.I32; field.ID = 8;
        oprot.WriteFieldBegin(field); oprot.WriteI32(DayEndsInSeconds); oprot.WriteFieldEnd();
      }
      if (__isset.championshipEndsInSeconds) {
        field.Name = "championshipEndsInSeconds"; field.Type = TType.I32; field.ID = 9;
        oprot.WriteFieldBegin(field); oprot.WriteI32(ChampionshipEndsInSeconds); oprot.WriteFieldEnd();
      }
      if (__isset.startsInSeconds) {
        field.Name = "startsInSeconds"; field.Type = TType.I32; field.ID = 10;
        oprot.WriteFieldBegin(field); oprot.WriteI32(StartsInSeconds); oprot.WriteFieldEnd();
      }
      if (__isset.vpToNextPosition) {
        field.Name = "vpToNextPosition"; field.Type = TType.I32; field.ID = 11;
        oprot.WriteFieldBegin(field); oprot.WriteI32(VpToNextPosition); oprot.WriteFieldEnd();
      }
      if (LastChampionshipId != null && __isset.lastChampionshipId) {
        field.Name = "lastChampionshipId"; field.Type = TType.String; field.ID = 12;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(LastChampionshipId); oprot.WriteFieldEnd();
      }
      if (Url != null && __isset.url) {
        field.Name = "url"; field.Type = TType.String; field.ID = 13;
        oprot.WriteFieldBegin(field); oprot.WriteString(Url); oprot.WriteFieldEnd();
      }
      // The stop marker ends the field loop in Read; without it, a reader would take the following
      // bytes as another field header.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipStatus(");
      // __first keeps the ", " separator off the first printed field: with only Day = 3 and Rank =
      // 7 set, the result is "ChampionshipStatus(Day: 3, Rank: 7)".
      bool __first = true;
      // Append(object) uses each value's own ToString, so byte arrays and lists contribute their
      // type name rather than their elements, while ints print in decimal.
      if (Id != null && __isset.id) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      if (__isset.day) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Day: "); __sb.Append(Day); }
      if (Days != null && __isset.days) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Days: "); __sb.Append(Days); }
      if (Prizes != null && __isset.prizes) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Prizes: "); __sb.Append(Prizes); }
      if (__isset.rank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Rank: "); __sb.Append(Rank); }
      if (__isset.score) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Score: "); __sb.Append(Score); }
      if (__isset.participants) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Participants: "); __sb.Append(Participants); }
      if (__isset.dayEndsInSeconds) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("DayEndsInSeconds: "); __sb.Append(DayEndsInSeconds); }
      if (__isset.championshipEndsInSeconds) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChampionshipEndsInSeconds: "); __sb.Append(ChampionshipEndsInSeconds); }
      if (__isset.startsInSeconds) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("StartsInSeconds: "); __sb.Append(StartsInSeconds); }
      if (__isset.vpToNextPosition) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("VpToNextPosition: "); __sb.Append(VpToNextPosition); }
      if (LastChampionshipId != null && __isset.lastChampionshipId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("LastChampionshipId: "); __sb.Append(LastChampionshipId); }
      if (Url != null && __isset.url) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Url: "); __sb.Append(Url); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
