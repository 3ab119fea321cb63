/*
 * Envelope holding an optional UserAction and an optional UserProfile, written as Thrift fields 1
 * and 2. Read builds a fresh nested object for each struct field it finds and lets it parse itself
 * from the same protocol. Write and ToString include a member only when it is both flagged and
 * non-null. Nothing in the shown code stops both members being set, so both may be written in one
 * message.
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
  /// <summary>
  /// What the game sends to the analytics server: an event or a profile.
  /// </summary>
  [Serializable]
  public partial class MessageWrap : TBase
  {
    /// <summary>
    /// Backing fields; both start null.
    /// </summary>
    private UserAction _action;
    private UserProfile _profile;

    /// <summary>
    /// Setters flag the member even when given null, so Write also checks for null.
    /// </summary>
    public UserAction Action { get { return _action; } set { __isset.action = true; this._action = value; } }
    public UserProfile Profile { get { return _profile; } set { __isset.profile = true; this._profile = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool action; public bool profile; }

    /// <summary>
    /// No defaults are created, so an untouched MessageWrap serialises as just the Stop marker.
    /// </summary>
    public MessageWrap() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A new UserAction replaces any existing one and reads its own fields until its nested
            // Stop. A non-struct field 1 is skipped.
            if (field.Type == TType.Struct) { Action = new UserAction(); Action.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Struct) { Profile = new UserProfile(); Profile.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown fields are skipped, so extra wire fields do not break reading.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("MessageWrap");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Action is written before Profile whenever both are present. ID order is only cosmetic,
      // since Read accepts fields in any order.
      if (Action != null && __isset.action) {
        field.Name = "action"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); Action.Write(oprot); oprot.WriteFieldEnd();
      }
      if (Profile != null && __isset.profile) {
        field.Name = "profile"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); Profile.Write(oprot); oprot.WriteFieldEnd();
      }
      // Ends the struct so the reader's field loop in Read terminates.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("MessageWrap(");
      bool __first = true;
      // Nested members print via their own ToString; an empty wrap prints "MessageWrap()".
      if (Action != null && __isset.action) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Action: "); __sb.Append(Action); }
      if (Profile != null && __isset.profile) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Profile: "); __sb.Append(Profile); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
