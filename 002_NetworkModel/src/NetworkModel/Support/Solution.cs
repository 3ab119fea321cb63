/*
 * Carries one answer to a support request as a Thrift struct with five optional fields: request
 * uid, forced flag, message, a GoogleSave profile and a list of SolutionAction entries. Every
 * setter records presence in __isset, and Read assigns through those setters and never throws for
 * a missing field. Write and ToString include a field only when it is marked and, for references,
 * non-null. The nested save and actions read and write themselves inside this struct's stream.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel.Support
{
  /// <summary>
  /// The support service's answer to a request: either a whole save to restore (Profile) or a list of changes; Forced ones apply without asking.
  /// </summary>
  [Serializable]
  public partial class Solution : TBase
  {
    private string _requestUid;
    private bool _forced;
    private string _message;
    private NetworkModel.GoogleSave _profile;
    private List<SolutionAction> _actions;

    public string RequestUid { get { return _requestUid; } set { __isset.requestUid = true; this._requestUid = value; } }
    /// <summary>
    /// Assigning false still marks Forced, so an explicit false is written and reads back as set.
    /// </summary>
    public bool Forced { get { return _forced; } set { __isset.forced = true; this._forced = value; } }
    public string Message { get { return _message; } set { __isset.message = true; this._message = value; } }
    public NetworkModel.GoogleSave Profile { get { return _profile; } set { __isset.profile = true; this._profile = value; } }
    public List<SolutionAction> Actions { get { return _actions; } set { __isset.actions = true; this._actions = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool requestUid; public bool forced; public bool message; public bool profile; public bool actions; }

    public Solution() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { RequestUid = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Bool) { Forced = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { Message = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            // A new GoogleSave is created and filled in place; a non-struct value under id 4 is
            // skipped and leaves Profile unmarked.
            if (field.Type == TType.Struct) { Profile = new NetworkModel.GoogleSave(); Profile.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.List) {
              {
                // The list is replaced, not appended to, so a repeated field 5 keeps only its last
                // occurrence. A header with Count 0 yields an empty list that is still marked as
                // set.
                Actions = new List<SolutionAction>();
                TList _list9 = iprot.ReadListBegin();
                for( int _i10 = 0; _i10 < _list9.Count; ++_i10)
                {
                  SolutionAction _elem11;
                  _elem11 = new SolutionAction();
                  _elem11.Read(iprot);
                  Actions.Add(_elem11);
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
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Solution");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (RequestUid != null && __isset.requestUid) {
        field.Name = "requestUid"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(RequestUid); oprot.WriteFieldEnd();
      }
      if (__isset.forced) {
        field.Name = "forced"; field.Type = TType.Bool; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteBool(Forced); oprot.WriteFieldEnd();
      }
      if (Message != null && __isset.message) {
        field.Name = "message"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(Message); oprot.WriteFieldEnd();
      }
      if (Profile != null && __isset.profile) {
        field.Name = "profile"; field.Type = TType.Struct; field.ID = 4;
        oprot.WriteFieldBegin(field); Profile.Write(oprot); oprot.WriteFieldEnd();
      }
      // An empty but assigned list is written with a zero-count header, so the reader receives an
      // empty list rather than a missing field.
      if (Actions != null && __isset.actions) {
        field.Name = "actions"; field.Type = TType.List; field.ID = 5;
        oprot.WriteFieldBegin(field);
        {
          // The header's count comes from Actions.Count and every element follows it, which keeps
          // the count and the written items in step.
          oprot.WriteListBegin(new TList(TType.Struct, Actions.Count));
          foreach (SolutionAction _iter12 in Actions)
          {
            _iter12.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Solution(");
      bool __first = true;
      if (RequestUid != null && __isset.requestUid) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequestUid: "); __sb.Append(RequestUid); }
      if (__isset.forced) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Forced: "); __sb.Append(Forced); }
      if (Message != null && __isset.message) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Message: "); __sb.Append(Message); }
      // Profile and Actions are appended through their ToString; for the list this gives its type
      // name, not its elements.
      if (Profile != null && __isset.profile) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Profile: "); __sb.Append(Profile); }
      if (Actions != null && __isset.actions) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Actions: "); __sb.Append(Actions); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
