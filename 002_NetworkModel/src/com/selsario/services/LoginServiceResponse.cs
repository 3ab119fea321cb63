/*
 * Holds the reply to a login request as a Thrift struct with two required fields, the result code
 * and the email-confirmed flag, and eight optional ones. Each optional property setter records in
 * __isset that it was assigned. Write emits an optional field only when its flag is set and, for
 * reference types, its value is non-null. Read consumes fields by numeric ID until a Stop marker,
 * routing values through the same setters, and throws INVALID_DATA once the struct ends if either
 * required field never arrived. The nested BanInfo, InGamePopup and Gift structs read and write
 * themselves on the same protocol instance.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.services
{
  [Serializable]
  public class LoginServiceResponse : TBase
  {
    private string _AccessToken;
    private long _ServerTimeStamp;
    private string _NickName;
    private string _UUID;
    private string _ConfirmedLogin;
    private BanInfo _banInfo;
    private InGamePopup _inGamePopup;
    private Gift _gift;

    /// <summary>
    /// The two required members are plain auto-properties with no isset flag; Write always emits
    /// them, so their defaults go out on the wire when they were never assigned.
    /// </summary>
    public LoginServiceResult LoginResult { get; set; }

    public bool IsEmailConfirmed { get; set; }

    public string AccessToken
    {
      get
      {
        return _AccessToken;
      }
      set
      {
        // The flag is set even when the assigned value is null, which is why Write and ToString
        // also test the value for null before emitting a reference-typed field.
        __isset.AccessToken = true;
        this._AccessToken = value;
      }
    }

    public long ServerTimeStamp
    {
      get
      {
        return _ServerTimeStamp;
      }
      set
      {
        __isset.ServerTimeStamp = true;
        this._ServerTimeStamp = value;
      }
    }

    public string NickName
    {
      get
      {
        return _NickName;
      }
      set
      {
        __isset.NickName = true;
        this._NickName = value;
      }
    }

    public string UUID
    {
      get
      {
        return _UUID;
      }
      set
      {
        __isset.UUID = true;
        this._UUID = value;
      }
    }

    public string ConfirmedLogin
    {
      get
      {
        return _ConfirmedLogin;
      }
      set
      {
        __isset.ConfirmedLogin = true;
        this._ConfirmedLogin = value;
      }
    }

    public BanInfo BanInfo
    {
      get
      {
        return _banInfo;
      }
      set
      {
        __isset.banInfo = true;
        this._banInfo = value;
      }
    }

    public InGamePopup InGamePopup
    {
      get
      {
        return _inGamePopup;
      }
      set
      {
        __isset.inGamePopup = true;
        this._inGamePopup = value;
      }
    }

    public Gift Gift
    {
      get
      {
        return _gift;
      }
      set
      {
        __isset.gift = true;
        this._gift = value;
      }
    }


    /// <summary>
    /// Used to collect information about which fields of this instance are set.
    /// </summary>
    public Isset __isset;
    /// <summary>
    /// As a value type, a new instance starts with every flag false. Because __isset is a public
    /// field, a caller can clear a flag to drop an assigned field from Write's output without
    /// changing the stored value.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool AccessToken;
      public bool ServerTimeStamp;
      public bool NickName;
      public bool UUID;
      public bool ConfirmedLogin;
      public bool banInfo;
      public bool inGamePopup;
      public bool gift;
    }

    public LoginServiceResponse() {
    }

    /// <summary>
    /// Only the required fields are set here, so every optional field stays unflagged until its
    /// setter runs.
    /// </summary>
    public LoginServiceResponse(LoginServiceResult LoginResult, bool IsEmailConfirmed) : this() {
      this.LoginResult = LoginResult;
      this.IsEmailConfirmed = IsEmailConfirmed;
    }

    public void Read (TProtocol iprot)
    {
      // These locals track the required fields for this call only. They are not kept in __isset,
      // so an object filled by Read carries no record of which required fields came from the
      // stream.
      bool isset_LoginResult = false;
      bool isset_IsEmailConfirmed = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) {
              // The int read from the wire is cast to the enum without a range check, so a value
              // matching no declared member is still accepted and stored.
              LoginResult = (LoginServiceResult)iprot.ReadI32();
              isset_LoginResult = true;
            } else { 
              // A field whose ID matches but whose wire type does not is discarded. Its property
              // keeps its previous value, and for the two required IDs the local flag stays false,
              // so the checks after the loop throw.
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Bool) {
              IsEmailConfirmed = iprot.ReadBool();
              isset_IsEmailConfirmed = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.String) {
              // Assigning through the property rather than the backing field is what sets
              // __isset.AccessToken, so a value read here is written back out by Write.
              AccessToken = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.I64) {
              ServerTimeStamp = iprot.ReadI64();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.String) {
              NickName = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.String) {
              UUID = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.String) {
              ConfirmedLogin = iprot.ReadString();
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.Struct) {
              // A new instance always replaces any existing one, then parses the nested struct
              // from the current stream position; nothing is merged with an earlier value.
              this.BanInfo = new BanInfo();
              this.BanInfo.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 9:
            if (field.Type == TType.Struct) {
              this.InGamePopup = new InGamePopup();
              this.InGamePopup.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 10:
            if (field.Type == TType.Struct) {
              this.Gift = new Gift();
              this.Gift.Read(iprot);
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            // Unknown IDs are consumed and discarded, so a message carrying extra fields still
            // parses and the stream stays aligned for the next field header.
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The required checks run only after ReadStructEnd, so the whole struct has been consumed
      // before the exception. For example, a message carrying only fields 2 and 3 throws here.
      if (!isset_LoginResult)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_IsEmailConfirmed)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("LoginServiceResponse");
      oprot.WriteStructBegin(struc);
      // One TField is reused for every field. Each block overwrites Name, Type and ID before
      // WriteFieldBegin, so all three must be set in every new block.
      TField field = new TField();
      field.Name = "LoginResult";
      field.Type = TType.I32;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      // The enum goes out as its underlying int, matching the I32 cast back in Read.
      oprot.WriteI32((int)LoginResult);
      oprot.WriteFieldEnd();
      field.Name = "IsEmailConfirmed";
      field.Type = TType.Bool;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteBool(IsEmailConfirmed);
      oprot.WriteFieldEnd();
      if (AccessToken != null && __isset.AccessToken) {
        field.Name = "AccessToken";
        field.Type = TType.String;
        field.ID = 3;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(AccessToken);
        oprot.WriteFieldEnd();
      }
      // ServerTimeStamp is a long with no null state, so only the flag decides; an explicitly set
      // timestamp of 0 is still written.
      if (__isset.ServerTimeStamp) {
        field.Name = "ServerTimeStamp";
        field.Type = TType.I64;
        field.ID = 4;
        oprot.WriteFieldBegin(field);
        oprot.WriteI64(ServerTimeStamp);
        oprot.WriteFieldEnd();
      }
      if (NickName != null && __isset.NickName) {
        field.Name = "NickName";
        field.Type = TType.String;
        field.ID = 5;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(NickName);
        oprot.WriteFieldEnd();
      }
      if (UUID != null && __isset.UUID) {
        field.Name = "UUID";
        field.Type = TType.String;
        field.ID = 6;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(UUID);
        oprot.WriteFieldEnd();
      }
      if (ConfirmedLogin != null && __isset.ConfirmedLogin) {
        field.Name = "ConfirmedLogin";
        field.Type = TType.String;
        field.ID = 7;
        oprot.WriteFieldBegin(field);
        oprot.WriteString(ConfirmedLogin);
        oprot.WriteFieldEnd();
      }
      if (BanInfo != null && __isset.banInfo) {
        field.Name = "banInfo";
        field.Type = TType.Struct;
        field.ID = 8;
        oprot.WriteFieldBegin(field);
        this.BanInfo.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (InGamePopup != null && __isset.inGamePopup) {
        field.Name = "inGamePopup";
        field.Type = TType.Struct;
        field.ID = 9;
        oprot.WriteFieldBegin(field);
        this.InGamePopup.Write(oprot);
        oprot.WriteFieldEnd();
      }
      if (Gift != null && __isset.gift) {
        field.Name = "gift";
        field.Type = TType.Struct;
        field.ID = 10;
        oprot.WriteFieldBegin(field);
        this.Gift.Write(oprot);
        oprot.WriteFieldEnd();
      }
      // The Stop marker is what ends Read's loop on the receiving side; leaving it out would make
      // the reader treat the following bytes as another field header.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// The text follows the same presence rules as Write: required fields always appear, and
    /// optional ones only when flagged and non-null. The first segment appended after the opening
    /// parenthesis starts with a comma separator.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("LoginServiceResponse(");
      __sb.Append(", LoginResult: ");
      __sb.Append(LoginResult);
      __sb.Append(", IsEmailConfirmed: ");
      __sb.Append(IsEmailConfirmed);
      if (AccessToken != null && __isset.AccessToken) {
        __sb.Append(", AccessToken: ");
        __sb.Append(AccessToken);
      }
      if (__isset.ServerTimeStamp) {
        __sb.Append(", ServerTimeStamp: ");
        __sb.Append(ServerTimeStamp);
      }
      if (NickName != null && __isset.NickName) {
        __sb.Append(", NickName: ");
        __sb.Append(NickName);
      }
      if (UUID != null && __isset.UUID) {
        __sb.Append(", UUID: ");
        __sb.Append(UUID);
      }
      if (ConfirmedLogin != null && __isset.ConfirmedLogin) {
        __sb.Append(", ConfirmedLogin: ");
        __sb.Append(ConfirmedLogin);
      }
      if (BanInfo != null && __isset.banInfo) {
        __sb.Append(", BanInfo: ");
        __sb.Append(this.BanInfo== null ? "<null>" : this.BanInfo.ToString());
      }
      if (InGamePopup != null && __isset.inGamePopup) {
        __sb.Append(", InGamePopup: ");
        // Append(object) uses the nested struct's own ToString; the outer condition has already
        // excluded null.
        __sb.Append(this.InGamePopup);
      }
      if (Gift != null && __isset.gift) {
        __sb.Append(", Gift: ");
        __sb.Append(this.Gift== null ? "<null>" : this.Gift.ToString());
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
