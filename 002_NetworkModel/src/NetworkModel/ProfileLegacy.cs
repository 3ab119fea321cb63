/*
 * Defines a Thrift struct holding a saved player profile and converts it to and from any Thrift
 * protocol. Read walks incoming fields until a Stop marker and fills properties by field ID. Once
 * the struct has been consumed, Read throws if any of the eight required fields (IDs 1–8) was
 * absent. Write emits those eight unconditionally. It emits each optional field (IDs 9–16) only
 * when its __isset flag is raised and, for reference types, the value is non-null. The optional
 * properties' setters raise those flags, so assigning one, whether by caller code or by Read, is
 * what makes Write and ToString include it.
 */
using Thrift;
using System;
using System.Text;
using System.Collections.Generic;
using System.Xml.Serialization;
using Thrift.Protocol;
using Thrift.Transport;
namespace NetworkModel
{
  [Serializable]
  public class ProfileLegacy : TBase
  {
    /// <summary>
    /// Backing fields for the optional members (wire IDs 9–16). They are reached only through
    /// properties whose setters also raise the matching __isset flag.
    /// </summary>
    private Dictionary<string, TournamentStats> _tournaments;
    private TournamentInfo _currentTournament;
    private ProgressEvents _progressEvents;
    private List<BoosterInfo> _boosters;
    private Dictionary<string, string> _info;
    private string _deviceId;
    private int _langSelected;
    private string _uniqSaveId;

    /// <summary>
    /// Account through TimeStamp are the required members (IDs 1–8). They are plain auto-properties
    /// with no presence flag, checked only by Read and written unconditionally by Write.
    /// </summary>
    public Account Account { get; set; }

    public List<Car> Cars { get; set; }

    public string CurrentCar { get; set; }

    public Inventory Inventory { get; set; }

    public Options Options { get; set; }

    public Dictionary<string, LevelStats> Stats { get; set; }

    public CareerData CareerData { get; set; }

    public string TimeStamp { get; set; }

    /// <summary>
    /// Setting this, even to null, marks the field present. Write and ToString still skip it while
    /// the value is null.
    /// </summary>
    public Dictionary<string, TournamentStats> Tournaments
    {
      get
      {
        return _tournaments;
      }
      set
      {
        __isset.tournaments = true;
        this._tournaments = value;
      }
    }

    public TournamentInfo CurrentTournament
    {
      get
      {
        return _currentTournament;
      }
      set
      {
        __isset.currentTournament = true;
        this._currentTournament = value;
      }
    }

    public ProgressEvents ProgressEvents
    {
      get
      {
        return _progressEvents;
      }
      set
      {
        __isset.progressEvents = true;
        this._progressEvents = value;
      }
    }

    public List<BoosterInfo> Boosters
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

    public Dictionary<string, string> Info
    {
      get
      {
        return _info;
      }
      set
      {
        __isset.info = true;
        this._info = value;
      }
    }

    public string DeviceId
    {
      get
      {
        return _deviceId;
      }
      set
      {
        __isset.deviceId = true;
        this._deviceId = value;
      }
    }

    public int LangSelected
    {
      get
      {
        return _langSelected;
      }
      set
      {
        __isset.langSelected = true;
        this._langSelected = value;
      }
    }

    public string UniqSaveId
    {
      get
      {
        return _uniqSaveId;
      }
      set
      {
        __isset.uniqSaveId = true;
        this._uniqSaveId = value;
      }
    }


    /// <summary>
    /// Presence flags for the optional members, one per field. Write and ToString consult them, and
    /// nothing in this class clears one once it is raised.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool tournaments;
      public bool currentTournament;
      public bool progressEvents;
      public bool boosters;
      public bool info;
      public bool deviceId;
      public bool langSelected;
      public bool uniqSaveId;
    }

    /// <summary>
    /// Starts LangSelected at 0 and flags it present, so a new instance writes field 15 with value
    /// 0 even if the caller never sets it.
    /// </summary>
    public ProfileLegacy() {
      this._langSelected = 0;
      this.__isset.langSelected = true;
    }

