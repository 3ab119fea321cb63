/*
 * Carries one race's outcome in a group tournament as a Thrift struct. Each property setter stores
 * its value and raises a matching flag in __isset. Write always sends field 1 (PlayerId), and
 * sends every other field only when its flag is raised and, for strings and the list, when its
 * value is not null. Read walks the incoming fields by numeric ID and fills properties through the
 * same setters, so the flags show what arrived; it skips unknown or mistyped fields and rejects a
 * struct with no PlayerId. ToString lists the same fields that Write would send.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.grouptournament
{
  /// <summary>
  /// Field IDs 1 to 14 pair each property with one wire type in both Read and Write. An ID or type
  /// changed on one side only breaks decoding against peers that use the old pairing.
  /// </summary>
  [Serializable]
  public class ProcessRaceResultRequest : TBase
  {
    /// <summary>
    /// Backing fields hold only the values; whether each counts as present is tracked separately in
    /// __isset, since an int 0 or bool false cannot mean absent.
    /// </summary>
    private string _groupTournamentId;
    private int _groupTournamentDay;
    private int _raceNumber;
    private int _opponentCarRating;
    private string _carId;
    private bool _raceCar;
    private bool _purchasedBooster;
    private bool _isRaceWin;
    private List<BoosterType> _boosters;
    private GroupTournamentCarClass _carClass;
    private int _carRank;
    private bool _isBoosterPurchaseRequest;
    private bool _gamekit;

    /// <summary>
    /// PlayerId has no flag and no backing field: it is required, Write always emits it, and Read
    /// throws when it is missing.
    /// </summary>
    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get; set; }

    public string GroupTournamentId
    {
      get
      {
        return _groupTournamentId;
      }
      set
      {
        // The flag is raised even when the value is null, so assigning null marks the field set;
        // Write still leaves it out because it also checks for null.
        __isset.groupTournamentId = true;
        this._groupTournamentId = value;
      }
    }

    public int GroupTournamentDay
    {
      get
      {
        return _groupTournamentDay;
      }
      set
      {
        __isset.groupTournamentDay = true;
        this._groupTournamentDay = value;
      }
    }

    public int RaceNumber
    {
      get
      {
        return _raceNumber;
      }
      set
      {
        __isset.raceNumber = true;
        this._raceNumber = value;
      }
    }

    public int OpponentCarRating
    {
      get
      {
        return _opponentCarRating;
      }
      set
      {
        __isset.opponentCarRating = true;
        this._opponentCarRating = value;
      }
    }

    public string CarId
    {
      get
      {
        return _carId;
      }
      set
      {
        __isset.carId = true;
        this._carId = value;
      }
    }

    public bool RaceCar
    {
      get
      {
        return _raceCar;
      }
      set
      {
        __isset.raceCar = true;
        this._raceCar = value;
      }
    }

    public bool PurchasedBooster
    {
      get
      {
        return _purchasedBooster;
      }
      set
      {
        __isset.purchasedBooster = true;
        this._purchasedBooster = value;
      }
    }

    public bool IsRaceWin
    {
      get
      {
        return _isRaceWin;
      }
      set
      {
        __isset.isRaceWin = true;
        this._isRaceWin = value;
      }
    }

    /// <summary>
    /// The list is stored by reference, so changes the caller makes to it later show up in what
    /// Write sends.
    /// </summary>
    public List<BoosterType> Boosters
    {
      get
      {
        return _boosters;
      }
      set
      {
        __isset.boosters = true;
        this._boosters = value;
      }
    }

    /// <summary>
    /// Sent as its underlying integer; assigning it marks the field present even when the value is
    /// the enum's default.
    /// </summary>
    public GroupTournamentCarClass CarClass
    {
      get
      {
        return _carClass;
      }
      set
      {
        __isset.carClass = true;
        this._carClass = value;
      }
    }

    public int CarRank
    {
      get
      {
        return _carRank;
      }
      set
      {
        __isset.carRank = true;
        this._carRank = value;
      }
    }

    public bool IsBoosterPurchaseRequest
    {
      get
      {
        return _isBoosterPurchaseRequest;
      }
      set
      {
        __isset.isBoosterPurchaseRequest = true;
        this._isBoosterPurchaseRequest = value;
      }
    }

    public bool Gamekit
    {
      get
      {
        return _gamekit;
      }
      set
      {
        __isset.gamekit = true;
        this._gamekit = value;
      }
    }


    /// <summary>
    /// __isset is a public field, so a caller can clear a flag directly to keep a field out of the
    /// next Write without changing its value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool groupTournamentId;
      public bool groupTournamentDay;
      public bool raceNumber;
      public bool opponentCarRating;
      public bool carId;
      public bool raceCar;
      public bool purchasedBooster;
      public bool isRaceWin;
      public bool boosters;
      public bool carClass;
      public bool carRank;
      public bool isBoosterPurchaseRequest;
      public bool gamekit;
    }

    /// <summary>
    /// Presets IsRaceWin to true and Gamekit to false with their flags raised, so a new request
    /// sends fields 9 and 14 even if they are never assigned. Read keeps these defaults for either
    /// field the peer leaves out.
    /// </summary>
    public ProcessRaceResultRequest() {
      this._isRaceWin = true;
      this.__isset.isRaceWin = true;
      this._gamekit = false;
      this.__isset.gamekit = true;
    }

    /// <summary>
    /// Chains to the default constructor first, so the same IsRaceWin and Gamekit defaults apply
    /// here.
    /// </summary>
    public ProcessRaceResultRequest(com.cyrevex.dragracing.protocol.common.PlayerId playerId) : this() {
      this.PlayerId = playerId;
    }

    public void Read (TProtocol iprot)
    {
      // Local tracker for the required field, since PlayerId has no entry in __isset.
      bool isset_playerId = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // A Stop field marks the end of the struct's fields and is the loop's only exit.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            // A field with the wrong wire type is skipped instead of failing, leaving the property
            // and its flag unchanged; every case below follows the same pattern.
            if (field.Type == TType.Struct) {
              // A fresh PlayerId replaces any existing one before the nested struct is read into
              // it.
              PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId();
              PlayerId.Read(iprot);
              isset_playerId = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.String) {
              GroupTournamentId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              GroupTournamentDay = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I32) {
              RaceNumber = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              OpponentCarRating = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.String) {
              CarId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Bool) {
              RaceCar = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.Bool) {
              PurchasedBooster = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.Bool) {
              IsRaceWin = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier one, so a repeated field 10 keeps only its last
                // occurrence rather than appending to it.
                Boosters = new List<BoosterType>();
                TList _list26 = iprot.ReadListBegin();
                for( int _i27 = 0; _i27 < _list26.Count; ++_i27)
                {
                  BoosterType _elem28;
                  // Each element arrives as an i32 and is cast to BoosterType; a C# enum cast
                  // accepts numbers that match no named member, so they pass through unchanged.
                  _elem28 = (BoosterType)iprot.ReadI32();
                  Boosters.Add(_elem28);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.I32) {
              CarClass = (GroupTournamentCarClass)iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 12:
            if (field.Type == TType.I32) {
              CarRank = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 13:
            if (field.Type == TType.Bool) {
              IsBoosterPurchaseRequest = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 14:
            if (field.Type == TType.Bool) {
              Gamekit = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown field IDs are skipped, so a message carrying extra fields still reads.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // This check runs after ReadStructEnd, so the whole struct is consumed first. For example, a
      // message carrying only fields 2 and 3 throws INVALID_DATA here.
      if (!isset_playerId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ProcessRaceResultRequest");
      oprot.WriteStructBegin(struc);
      // A single TField is reused for every field; each block overwrites Name, Type and ID before
      // calling WriteFieldBegin.
      TField field = new TField();
      field.Name = "playerId";
      field.Type = TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // PlayerId must be non-null before Write is called, because it is written here without any
      // check.
      PlayerId.Write(oprot);
      oprot.WriteFieldEnd();
      // Strings and the list need both a non-null value and a raised flag. The value-type fields
      // below need only the flag, so a flagged 0 or false is still sent.
      if (GroupTournamentId != null && __isset.groupTournamentId) {
        field.Name = "groupTournamentId";
        field.Type = TType.String;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(GroupTournamentId);
        oprot.WriteFieldEnd();
      }
      if (__isset.groupTournamentDay) {
        field.Name = "groupTournamentDay";
        field.Type = TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(GroupTournamentDay);
        oprot.WriteFieldEnd();
      }
      if (__isset.raceNumber) {
        field.Name = "raceNumber";
        field.Type = TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(RaceNumber);
        oprot.WriteFieldEnd();
      }
      if (__isset.opponentCarRating) {
        field.Name = "opponentCarRating";
        field.Type = TType.I32;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(OpponentCarRating);
        oprot.WriteFieldEnd();
      }
      if (CarId != null && __isset.carId) {
        field.Name = "carId";
        field.Type = TType.String;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(CarId);
        oprot.WriteFieldEnd();
      }
      if (__isset.raceCar) {
        field.Name = "raceCar";
        field.Type = TType.Bool;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(RaceCar);
        oprot.WriteFieldEnd();
      }
      if (__isset.purchasedBooster) {
        field.Name = "purchasedBooster";
        field.Type = TType.Bool;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(PurchasedBooster);
        oprot.WriteFieldEnd();
      }
      if (__isset.isRaceWin) {
        field.Name = "isRaceWin";
        field.Type = TType.Bool;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(IsRaceWin);
        oprot.WriteFieldEnd();
      }
      if (Boosters != null && __isset.boosters) {
        field.Name = "boosters";
        field.Type = TType.List;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        {
          // The list header gives the element type (I32) and the count before the elements; each
          // BoosterType is written as its integer.
          oprot.WriteListBegin(new TList(TType.I32, Boosters.Count));
          foreach (BoosterType _iter29 in Boosters)
          {
            oprot.WriteI32((int)_iter29);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (__isset.carClass) {
        field.Name = "carClass";
        field.Type = TType.I32;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32((int)CarClass);
        oprot.WriteFieldEnd();
      }
      if (__isset.carRank) {
        field.Name = "carRank";
        field.Type = TType.I32;
        field.ID = 12;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(CarRank);
        oprot.WriteFieldEnd();
      }
      if (__isset.isBoosterPurchaseRequest) {
        field.Name = "isBoosterPurchaseRequest";
        field.Type = TType.Bool;
        field.ID = 13;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(IsBoosterPurchaseRequest);
        oprot.WriteFieldEnd();
      }
      if (__isset.gamekit) {
        field.Name = "gamekit";
        field.Type = TType.Bool;
        field.ID = 14;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(Gamekit);
        oprot.WriteFieldEnd();
      }
      // The stop marker ends the field sequence, and Read's loop needs it in order to exit.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ProcessRaceResultRequest(");
      __sb.Append(", PlayerId: ");
      // PlayerId is always printed, shown as "<null>" when unset.
      __sb.Append(PlayerId== null ? "<null>" : PlayerId.ToString());
      if (GroupTournamentId != null && __isset.groupTournamentId) {
        __sb.Append(", GroupTournamentId: ");
        __sb.Append(GroupTournamentId);
      }
      if (__isset.groupTournamentDay) {
        __sb.Append(", GroupTournamentDay: ");
        __sb.Append(GroupTournamentDay);
      }
      if (__isset.raceNumber) {
        __sb.Append(", RaceNumber: ");
        __sb.Append(RaceNumber);
      }
      if (__isset.opponentCarRating) {
        __sb.Append(", OpponentCarRating: ");
        __sb.Append(OpponentCarRating);
      }
      if (CarId != null && __isset.carId) {
        __sb.Append(", CarId: ");
        __sb.Append(CarId);
      }
      if (__isset.raceCar) {
        __sb.Append(", RaceCar: ");
        __sb.Append(RaceCar);
      }
      if (__isset.purchasedBooster) {
        __sb.Append(", PurchasedBooster: ");
        __sb.Append(PurchasedBooster);
      }
      if (__isset.isRaceWin) {
        __sb.Append(", IsRaceWin: ");
        __sb.Append(IsRaceWin);
      }
      // This appends the List object itself, which prints the list's type name rather than its
      // elements.
      if (Boosters != null && __isset.boosters) {
        __sb.Append(", Boosters: ");
        __sb.Append(Boosters);
      }
      if (__isset.carClass) {
        __sb.Append(", CarClass: ");
        __sb.Append(CarClass);
      }
      if (__isset.carRank) {
        __sb.Append(", CarRank: ");
        __sb.Append(CarRank);
      }
      if (__isset.isBoosterPurchaseRequest) {
        __sb.Append(", IsBoosterPurchaseRequest: ");
        __sb.Append(IsBoosterPurchaseRequest);
      }
      if (__isset.gamekit) {
        __sb.Append(", Gamekit: ");
        __sb.Append(Gamekit);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
