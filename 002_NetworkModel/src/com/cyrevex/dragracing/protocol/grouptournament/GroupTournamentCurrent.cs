/*
 * Describes one group tournament through twelve optional fields: an id string, three lists of
 * nested structs (days, group settings, winner prizes), a current-day integer, start and end times
 * as 64-bit integers, and five boolean switches. Every property setter records presence in
 * __isset, which Write and ToString consult. Reference-typed fields are also skipped when null,
 * while the int, long and bool fields depend on the flag alone. Read takes fields in any order and
 * skips unknown IDs or unexpected wire types. GetStateResponse reads and writes this struct as its
 * field 1.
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
  /// The running group tournament; StartDate and EndDate are Unix milliseconds.
  /// </summary>
  [Serializable]
  public partial class GroupTournamentCurrent : TBase
  {
    private string _id;
    private List<GroupTournamentDay> _days;
    /// <summary>
    /// Value-type fields default to 0 or false. Only the matching __isset flag tells an unset value
    /// apart from a real 0 or false.
    /// </summary>
    private int _currentDay;
    private long _startDate;
    private long _endDate;
    private List<GroupTournamentGroupsSettings> _settingsList;
    private List<GroupTournamentWinnersPrize> _winnersPrizes;
    /// <summary>
    /// Read matches fields by ID, not by name, so the spelling of the name used here does not
    /// affect decoding.
    /// </summary>
    private bool _avaliable;
    private bool _allowedPlayersOnly;
    private bool _playerIdAllowed;
    private bool _gamekitOnly;
    private bool _playerPlatformAllowed;

    public string Id { get { return _id; } set { __isset.id = true; this._id = value; } }
    public List<GroupTournamentDay> Days { get { return _days; } set { __isset.days = true; this._days = value; } }
    /// <summary>
    /// This setter, like every setter here, marks the field present even when the value equals the
    /// default.
    /// </summary>
    public int CurrentDay { get { return _currentDay; } set { __isset.currentDay = true; this._currentDay = value; } }
    public long StartDate { get { return _startDate; } set { __isset.startDate = true; this._startDate = value; } }
    public long EndDate { get { return _endDate; } set { __isset.endDate = true; this._endDate = value; } }
    public List<GroupTournamentGroupsSettings> SettingsList { get { return _settingsList; } set { __isset.settingsList = true; this._settingsList = value; } }
    public List<GroupTournamentWinnersPrize> WinnersPrizes { get { return _winnersPrizes; } set { __isset.winnersPrizes = true; this._winnersPrizes = value; } }
    public bool Avaliable { get { return _avaliable; } set { __isset.avaliable = true; this._avaliable = value; } }
    public bool AllowedPlayersOnly { get { return _allowedPlayersOnly; } set { __isset.allowedPlayersOnly = true; this._allowedPlayersOnly = value; } }
    public bool PlayerIdAllowed { get { return _playerIdAllowed; } set { __isset.playerIdAllowed = true; this._playerIdAllowed = value; } }
    public bool GamekitOnly { get { return _gamekitOnly; } set { __isset.gamekitOnly = true; this._gamekitOnly = value; } }
    public bool PlayerPlatformAllowed { get { return _playerPlatformAllowed; } set { __isset.playerPlatformAllowed = true; this._playerPlatformAllowed = value; } }

    /// <summary>
    /// This is a public struct field, so copying x.__isset into a variable takes a snapshot;
    /// changing the copy does not change x.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool id; public bool days; public bool currentDay; public bool startDate; public bool endDate; public bool settingsList; public bool winnersPrizes; public bool avaliable; public bool allowedPlayersOnly; public bool playerIdAllowed; public bool gamekitOnly; public bool playerPlatformAllowed; }

    public GroupTournamentCurrent() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Each case accepts only the wire type Write uses for that ID (String, List, I32, I64 or
      // Bool). Any other type is skipped, and the property and its flag stay untouched.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Id = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // Days is rebuilt from scratch and its header count drives the loop. A header of 3
                // reads exactly three GroupTournamentDay structs and then expects the list end.
                Days = new List<GroupTournamentDay>();
                TList _list89 = iprot.ReadListBegin();
                for( int _i90 = 0; _i90 < _list89.Count; ++_i90)
                {
                  GroupTournamentDay _elem91;
                  _elem91 = new GroupTournamentDay();
                  _elem91.Read(iprot);
                  Days.Add(_elem91);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            // No relation to Days is enforced here; any 32-bit value is accepted.
            if (field.Type == TType.I32) { CurrentDay = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            // StartDate and EndDate are taken as raw 64-bit numbers, and no ordering between them
            // is checked.
            if (field.Type == TType.I64) { StartDate = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I64) { EndDate = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.List) {
              {
                // As with Days, a fresh list is filled with exactly the header's count of
                // GroupTournamentGroupsSettings structs, each decoding itself.
                SettingsList = new List<GroupTournamentGroupsSettings>();
                TList _list92 = iprot.ReadListBegin();
                for( int _i93 = 0; _i93 < _list92.Count; ++_i93)
                {
                  GroupTournamentGroupsSettings _elem94;
                  _elem94 = new GroupTournamentGroupsSettings();
                  _elem94.Read(iprot);
                  SettingsList.Add(_elem94);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.List) {
              {
                // Winner prizes use the same fresh-list, count-driven read. An empty list on the
                // wire gives an empty list that is flagged as set.
                WinnersPrizes = new List<GroupTournamentWinnersPrize>();
                TList _list95 = iprot.ReadListBegin();
                for( int _i96 = 0; _i96 < _list95.Count; ++_i96)
                {
                  GroupTournamentWinnersPrize _elem97;
                  _elem97 = new GroupTournamentWinnersPrize();
                  _elem97.Read(iprot);
                  WinnersPrizes.Add(_elem97);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            // A false value read from the wire still sets the flag, so Write sends it back as an
            // explicit false.
            if (field.Type == TType.Bool) { Avaliable = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 9:
            if (field.Type == TType.Bool) { AllowedPlayersOnly = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 10:
            if (field.Type == TType.Bool) { PlayerIdAllowed = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 11:
            if (field.Type == TType.Bool) { GamekitOnly = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 12:
            if (field.Type == TType.Bool) { PlayerPlatformAllowed = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentCurrent");
      oprot.WriteStructBegin(struc);
      // The single TField is overwritten by each block before WriteFieldBegin, so every block must
      // set all three of Name, Type and ID.
      TField field = new TField();
      if (Id != null && __isset.id) {
        field.Name = "id"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(Id); oprot.WriteFieldEnd();
      }
      // Fields are written in ascending ID order, 1 through 12, though Read does not require that
      // order.
      if (Days != null && __isset.days) {
        field.Name = "days"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The header declares Days.Count struct elements, and then each day writes itself. Every
          // entry must therefore be non-null.
          oprot.WriteListBegin(new TList(TType.Struct, Days.Count));
          foreach (GroupTournamentDay _iter98 in Days)
          {
            _iter98.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // There is no null test here because an int cannot be null. The flag alone decides, and an
      // unset CurrentDay is omitted rather than sent as 0.
      if (__isset.currentDay) {
        field.Name = "currentDay"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(CurrentDay); oprot.WriteFieldEnd();
      }
      if (__isset.startDate) {
        field.Name = "startDate"; field.Type = TType.I64; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI64(StartDate); oprot.WriteFieldEnd();
      }
      if (__isset.endDate) {
        field.Name = "endDate"; field.Type = TType.I64; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI64(EndDate); oprot.WriteFieldEnd();
      }
      if (SettingsList != null && __isset.settingsList) {
        field.Name = "settingsList"; field.Type = TType.List; field.ID = 6;
        oprot.WriteFieldBegin(field);
        {
          // Settings are written like Days: a header with the struct type and count, then each
          // element in list order.
          oprot.WriteListBegin(new TList(TType.Struct, SettingsList.Count));
          foreach (GroupTournamentGroupsSettings _iter99 in SettingsList)
          {
            _iter99.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (WinnersPrizes != null && __isset.winnersPrizes) {
        field.Name = "winnersPrizes"; field.Type = TType.List; field.ID = 7;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, WinnersPrizes.Count));
          foreach (GroupTournamentWinnersPrize _iter100 in WinnersPrizes)
          {
            _iter100.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // Each boolean is sent only when it is flagged. When it is omitted, Read on the receiving
      // end leaves the property false with its flag clear.
      if (__isset.avaliable) {
        field.Name = "avaliable"; field.Type = TType.Bool; field.ID = 8;
        oprot.WriteFieldBegin(field); oprot.WriteBool(Avaliable); oprot.WriteFieldEnd();
      }
      if (__isset.allowedPlayersOnly) {
        field.Name = "allowedPlayersOnly"; field.Type = TType.Bool; field.ID = 9;
        oprot.WriteFieldBegin(field); oprot.WriteBool(AllowedPlayersOnly); oprot.WriteFieldEnd();
      }
      if (__isset.playerIdAllowed) {
        field.Name = "playerIdAllowed"; field.Type = TType.Bool; field.ID = 10;
        oprot.WriteFieldBegin(field); oprot.WriteBool(PlayerIdAllowed); oprot.WriteFieldEnd();
      }
      if (__isset.gamekitOnly) {
        field.Name = "gamekitOnly"; field.Type = TType.Bool; field.ID = 11;
        oprot.WriteFieldBegin(field); oprot.WriteBool(GamekitOnly); oprot.WriteFieldEnd();
      }
      if (__isset.playerPlatformAllowed) {
        field.Name = "playerPlatformAllowed"; field.Type = TType.Bool; field.ID = 12;
        oprot.WriteFieldBegin(field); oprot.WriteBool(PlayerPlatformAllowed); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// A comma is added only after the first entry, so an object with nothing set prints as
    /// GroupTournamentCurrent().
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentCurrent(");
      bool __first = true;
      if (Id != null && __isset.id) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Id: "); __sb.Append(Id); }
      // List values go through List.ToString, which gives the type name, so Days, SettingsList and
      // WinnersPrizes show no elements.
      if (Days != null && __isset.days) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Days: "); __sb.Append(Days); }
      // Value fields print whenever they are flagged, so a CurrentDay that was set to 0 appears as
      // CurrentDay: 0.
      if (__isset.currentDay) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CurrentDay: "); __sb.Append(CurrentDay); }
      if (__isset.startDate) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("StartDate: "); __sb.Append(StartDate); }
      if (__isset.endDate) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("EndDate: "); __sb.Append(EndDate); }
      if (SettingsList != null && __isset.settingsList) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SettingsList: "); __sb.Append(SettingsList); }
      if (WinnersPrizes != null && __isset.winnersPrizes) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("WinnersPrizes: "); __sb.Append(WinnersPrizes); }
      if (__isset.avaliable) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Avaliable: "); __sb.Append(Avaliable); }
      if (__isset.allowedPlayersOnly) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("AllowedPlayersOnly: "); __sb.Append(AllowedPlayersOnly); }
      if (__isset.playerIdAllowed) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerIdAllowed: "); __sb.Append(PlayerIdAllowed); }
      if (__isset.gamekitOnly) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GamekitOnly: "); __sb.Append(GamekitOnly); }
      if (__isset.playerPlatformAllowed) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerPlatformAllowed: "); __sb.Append(PlayerPlatformAllowed); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
