/*
 * Carries the reply to a group tournament race result as a Thrift struct. It holds the player's
 * updated entry, the user list, the score earned before and after bonus, the separate bonus
 * percentages, a move flag and a gamekit bonus score. Setters raise __isset flags, and Write sends
 * a field only when it is flagged (and, for the two structs, non-null). Read fills the properties
 * through the same setters, so after decoding the flags show exactly which fields arrived. No
 * field is required and none is preset, so an empty struct reads and writes without error.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.grouptournament
{
  /// <summary>
  /// Field IDs 1 to 11 pair each property with one wire type in both Read and Write, so the two
  /// must change together.
  /// </summary>
  [Serializable]
  public class ProcessRaceResultResponse : TBase
  {
    private GroupTournamentUser _user;
    private GroupTournamentUserList _userList;
    /// <summary>
    /// The two score fields are independent ints: nothing here computes one from the other or from
    /// the bonus percentages, so they hold whatever the sender set.
    /// </summary>
    private int _scoreEearnedWithoutBonus;
    private int _scoreEearnedWithBonus;
    /// <summary>
    /// The percentages are whole numbers stored exactly as sent; there is no range check, so
    /// negative values or values above 100 pass through.
    /// </summary>
    private int _bonusCarClassInPercent;
    private int _bonusCarInPercent;
    private int _bonusRaceCarInPercent;
    private int _bonusPurchasedBoosterInPercent;
    private int _bonusPreviousTournamentInPercent;
    private bool _moveAvailability;
    private int _gamekitBonusScore;

    /// <summary>
    /// Stored by reference: the object the caller assigns is the one Write later serializes.
    /// </summary>
    public GroupTournamentUser User
    {
      get
      {
        return _user;
      }
      set
      {
        __isset.user = true;
        this._user = value;
      }
    }

    public GroupTournamentUserList UserList
    {
      get
      {
        return _userList;
      }
      set
      {
        __isset.userList = true;
        this._userList = value;
      }
    }

    public int ScoreEearnedWithoutBonus
    {
      get
      {
        return _scoreEearnedWithoutBonus;
      }
      set
      {
        __isset.scoreEearnedWithoutBonus = true;
        this._scoreEearnedWithoutBonus = value;
      }
    }

    public int ScoreEearnedWithBonus
    {
      get
      {
        return _scoreEearnedWithBonus;
      }
      set
      {
        __isset.scoreEearnedWithBonus = true;
        this._scoreEearnedWithBonus = value;
      }
    }

    public int BonusCarClassInPercent
    {
      get
      {
        return _bonusCarClassInPercent;
      }
      set
      {
        __isset.bonusCarClassInPercent = true;
        this._bonusCarClassInPercent = value;
      }
    }

    public int BonusCarInPercent
    {
      get
      {
        return _bonusCarInPercent;
      }
      set
      {
        __isset.bonusCarInPercent = true;
        this._bonusCarInPercent = value;
      }
    }

    public int BonusRaceCarInPercent
    {
      get
      {
        return _bonusRaceCarInPercent;
      }
      set
      {
        __isset.bonusRaceCarInPercent = true;
        this._bonusRaceCarInPercent = value;
      }
    }

    public int BonusPurchasedBoosterInPercent
    {
      get
      {
        return _bonusPurchasedBoosterInPercent;
      }
      set
      {
        __isset.bonusPurchasedBoosterInPercent = true;
        this._bonusPurchasedBoosterInPercent = value;
      }
    }

    public int BonusPreviousTournamentInPercent
    {
      get
      {
        return _bonusPreviousTournamentInPercent;
      }
      set
      {
        __isset.bonusPreviousTournamentInPercent = true;
        this._bonusPreviousTournamentInPercent = value;
      }
    }

    public bool MoveAvailability
    {
      get
      {
        return _moveAvailability;
      }
      set
      {
        __isset.moveAvailability = true;
        this._moveAvailability = value;
      }
    }

    public int GamekitBonusScore
    {
      get
      {
        return _gamekitBonusScore;
      }
      set
      {
        __isset.gamekitBonusScore = true;
        this._gamekitBonusScore = value;
      }
    }


    /// <summary>
    /// The flags start false because the constructor sets nothing; only the setters, Read, or
    /// direct writes to this public struct raise them.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool user;
      public bool userList;
      public bool scoreEearnedWithoutBonus;
      public bool scoreEearnedWithBonus;
      public bool bonusCarClassInPercent;
      public bool bonusCarInPercent;
      public bool bonusRaceCarInPercent;
      public bool bonusPurchasedBoosterInPercent;
      public bool bonusPreviousTournamentInPercent;
      public bool moveAvailability;
      public bool gamekitBonusScore;
    }

    /// <summary>
    /// Empty: unlike the request, nothing is preset, so a new response writes only a bare struct
    /// followed by the stop marker.
    /// </summary>
    public ProcessRaceResultResponse() {
    }

    public void Read (TProtocol iprot)
    {
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        // Dispatch is on the field ID only; the type test inside each case skips fields whose wire
        // type does not match.
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) {
              // A new GroupTournamentUser is created and filled in place, replacing any previous
              // User.
              User = new GroupTournamentUser();
              User.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Struct) {
              UserList = new GroupTournamentUserList();
              UserList.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.I32) {
              ScoreEearnedWithoutBonus = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I32) {
              ScoreEearnedWithBonus = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.I32) {
              BonusCarClassInPercent = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.I32) {
              BonusCarInPercent = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.I32) {
              BonusRaceCarInPercent = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.I32) {
              BonusPurchasedBoosterInPercent = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.I32) {
              BonusPreviousTournamentInPercent = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.Bool) {
              // The flag records presence apart from the value, so a false read from the wire can
              // be told apart from a field that never arrived.
              MoveAvailability = iprot.ReadBool();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            if (field.Type == TType.I32) {
              GamekitBonusScore = iprot.ReadI32();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Unknown IDs are skipped, so extra fields from a peer do not stop decoding.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      // No required-field check follows, so a reply with no fields at all decodes successfully.
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ProcessRaceResultResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // The two struct fields need a non-null value and a raised flag; a flagged null is left out
      // rather than causing a failure.
      if (User != null && __isset.user) {
        field.Name = "user";
        field.Type = TType.Struct;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        User.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (UserList != null && __isset.userList) {
        field.Name = "userList";
        field.Type = TType.Struct;
        field.ID = 2;
        oprot.WriteFieldBegin(field);
        UserList.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // Integer fields are sent whenever flagged, including zero. For example, a bonus set to 0
      // through its property is written, while one never set is left out.
      if (__isset.scoreEearnedWithoutBonus) {
        field.Name = "scoreEearnedWithoutBonus";
        field.Type = TType.I32;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(ScoreEearnedWithoutBonus);
        oprot.WriteFieldEnd();
      }
      if (__isset.scoreEearnedWithBonus) {
        field.Name = "scoreEearnedWithBonus";
        field.Type = TType.I32;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(ScoreEearnedWithBonus);
        oprot.WriteFieldEnd();
      }
      if (__isset.bonusCarClassInPercent) {
        field.Name = "bonusCarClassInPercent";
        field.Type = TType.I32;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(BonusCarClassInPercent);
        oprot.WriteFieldEnd();
      }
      if (__isset.bonusCarInPercent) {
        field.Name = "bonusCarInPercent";
        field.Type = TType.I32;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(BonusCarInPercent);
        oprot.WriteFieldEnd();
      }
      if (__isset.bonusRaceCarInPercent) {
        field.Name = "bonusRaceCarInPercent";
        field.Type = TType.I32;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(BonusRaceCarInPercent);
        oprot.WriteFieldEnd();
      }
      if (__isset.bonusPurchasedBoosterInPercent) {
        field.Name = "bonusPurchasedBoosterInPercent";
        field.Type = TType.I32;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(BonusPurchasedBoosterInPercent);
        oprot.WriteFieldEnd();
      }
      if (__isset.bonusPreviousTournamentInPercent) {
        field.Name = "bonusPreviousTournamentInPercent";
        field.Type = TType.I32;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(BonusPreviousTournamentInPercent);
        oprot.WriteFieldEnd();
      }
      if (__isset.moveAvailability) {
        field.Name = "moveAvailability";
        field.Type = TType.Bool;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        oprot.WriteBool(MoveAvailability);
        oprot.WriteFieldEnd();
      }
      if (__isset.gamekitBonusScore) {
        field.Name = "gamekitBonusScore";
        field.Type = TType.I32;
        field.ID = 11;
        oprot.WriteFieldBegin(field);
        oprot.WriteI32(GamekitBonusScore);
        oprot.WriteFieldEnd();
      }
      // The stop marker closes the field list so Read's loop can end.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ProcessRaceResultResponse(");
      // __first decides whether a separator is needed, so the text never starts with a comma. For
      // example, with only ScoreEearnedWithBonus = 50 flagged, the result is
      // "ProcessRaceResultResponse(ScoreEearnedWithBonus: 50)".
      bool __first = true;
      if (User != null && __isset.user) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("User: ");
        __sb.Append(User== null ? "<null>" : User.ToString());
      }
      if (UserList != null && __isset.userList) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("UserList: ");
        __sb.Append(UserList== null ? "<null>" : UserList.ToString());
      }
      if (__isset.scoreEearnedWithoutBonus) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ScoreEearnedWithoutBonus: ");
        __sb.Append(ScoreEearnedWithoutBonus);
      }
      if (__isset.scoreEearnedWithBonus) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("ScoreEearnedWithBonus: ");
        __sb.Append(ScoreEearnedWithBonus);
      }
      if (__isset.bonusCarClassInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusCarClassInPercent: ");
        __sb.Append(BonusCarClassInPercent);
      }
      if (__isset.bonusCarInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusCarInPercent: ");
        __sb.Append(BonusCarInPercent);
      }
      if (__isset.bonusRaceCarInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusRaceCarInPercent: ");
        __sb.Append(BonusRaceCarInPercent);
      }
      if (__isset.bonusPurchasedBoosterInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusPurchasedBoosterInPercent: ");
        __sb.Append(BonusPurchasedBoosterInPercent);
      }
      if (__isset.bonusPreviousTournamentInPercent) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("BonusPreviousTournamentInPercent: ");
        __sb.Append(BonusPreviousTournamentInPercent);
      }
      if (__isset.moveAvailability) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("MoveAvailability: ");
        __sb.Append(MoveAvailability);
      }
      if (__isset.gamekitBonusScore) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("GamekitBonusScore: ");
        __sb.Append(GamekitBonusScore);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
