/*
 * Carries one championship race as sent by a player: who races, which championship, day and race
 * number, the car used, booster choices and the result. It is written to and read from a Thrift
 * protocol under field IDs 1 to 13. Property setters raise __isset flags, and Write and ToString
 * include only flagged fields, with reference-typed fields also required to be non-null. Read
 * assigns through those same properties, so a decoded request reports set exactly the fields that
 * arrived with the expected wire type. PlayerId is a nested struct that reads and writes itself in
 * the middle of this struct's stream.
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
  public partial class ChampionshipRaceRequest : TBase
  {
    /// <summary>
    /// A nested struct whose own Read and Write handle its fields; this class only opens and closes
    /// the enclosing field.
    /// </summary>
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
    private string _requestId;
    /// <summary>
    /// Held as raw bytes, while it travels under the String wire type through ReadBinary and
    /// WriteBinary.
    /// </summary>
    private byte[] _championshipId;
    private int _championshipDay;
    private int _raceNumber;
    private int _opponentCarRating;
    private string _carId;
    private bool _raceCar;
    private bool _purchasedBooster;
    private bool _isRaceWin;
    /// <summary>
    /// Booster values travel as a list of I32 codes and are cast to and from BoosterType.
    /// </summary>
    private List<BoosterType> _boosters;
    /// <summary>
    /// Sent as its I32 code under field 12.
    /// </summary>
    private ChampionshipCarClass _carClass;
    private int _carRank;

    /// <summary>
    /// Each setter flags its field even when null is assigned; Write then still skips the null
    /// reference fields.
    /// </summary>
    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public string RequestId { get { return _requestId; } set { __isset.requestId = true; this._requestId = value; } }
    public byte[] ChampionshipId { get { return _championshipId; } set { __isset.championshipId = true; this._championshipId = value; } }
    public int ChampionshipDay { get { return _championshipDay; } set { __isset.championshipDay = true; this._championshipDay = value; } }
    public int RaceNumber { get { return _raceNumber; } set { __isset.raceNumber = true; this._raceNumber = value; } }
    public int OpponentCarRating { get { return _opponentCarRating; } set { __isset.opponentCarRating = true; this._opponentCarRating = value; } }
    public string CarId { get { return _carId; } set { __isset.carId = true; this._carId = value; } }
    public bool RaceCar { get { return _raceCar; } set { __isset.raceCar = true; this._raceCar = value; } }
    public bool PurchasedBooster { get { return _purchasedBooster; } set { __isset.purchasedBooster = true; this._purchasedBooster = value; } }
    public bool IsRaceWin { get { return _isRaceWin; } set { __isset.isRaceWin = true; this._isRaceWin = value; } }
    public List<BoosterType> Boosters { get { return _boosters; } set { __isset.boosters = true; this._boosters = value; } }
    public ChampionshipCarClass CarClass { get { return _carClass; } set { __isset.carClass = true; this._carClass = value; } }
    public int CarRank { get { return _carRank; } set { __isset.carRank = true; this._carRank = value; } }

    /// <summary>
    /// Public flags; Write checks them rather than the values, so clearing a flag suppresses the
    /// field regardless of its content.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId; public bool requestId; public bool championshipId; public bool championshipDay; public bool raceNumber; public bool opponentCarRating; public bool carId; public bool raceCar; public bool purchasedBooster; public bool isRaceWin; public bool boosters; public bool carClass; public bool carRank; }

    public ChampionshipRaceRequest() {
    }

    /// <summary>
    /// Fields are matched by ID and expected wire type, in any order; mismatches and unknown IDs
    /// are skipped, leaving the property at its default and unflagged.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A fresh PlayerId is created before it reads, so a repeated field 1 replaces the
            // earlier object instead of merging into it.
            if (field.Type == TType.Struct) { PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId(); PlayerId.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { RequestId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // Read as bytes, not as text, so the value comes back as it was written, with no
            // string decoding.
            if (field.Type == TType.String) { ChampionshipId = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { ChampionshipDay = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { RaceNumber = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.I32) { OpponentCarRating = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            if (field.Type == TType.String) { CarId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 8:
            // The bool fields are flagged once read, so a received false counts as set, unlike a
            // field that never arrived.
            if (field.Type == TType.Bool) { RaceCar = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 9:
            if (field.Type == TType.Bool) { PurchasedBooster = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 10:
            if (field.Type == TType.Bool) { IsRaceWin = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 11:
            if (field.Type == TType.List) {
              {
                // The list is rebuilt on each field 11, and a count of 0 gives an empty list that
                // is still marked set.
                Boosters = new List<BoosterType>();
                TList _list49 = iprot.ReadListBegin();
                for( int _i50 = 0; _i50 < _list49.Count; ++_i50)
                {
                  BoosterType _elem51;
                  // The int is cast straight to the enum; a C# enum cast accepts any int, so a
                  // code with no named BoosterType member is kept as its number.
                  _elem51 = (BoosterType)iprot.ReadI32();
                  Boosters.Add(_elem51);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 12:
            // The same cast applies to CarClass, so unknown class codes pass through unchanged.
            if (field.Type == TType.I32) { CarClass = (ChampionshipCarClass)iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 13:
            if (field.Type == TType.I32) { CarRank = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Skipping by the declared type consumes the whole unknown value, including nested lists
          // or structs, so the next field starts in the right place.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        // ReadFieldEnd runs after every field, skipped or not, to keep the framing balanced.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipRaceRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // PlayerId is written only when it is non-null and flagged; it then writes its own nested
      // fields and stop marker inside field 1.
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerId.Write(oprot); oprot.WriteFieldEnd();
      }
      if (RequestId != null && __isset.requestId) {
        field.Name = "requestId"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(RequestId); oprot.WriteFieldEnd();
      }
      // The byte array goes out with WriteBinary under the String type, which mirrors ReadBinary
      // in Read.
      if (ChampionshipId != null && __isset.championshipId) {
        field.Name = "championshipId"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(ChampionshipId); oprot.WriteFieldEnd();
      }
      // Int and bool fields depend only on their flags, so an assigned 0 or false is sent while an
      // unassigned one is omitted.
      if (__isset.championshipDay) {
        field.Name = "championshipDay"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(ChampionshipDay); oprot.WriteFieldEnd();
      }
      if (__isset.raceNumber) {
        field.Name = "raceNumber"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RaceNumber); oprot.WriteFieldEnd();
      }
      if (__isset.opponentCarRating) {
        field.Name = "opponentCarRating"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(OpponentCarRating); oprot.WriteFieldEnd();
      }
      if (CarId != null && __isset.carId) {
        field.Name = "carId"; field.Type = TType.String; field.ID = 7;
        oprot.WriteFieldBegin(field); oprot.WriteString(CarId); oprot.WriteFieldEnd();
      }
      if (__isset.raceCar) {
        field.Name = "raceCar"; field.Type = TType.Bool; field.ID = 8;
        oprot.WriteFieldBegin(field); oprot.WriteBool(RaceCar); oprot.WriteFieldEnd();
      }
      if (__isset.purchasedBooster) {
        field.Name = "purchasedBooster"; field.Type = TType.Bool; field.ID = 9;
        oprot.WriteFieldBegin(field); oprot.WriteBool(PurchasedBooster); oprot.WriteFieldEnd();
      }
      if (__isset.isRaceWin) {
        field.Name = "isRaceWin"; field.Type = TType.Bool; field.ID = 10;
        oprot.WriteFieldBegin(field); oprot.WriteBool(IsRaceWin); oprot.WriteFieldEnd();
      }
      if (Boosters != null && __isset.boosters) {
        field.Name = "boosters"; field.Type = TType.List; field.ID = 11;
        oprot.WriteFieldBegin(field);
        {
          // The list header declares I32 elements and Boosters.Count, and the loop writes exactly
          // that many codes.
          oprot.WriteListBegin(new TList(TType.I32, Boosters.Count));
          foreach (BoosterType _iter52 in Boosters)
          {
            // Each enum value is cast back to its int code, which is the reverse of the cast in
            // Read.
            oprot.WriteI32((int)_iter52);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (__isset.carClass) {
        field.Name = "carClass"; field.Type = TType.I32; field.ID = 12;
        // The enum is written as its int code.
        oprot.WriteFieldBegin(field); oprot.WriteI32((int)CarClass); oprot.WriteFieldEnd();
      }
      if (__isset.carRank) {
        field.Name = "carRank"; field.Type = TType.I32; field.ID = 13;
        oprot.WriteFieldBegin(field); oprot.WriteI32(CarRank); oprot.WriteFieldEnd();
      }
      // The stop marker closes the struct and ends the reader's field loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipRaceRequest(");
      // __first puts ", " only between the fields that appear, so an empty request prints as
      // "ChampionshipRaceRequest()".
      bool __first = true;
      if (PlayerId != null && __isset.playerId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      if (RequestId != null && __isset.requestId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequestId: "); __sb.Append(RequestId); }
      // The byte array goes to StringBuilder.Append(object), which appends the array object's
      // ToString result, not its bytes.
      if (ChampionshipId != null && __isset.championshipId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChampionshipId: "); __sb.Append(ChampionshipId); }
      if (__isset.championshipDay) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChampionshipDay: "); __sb.Append(ChampionshipDay); }
      if (__isset.raceNumber) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceNumber: "); __sb.Append(RaceNumber); }
      if (__isset.opponentCarRating) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("OpponentCarRating: "); __sb.Append(OpponentCarRating); }
      if (CarId != null && __isset.carId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CarId: "); __sb.Append(CarId); }
      if (__isset.raceCar) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceCar: "); __sb.Append(RaceCar); }
      if (__isset.purchasedBooster) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PurchasedBooster: "); __sb.Append(PurchasedBooster); }
      if (__isset.isRaceWin) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("IsRaceWin: "); __sb.Append(IsRaceWin); }
      // The booster list is appended through its own ToString, in the same way as the array above.
      if (Boosters != null && __isset.boosters) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Boosters: "); __sb.Append(Boosters); }
      // The enum is appended through its ToString, which gives the member name for a named value
      // and the number otherwise.
      if (__isset.carClass) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CarClass: "); __sb.Append(CarClass); }
      if (__isset.carRank) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CarRank: "); __sb.Append(CarRank); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
