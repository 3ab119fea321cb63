/*
 * Thrift struct for one request to the support service, with two required fields (Uid, Opp) and
 * five optional ones. Read walks the incoming fields by ID until the Stop marker and fills
 * properties through their setters, so each optional field that arrives also gets its __isset flag
 * set. Write always emits fields 1 and 2, but emits an optional field only when its flag is set
 * and, for reference types, its value is non-null. A caller marks an optional field for sending
 * just by assigning its property. Clearing the matching __isset flag drops that field again.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.services
{
  /// <summary>
  /// Request to the support service: the encrypted online uid and the operation, with what the operation needs. Env bit 0 marks a request from the client.
  /// </summary>
  [Serializable]
  public partial class MessageWrap : TBase
  {
    /// <summary>
    /// Backing stores for the optional fields; each property setter also sets the matching __isset
    /// flag, even when the value assigned is null.
    /// </summary>
    private UserProfile _profile;
    private int _env;
    private string _requestUid;
    private SessionId _session;
    private SupportChampionship _supportChampionship;

    /// <summary>
    /// The required fields have no flag and are always written, so they must be assigned before
    /// Write is called.
    /// </summary>
    public byte[] Uid { get; set; }
    public ServiceOpp Opp { get; set; }
    public UserProfile Profile { get { return _profile; } set { __isset.profile = true; this._profile = value; } }
    public int Env { get { return _env; } set { __isset.env = true; this._env = value; } }
    public string RequestUid { get { return _requestUid; } set { __isset.requestUid = true; this._requestUid = value; } }
    public SessionId Session { get { return _session; } set { __isset.session = true; this._session = value; } }
    public SupportChampionship SupportChampionship { get { return _supportChampionship; } set { __isset.supportChampionship = true; this._supportChampionship = value; } }

    /// <summary>
    /// Public flags record which optional fields are present; Read sets them indirectly through the
    /// setters, and Write and ToString consult them.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool profile; public bool env; public bool requestUid; public bool session; public bool supportChampionship; }

    public MessageWrap() {
    }

    /// <summary>
    /// Sets only the required pair; every optional flag stays false, so such an instance serialises
    /// to fields 1 and 2 alone.
    /// </summary>
    public MessageWrap(byte[] uid, ServiceOpp opp) : this() {
      this.Uid = uid;
      this.Opp = opp;
    }

    public void Read (TProtocol iprot)
    {
      // These flags record whether the required fields appeared with the right wire type, and are
      // checked once the struct end is reached.
      bool isset_uid = false;
      bool isset_opp = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A field whose wire type does not match is skipped as if absent; for uid or opp, that
            // ends in the INVALID_DATA exception below.
            if (field.Type == TType.String) { Uid = iprot.ReadBinary(); isset_uid = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Casting the integer to the enum does no range check, so an unknown operation code
            // comes through as an undefined ServiceOpp value.
            if (field.Type == TType.I32) { Opp = (ServiceOpp)iprot.ReadI32(); isset_opp = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // Nested structs are created fresh and read in place from the same protocol, which
            // consumes their bytes up to their own Stop marker.
            if (field.Type == TType.Struct) { Profile = new UserProfile(); Profile.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { Env = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.String) { RequestUid = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.Struct) { Session = new SessionId(); Session.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            if (field.Type == TType.Struct) { SupportChampionship = new SupportChampionship(); SupportChampionship.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown field IDs are skipped, so a sender with extra fields can still be read.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The check runs after the whole struct has been consumed, so on failure the properties
      // already read stay assigned on this object.
      if (!isset_uid)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_opp)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("MessageWrap");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "uid"; field.Type = TType.String; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteBinary(Uid); oprot.WriteFieldEnd();
      field.Name = "opp"; field.Type = TType.I32; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteI32((int)Opp); oprot.WriteFieldEnd();
      // Optional reference fields need both the flag and a non-null value; a null assigned through
      // the setter sets the flag but is still left out.
      if (Profile != null && __isset.profile) {
        field.Name = "profile"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); Profile.Write(oprot); oprot.WriteFieldEnd();
      }
      // Env is a value type, so only its flag decides whether it is written; an Env left at 0 with
      // no flag set is not sent.
      if (__isset.env) {
        field.Name = "env"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Env); oprot.WriteFieldEnd();
      }
      if (RequestUid != null && __isset.requestUid) {
        field.Name = "requestUid"; field.Type = TType.String; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteString(RequestUid); oprot.WriteFieldEnd();
      }
      if (Session != null && __isset.session) {
        field.Name = "session"; field.Type = TType.Struct; field.ID = 6;
        oprot.WriteFieldBegin(field); Session.Write(oprot); oprot.WriteFieldEnd();
      }
      if (SupportChampionship != null && __isset.supportChampionship) {
        field.Name = "supportChampionship"; field.Type = TType.Struct; field.ID = 7;
        oprot.WriteFieldBegin(field); SupportChampionship.Write(oprot); oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends the reading loop on the other side.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("MessageWrap(");
      bool __first = true;
      // __first is always true at this point, so no separator is printed before Uid; the byte
      // array goes through Append(object), which prints its type name rather than its bytes.
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Uid: "); __sb.Append(Uid);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Opp: "); __sb.Append(Opp);
      if (Profile != null && __isset.profile) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Profile: "); __sb.Append(Profile); }
      if (__isset.env) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Env: "); __sb.Append(Env); }
      if (RequestUid != null && __isset.requestUid) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequestUid: "); __sb.Append(RequestUid); }
      if (Session != null && __isset.session) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Session: "); __sb.Append(Session); }
      if (SupportChampionship != null && __isset.supportChampionship) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("SupportChampionship: "); __sb.Append(SupportChampionship); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