    /// <summary>
    /// Chains to the parameterless constructor first so the LangSelected default is in place, then
    /// assigns every required member. Optional members are left unset.
    /// </summary>
    public ProfileLegacy(Account account, List<Car> cars, string currentCar, Inventory inventory, Options options, Dictionary<string, LevelStats> stats, CareerData careerData, string timeStamp) : this() {
      this.Account = account;
      this.Cars = cars;
      this.CurrentCar = currentCar;
      this.Inventory = inventory;
      this.Options = options;
      this.Stats = stats;
      this.CareerData = careerData;
      this.TimeStamp = timeStamp;
    }

    /// <summary>
    /// Fields are handled in the order they arrive on the wire, not by ID, and a field seen twice
    /// keeps its last value. Properties are assigned as each field is read, so if validation at the
    /// end throws, this instance is left partly overwritten.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      // These local flags track which required fields were seen in this call. They are separate
      // from __isset, which covers only optional fields.
      bool isset_account = false;
      bool isset_cars = false;
      bool isset_currentCar = false;
      bool isset_inventory = false;
      bool isset_options = false;
      bool isset_stats = false;
      bool isset_careerData = false;
      bool isset_timeStamp = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // A Stop-type field header ends the struct; Write always emits one through WriteFieldStop.
        if (field.Type == TType.Stop) { 
          break;
        }
        // Dispatch is by numeric field ID only; the field name is not used when reading.
        switch (field.ID)
        {
          case 1:
            // A known ID with an unexpected wire type is skipped rather than read, and its
            // required flag stays false. A type mismatch on IDs 1–8 therefore ends in
            // INVALID_DATA.
            if (field.Type == TType.Struct) {
              Account = new Account();
              Account.Read(iprot);
              isset_account = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // Each read builds a new list, replacing whatever Cars held before.
                Cars = new List<Car>();
                TList _list0 = iprot.ReadListBegin();
                // The element count comes from the list header. For example, a header count of 3
                // reads exactly three Car structs, and a count of 0 leaves an empty but non-null
                // list.
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  Car _elem2 = new Car();
                  _elem2.Read(iprot);
                  Cars.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
              isset_cars = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.String) {
              CurrentCar = iprot.ReadString();
              isset_currentCar = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              Inventory = new Inventory();
              Inventory.Read(iprot);
              isset_inventory = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Struct) {
              Options = new Options();
              Options.Read(iprot);
              isset_options = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.Map) {
              {
                Stats = new Dictionary<string, LevelStats>();
                TMap _map3 = iprot.ReadMapBegin();
                for( int _i4 = 0; _i4 < _map3.Count; ++_i4)
                {
                  string _key5;
                  LevelStats _val6;
                  // Each map entry is a string key followed by a LevelStats struct. This
                  // key-then-value order must match what Write emits.
                  _key5 = iprot.ReadString();
                  _val6 = new LevelStats();
                  _val6.Read(iprot);
                  // Indexer assignment means a repeated key overwrites the earlier entry instead
                  // of throwing.
                  Stats[_key5] = _val6;
                }
                iprot.ReadMapEnd();
              }
              isset_stats = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Struct) {
              CareerData = new CareerData();
              CareerData.Read(iprot);
              isset_careerData = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.String) {
              TimeStamp = iprot.ReadString();
              isset_timeStamp = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.Map) {
              {
                // Assigning through the property raises __isset.tournaments, so a profile read
                // with field 9 will write it back out. Optional fields set no local flag because
                // their absence is allowed.
                Tournaments = new Dictionary<string, TournamentStats>();
                TMap _map7 = iprot.ReadMapBegin();
                for( int _i8 = 0; _i8 < _map7.Count; ++_i8)
                {
                  string _key9;
                  TournamentStats _val10;
                  _key9 = iprot.ReadString();
                  _val10 = new TournamentStats();
                  _val10.Read(iprot);
                  Tournaments[_key9] = _val10;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.Struct) {
              CurrentTournament = new TournamentInfo();
              CurrentTournament.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.Struct) {
              ProgressEvents = new ProgressEvents();
              ProgressEvents.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 12:
            if (field.Type == TType.List) {
              {
                // Boosters is rebuilt from scratch like Cars, with its length taken from the list
                // header.
                Boosters = new List<BoosterInfo>();
                TList _list11 = iprot.ReadListBegin();
                for( int _i12 = 0; _i12 < _list11.Count; ++_i12)
                {
                  BoosterInfo _elem13 = new BoosterInfo();
                  _elem13.Read(iprot);
                  Boosters.Add(_elem13);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 13:
            if (field.Type == TType.Map) {
              {
                // Info entries are string pairs, read key first and then value, matching the two
                // WriteString calls per entry in Write.
                Info = new Dictionary<string, string>();
                TMap _map14 = iprot.ReadMapBegin();
                for( int _i15 = 0; _i15 < _map14.Count; ++_i15)
                {
                  string _key16;
                  string _val17;
                  _key16 = iprot.ReadString();
                  _val17 = iprot.ReadString();
                  Info[_key16] = _val17;
                }
                iprot.ReadMapEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 14:
            if (field.Type == TType.String) {
              DeviceId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 15:
            if (field.Type == TType.I32) {
              // When field 15 is absent, LangSelected keeps its prior value, which is 0 for a
              // freshly constructed instance.
              LangSelected = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 16:
            if (field.Type == TType.String) {
              UniqSaveId = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown field IDs are skipped, so data carrying fields this class does not know still
          // reads.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // These checks run only after ReadStructEnd, so the stream is already positioned past this
      // struct even when one of them throws.
      if (!isset_account)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_cars)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_currentCar)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_inventory)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_options)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_stats)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_careerData)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_timeStamp)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes required fields 1–8 in ID order, then the optional fields 9–16, then a Stop marker
    /// that Read's loop relies on. A single TField instance is reused, with name, type and ID
    /// reassigned before each WriteFieldBegin.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ProfileLegacy");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "account";
      field.Type = TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // Required members are dereferenced without a null check, so Account, Cars, Inventory,
      // Options, Stats and CareerData must be set before calling Write.
      Account.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "cars";
      field.Type = TType.List;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      // The list header carries Cars.Count up front; Read uses that count to know how many Car
      // structs follow.
      oprot.WriteListBegin(new TList(TType.Struct, Cars.Count));
      foreach (Car _iter18 in Cars)
      {
        _iter18.Write(oprot);
      }
      oprot.WriteListEnd();
      oprot.WriteFieldEnd();
      field.Name = "currentCar";
      field.Type = TType.String;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(CurrentCar);
      oprot.WriteFieldEnd();
      field.Name = "inventory";
      field.Type = TType.Struct;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      Inventory.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "options";
      field.Type = TType.Struct;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      Options.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "stats";
      field.Type = TType.Map;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      // Entries are written in the dictionary's key enumeration order, each key string followed by
      // its LevelStats struct.
      oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Stats.Count));
      foreach (string _iter19 in Stats.Keys)
      {
        oprot.WriteString(_iter19);
        Stats[_iter19].Write(oprot);
      }
      oprot.WriteMapEnd();
      oprot.WriteFieldEnd();
      field.Name = "careerData";
      field.Type = TType.Struct;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      CareerData.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "timeStamp";
      field.Type = TType.String;
      field.ID = 8;
      oprot.WriteFieldBegin(field);
      oprot.WriteString(TimeStamp);
      oprot.WriteFieldEnd();
      // Optional fields need both a non-null value and a raised flag. Assigning null through the
      // setter raises the flag but still omits the field.
      if (Tournaments != null && __isset.tournaments) {
        field.Name = "tournaments";
        field.Type = TType.Map;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Tournaments.Count));
        foreach (string _iter20 in Tournaments.Keys)
        {
          oprot.WriteString(_iter20);
          Tournaments[_iter20].Write(oprot);
        }
        oprot.WriteMapEnd();
        oprot.WriteFieldEnd();
      }
      if (CurrentTournament != null && __isset.currentTournament) {
        field.Name = "currentTournament";
        field.Type = TType.Struct;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        CurrentTournament.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (ProgressEvents != null && __isset.progressEvents) {
        field.Name = "progressEvents";
        field.Type = TType.Struct;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        ProgressEvents.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (Boosters != null && __isset.boosters) {
        field.Name = "boosters";
        field.Type = TType.List;
        field.ID = 12;
        oprot.WriteFieldBegin(field);
        oprot.WriteListBegin(new TList(TType.Struct, Boosters.Count));
        foreach (BoosterInfo _iter21 in Boosters)
        {
          _iter21.Write(oprot);
        }
        oprot.WriteListEnd();
        oprot.WriteFieldEnd();
      }
      if (Info != null && __isset.info) {
        field.Name = "info";
        field.Type = TType.Map;
        field.ID = 13;
        oprot.WriteFieldBegin(field);
        // The map header declares string keys and string values; Read for field 13 reads exactly
        // that pair per entry.
        oprot.WriteMapBegin(new TMap(TType.String, TType.String, Info.Count));
        foreach (string _iter22 in Info.Keys)
        {
          oprot.WriteString(_iter22);
          oprot.WriteString(Info[_iter22]);
        }
        oprot.WriteMapEnd();
        oprot.WriteFieldEnd();
      }
      if (DeviceId != null && __isset.deviceId) {
        field.Name = "deviceId";
        field.Type = TType.String;
        field.ID = 14;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(DeviceId);
        oprot.WriteFieldEnd();
      }
      // LangSelected has no null test because it is an int. Its flag is raised by the constructor,
      // so it is written unless a caller clears __isset.langSelected.
      if (__isset.langSelected) {
        field.Name = "langSelected";
        field.Type = TType.I32;
        field.ID = 15;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(LangSelected);
        oprot.WriteFieldEnd();
      }
      if (UniqSaveId != null && __isset.uniqSaveId) {
        field.Name = "uniqSaveId";
        field.Type = TType.String;
        field.ID = 16;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(UniqSaveId);
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Builds a one-line debug string. Required members always appear, and optional ones appear
    /// under the same presence rule as Write.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ProfileLegacy(");
      __sb.Append(", Account: ");
      // Nested structs are guarded against null here, but string members are appended directly, so
      // a null string simply adds nothing.
      __sb.Append(Account== null ? "<null>" : Account.ToString());
      __sb.Append(", Cars: ");
      // Collections are appended as objects, so the text is whatever their own ToString returns
      // rather than their elements.
      __sb.Append(Cars);
      __sb.Append(", CurrentCar: ");
      __sb.Append(CurrentCar);
      __sb.Append(", Inventory: ");
      __sb.Append(Inventory== null ? "<null>" : Inventory.ToString());
      __sb.Append(", Options: ");
      __sb.Append(Options== null ? "<null>" : Options.ToString());
      __sb.Append(", Stats: ");
      __sb.Append(Stats);
      __sb.Append(", CareerData: ");
      __sb.Append(CareerData== null ? "<null>" : CareerData.ToString());
      __sb.Append(", TimeStamp: ");
      __sb.Append(TimeStamp);
      if (Tournaments != null && __isset.tournaments) {
        __sb.Append(", Tournaments: ");
        __sb.Append(Tournaments);
      }
      if (CurrentTournament != null && __isset.currentTournament) {
        __sb.Append(", CurrentTournament: ");
        __sb.Append(CurrentTournament== null ? "<null>" : CurrentTournament.ToString());
      }
      if (ProgressEvents != null && __isset.progressEvents) {
        __sb.Append(", ProgressEvents: ");
        __sb.Append(ProgressEvents== null ? "<null>" : ProgressEvents.ToString());
      }
      if (Boosters != null && __isset.boosters) {
        __sb.Append(", Boosters: ");
        __sb.Append(Boosters);
      }
      if (Info != null && __isset.info) {
        __sb.Append(", Info: ");
        __sb.Append(Info);
      }
      if (DeviceId != null && __isset.deviceId) {
        __sb.Append(", DeviceId: ");
        __sb.Append(DeviceId);
      }
      if (__isset.langSelected) {
        __sb.Append(", LangSelected: ");
        __sb.Append(LangSelected);
      }
      if (UniqSaveId != null && __isset.uniqSaveId) {
        __sb.Append(", UniqSaveId: ");
        __sb.Append(UniqSaveId);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
