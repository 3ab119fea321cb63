/*
 * Serializes one analytics event to and from a Thrift protocol stream. StrId, Action, IngameTime
 * and Sessions are required: Write always sends them, and Read throws if any of them is absent.
 * Params is optional and is tracked through the public __isset struct. Its setter raises the flag,
 * and both Write and ToString include the list only when that flag is set and the list is
 * non-null.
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
  /// An analytics event: the profile's id, the event number, in-game time and session count, and its parameters.
  /// </summary>
  [Serializable]
  public partial class UserAction : TBase
  {
    /// <summary>
    /// Backing store for Params; going through the property, rather than this field, is what marks
    /// the list as present.
    /// </summary>
    private List<string> _params;

    public string StrId { get; set; }
    public int Action { get; set; }
    public int IngameTime { get; set; }
    public int Sessions { get; set; }
    /// <summary>
    /// Any assignment, including null, sets the flag, but a null list is still left out when
    /// writing because Write also tests for null.
    /// </summary>
    public List<string> Params { get { return _params; } set { __isset.@params = true; this._params = value; } }

    /// <summary>
    /// Public and writable, so a caller can clear the flag to suppress the params field without
    /// discarding the list.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool @params; }

    public UserAction() {
    }

    /// <summary>
    /// Leaves Params untouched, so an event built this way and written straight away carries no
    /// field 5.
    /// </summary>
    public UserAction(string strId, int action, int ingameTime, int sessions) : this() {
      this.StrId = strId;
      this.Action = action;
      this.IngameTime = ingameTime;
      this.Sessions = sessions;
    }

    /// <summary>
    /// Reads fields until the stop marker and tracks the four required ones in local flags; Params
    /// needs no local flag because its setter updates __isset.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_strId = false;
      bool isset_action = false;
      bool isset_ingameTime = false;
      bool isset_sessions = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { StrId = iprot.ReadString(); isset_strId = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Action = iprot.ReadI32(); isset_action = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { IngameTime = iprot.ReadI32(); isset_ingameTime = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { Sessions = iprot.ReadI32(); isset_sessions = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            // A new list replaces any previous Params on each occurrence of field 5, so if the id
            // repeats the last list read wins. The element count is taken from the list header,
            // and exactly that many strings are read.
            if (field.Type == TType.List) {
              {
                Params = new List<string>();
                TList _list13 = iprot.ReadListBegin();
                for( int _i14 = 0; _i14 < _list13.Count; ++_i14)
                {
                  string _elem15;
                  _elem15 = iprot.ReadString();
                  Params.Add(_elem15);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // These checks run after the struct end has been read, so the stream is fully consumed even
      // when the event is rejected.
      if (!isset_strId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_action)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_ingameTime)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_sessions)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Emits the four required fields in id order, then the optional list, then the stop marker
    /// that ends Read's loop on the other side.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("UserAction");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "strId"; field.Type = TType.String; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteString(StrId); oprot.WriteFieldEnd();
      field.Name = "action"; field.Type = TType.I32; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Action); oprot.WriteFieldEnd();
      field.Name = "ingameTime"; field.Type = TType.I32; field.ID = 3;
      oprot.WriteFieldBegin(field); oprot.WriteI32(IngameTime); oprot.WriteFieldEnd();
      field.Name = "sessions"; field.Type = TType.I32; field.ID = 4;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Sessions); oprot.WriteFieldEnd();
      // For example, Params set to ["a","b"] writes a list header with element type String and
      // count 2, followed by the two strings.
      if (Params != null && __isset.@params) {
        field.Name = "params"; field.Type = TType.List; field.ID = 5;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.String, Params.Count));
          foreach (string _iter16 in Params)
          {
            oprot.WriteString(_iter16);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UserAction(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("StrId: "); __sb.Append(StrId);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Action: "); __sb.Append(Action);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("IngameTime: "); __sb.Append(IngameTime);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Sessions: "); __sb.Append(Sessions);
      // StringBuilder.Append(object) calls the list's ToString, which yields the collection's type
      // name rather than its items.
      if (Params != null && __isset.@params) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Params: "); __sb.Append(Params); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
