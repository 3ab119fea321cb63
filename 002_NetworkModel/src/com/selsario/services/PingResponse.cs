/*
 * Thrift struct for the answer to a ping, with one required Result code and three optional fields:
 * a confirmed login, a confirmed nickname and ban details. Read fills the properties field by
 * field until the Stop marker, skipping unknown IDs and fields of the wrong wire type, then throws
 * INVALID_DATA if no result was seen. Write always sends the result, and sends each optional field
 * only when its __isset flag is set and its value is non-null. Assigning a property through its
 * setter is what sets the flag.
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
  /// Answer to a ping of the login session; on USE_CONFIRM_LOGIN it carries the confirmed login and nickname.
  /// </summary>
  [Serializable]
  public partial class PingResponse : TBase
  {
    /// <summary>
    /// Backing stores for the optional fields; their setters raise the matching __isset flag.
    /// </summary>
    private string _confirmedLogin;
    private string _confirmedNickName;
    private BanInfo _banInfo;

    /// <summary>
    /// Required and unflagged, so it is always written; in a new PingResponse it keeps the enum
    /// default 0, which is SUCCESS.
    /// </summary>
    public PingResult Result { get; set; }
    public string ConfirmedLogin { get { return _confirmedLogin; } set { __isset.confirmedLogin = true; this._confirmedLogin = value; } }
    public string ConfirmedNickName { get { return _confirmedNickName; } set { __isset.confirmedNickName = true; this._confirmedNickName = value; } }
    public BanInfo BanInfo { get { return _banInfo; } set { __isset.banInfo = true; this._banInfo = value; } }

    /// <summary>
    /// Flags for the three optional fields, read by Write and ToString to decide what to emit.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool confirmedLogin; public bool confirmedNickName; public bool banInfo; }

    public PingResponse() {
    }

    public PingResponse(PingResult result) : this() {
      this.Result = result;
    }

    public void Read (TProtocol iprot)
    {
      // The only required field; it is counted only if it arrives with the I32 wire type.
      bool isset_result = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The integer is cast without a range check, so values outside PingResult come through
            // unchanged.
            if (field.Type == TType.I32) { Result = (PingResult)iprot.ReadI32(); isset_result = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { ConfirmedLogin = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { ConfirmedNickName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            // BanInfo is a fresh instance filled from the nested struct on the same protocol.
            if (field.Type == TType.Struct) { BanInfo = new BanInfo(); BanInfo.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown field IDs are consumed and ignored, so messages with extra fields still parse.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Thrown after the struct end, so any optional fields already read remain set on the object.
      if (!isset_result)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PingResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "result"; field.Type = TType.I32; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteI32((int)Result); oprot.WriteFieldEnd();
      // A null login assigned through the setter sets the flag, but the non-null check still keeps
      // it off the wire.
      if (ConfirmedLogin != null && __isset.confirmedLogin) {
        field.Name = "confirmedLogin"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(ConfirmedLogin); oprot.WriteFieldEnd();
      }
      if (ConfirmedNickName != null && __isset.confirmedNickName) {
        field.Name = "confirmedNickName"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(ConfirmedNickName); oprot.WriteFieldEnd();
      }
      if (BanInfo != null && __isset.banInfo) {
        field.Name = "banInfo"; field.Type = TType.Struct; field.ID = 4;
        oprot.WriteFieldBegin(field); BanInfo.Write(oprot); oprot.WriteFieldEnd();
      }
      // The Stop marker ends the field loop in Read.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PingResponse(");
      bool __first = true;
      // Result is always printed first, so it never gets a separator; the optional fields follow
      // only if they would be written.
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Result: "); __sb.Append(Result);
      if (ConfirmedLogin != null && __isset.confirmedLogin) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ConfirmedLogin: "); __sb.Append(ConfirmedLogin); }
      if (ConfirmedNickName != null && __isset.confirmedNickName) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ConfirmedNickName: "); __sb.Append(ConfirmedNickName); }
      if (BanInfo != null && __isset.banInfo) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BanInfo: "); __sb.Append(BanInfo); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
