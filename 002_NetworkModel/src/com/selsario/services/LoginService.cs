/*
 * Client side of several remote account and ping calls over Thrift. Each public call on Client
 * builds the matching _args struct, writes it as a Call message on the output protocol and
 * flushes. It then reads one reply from the input protocol into the matching _result struct. A
 * reply is either a TApplicationException, which is rethrown, or a result struct whose field 0
 * holds the return value; if field 0 is missing the client throws MissingResult. Calls on one
 * Client must not overlap, since each recv_ simply reads the next message on the stream.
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
  /// Login service: raw TCP with the binary protocol; the session stays on the connection.
  /// </summary>
  public partial class LoginService {
    /// <summary>
    /// Keeps no per-call state beyond seqid_, so every send_ must be followed by its own recv_
    /// before the next call starts.
    /// </summary>
    public class Client : IDisposable {
      /// <summary>
      /// In the single-protocol form, input and output are the same object. Dispose detects this
      /// and disposes that object only once.
      /// </summary>
      public Client(TProtocol prot) : this(prot, prot)
      {
      }

      /// <summary>
      /// Protocols are stored as given, with no null check, so a null protocol fails at the first
      /// send_ or recv_ that uses it.
      /// </summary>
      public Client(TProtocol iprot, TProtocol oprot)
      {
        iprot_ = iprot;
        oprot_ = oprot;
      }

      protected TProtocol iprot_;
      protected TProtocol oprot_;
      /// <summary>
      /// Written as the sequence id of every outgoing call. The recv_ methods never compare the
      /// reply's id with it.
      /// </summary>
      protected int seqid_;

      public TProtocol InputProtocol { get { return iprot_; } }
      public TProtocol OutputProtocol { get { return oprot_; } }

      private bool _IsDisposed;

      public void Dispose()
      {
        Dispose(true);
      }

      /// <summary>
      /// The body runs once; later calls find _IsDisposed already set. The output protocol is
      /// disposed only when it is a different object from the input one.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
        if (!_IsDisposed) {
          if (disposing) {
            if (iprot_ != null) iprot_.Dispose();
            if (oprot_ != null && oprot_ != iprot_) oprot_.Dispose();
          }
        }
        _IsDisposed = true;
      }

      /// <summary>
      /// Blocking round trip on this client's stream. Server exceptions and the missing-result case
      /// propagate out of recv_Login unchanged.
      /// </summary>
      public LoginServiceResponse Login(string userName, string passwordHash, long clientVersion)
      {
        send_Login(userName, passwordHash, clientVersion);
        return recv_Login();
      }

      /// <summary>
      /// All three arguments go through setters, so every isset flag is raised. Even so, a null
      /// userName or passwordHash is left out by Login_args.Write.
      /// </summary>
      public void send_Login(string userName, string passwordHash, long clientVersion)
      {
        oprot_.WriteMessageBegin(new TMessage("Login", TMessageType.Call, seqid_));
        Login_args args = new Login_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        args.ClientVersion = clientVersion;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        // On a buffered transport the message sits in the buffer until flushed, so without this
        // the following recv_Login could block waiting for a reply to an unsent request.
        oprot_.Transport.Flush();
      }

      public LoginServiceResponse recv_Login()
      {
        // Blocks until the reply header arrives. Only its Type is examined; its name and sequence
        // id are not compared with the request.
        TMessage msg = iprot_.ReadMessageBegin();
        // An Exception-type reply is decoded and its message closed before rethrowing, so the next
        // call starts at a message boundary.
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Login_result result = new Login_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Field 0 present means the server returned a value. A reply holding only the stop marker,
        // for example, ends in MissingResult instead.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Login failed: unknown result");
      }

      /// <summary>
      /// Same round trip as Login, plus a nickName argument sent as field 4.
      /// </summary>
      public LoginServiceResponse Registration(string userName, string passwordHash, long clientVersion, string nickName)
      {
        send_Registration(userName, passwordHash, clientVersion, nickName);
        return recv_Registration();
      }

      public void send_Registration(string userName, string passwordHash, long clientVersion, string nickName)
      {
        oprot_.WriteMessageBegin(new TMessage("Registration", TMessageType.Call, seqid_));
        Registration_args args = new Registration_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        args.ClientVersion = clientVersion;
        // A null nickName is omitted by Registration_args.Write, so the server would then receive
        // only fields 1 to 3.
        args.NickName = nickName;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Reads into Registration_result, whose field 0 is the same LoginServiceResponse type that
      /// Login returns.
      /// </summary>
      public LoginServiceResponse recv_Registration()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        Registration_result result = new Registration_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // Returns the nested response as read, without looking at its contents; judging success is
        // left to the caller.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "Registration failed: unknown result");
      }

      /// <summary>
      /// Sends only a user name and a password hash; unlike Login, no client version goes out.
      /// </summary>
      public LoginServiceResponse ReserveUserName(string userName, string passwordHash)
      {
        send_ReserveUserName(userName, passwordHash);
        return recv_ReserveUserName();
      }

      public void send_ReserveUserName(string userName, string passwordHash)
      {
        // The message name is the only thing on the wire that tells this request apart from
        // ReleaseUserName, since both carry the same two fields.
        oprot_.WriteMessageBegin(new TMessage("ReserveUserName", TMessageType.Call, seqid_));
        ReserveUserName_args args = new ReserveUserName_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Decodes the reply in the same order as the other recv_ methods: header, optional
      /// exception, result struct, message end.
      /// </summary>
      public LoginServiceResponse recv_ReserveUserName()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ReserveUserName_result result = new ReserveUserName_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ReserveUserName failed: unknown result");
      }

      /// <summary>
      /// Same argument shape as ReserveUserName; the two differ on the wire only in the message and
      /// struct names.
      /// </summary>
      public LoginServiceResponse ReleaseUserName(string userName, string passwordHash)
      {
        send_ReleaseUserName(userName, passwordHash);
        return recv_ReleaseUserName();
      }

      public void send_ReleaseUserName(string userName, string passwordHash)
      {
        oprot_.WriteMessageBegin(new TMessage("ReleaseUserName", TMessageType.Call, seqid_));
        ReleaseUserName_args args = new ReleaseUserName_args();
        args.UserName = userName;
        args.PasswordHash = passwordHash;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Like every recv_ here, this must run right after its own send_; calling it after a
      /// different send_ would decode that call's reply into the wrong struct.
      /// </summary>
      public LoginServiceResponse recv_ReleaseUserName()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ReleaseUserName_result result = new ReleaseUserName_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ReleaseUserName failed: unknown result");
      }

      /// <summary>
      /// Takes five strings, sent as fields 1 to 5 in parameter order. Any one that is null is left
      /// out of the request instead of being sent empty.
      /// </summary>
      public LoginServiceResponse ChangeUserNameOrPassword(string newUserName, string newPasswordHash, string lastPasswordHash, string nickName, string accessToken)
      {
        send_ChangeUserNameOrPassword(newUserName, newPasswordHash, lastPasswordHash, nickName, accessToken);
        return recv_ChangeUserNameOrPassword();
      }

      public void send_ChangeUserNameOrPassword(string newUserName, string newPasswordHash, string lastPasswordHash, string nickName, string accessToken)
      {
        // The argument order in this method matches the field ids, which the server uses to tell
        // the strings apart. Swapping two string parameters would still compile and would send
        // them under the wrong ids.
        oprot_.WriteMessageBegin(new TMessage("ChangeUserNameOrPassword", TMessageType.Call, seqid_));
        ChangeUserNameOrPassword_args args = new ChangeUserNameOrPassword_args();
        args.NewUserName = newUserName;
        args.NewPasswordHash = newPasswordHash;
        args.LastPasswordHash = lastPasswordHash;
        args.NickName = nickName;
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      /// <summary>
      /// Returns the same LoginServiceResponse type as the login and registration calls.
      /// </summary>
      public LoginServiceResponse recv_ChangeUserNameOrPassword()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        ChangeUserNameOrPassword_result result = new ChangeUserNameOrPassword_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "ChangeUserNameOrPassword failed: unknown result");
      }

      /// <summary>
      /// Takes no arguments; the request carries an empty struct, and the reply carries a
      /// PingResponse.
      /// </summary>
      public PingResponse PingV2()
      {
        send_PingV2();
        return recv_PingV2();
      }

      public void send_PingV2()
      {
        oprot_.WriteMessageBegin(new TMessage("PingV2", TMessageType.Call, seqid_));
        PingV2_args args = new PingV2_args();
        // Even with no fields, the struct is written with a stop marker, so the message body keeps
        // the same form as every other call.
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public PingResponse recv_PingV2()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PingV2_result result = new PingV2_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PingV2 failed: unknown result");
      }

      /// <summary>
      /// Returns a plain bool. A false from the server is a real answer and is distinct from a
      /// missing result, which throws.
      /// </summary>
      public bool PingHTTP(string accessToken)
      {
        send_PingHTTP(accessToken);
        return recv_PingHTTP();
      }

      /// <summary>
      /// The access token is the only argument. A null token is omitted, so the request body is
      /// then just the stop marker.
      /// </summary>
      public void send_PingHTTP(string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("PingHTTP", TMessageType.Call, seqid_));
        PingHTTP_args args = new PingHTTP_args();
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public bool recv_PingHTTP()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PingHTTP_result result = new PingHTTP_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        // __isset.success, not the bool value, decides between returning and throwing: a reply
        // whose field 0 is false returns false.
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PingHTTP failed: unknown result");
      }

      /// <summary>
      /// Same request as PingHTTP, but the reply is a PingResponse struct instead of a bool.
      /// </summary>
      public PingResponse PingHTTPV2(string accessToken)
      {
        send_PingHTTPV2(accessToken);
        return recv_PingHTTPV2();
      }

      public void send_PingHTTPV2(string accessToken)
      {
        oprot_.WriteMessageBegin(new TMessage("PingHTTPV2", TMessageType.Call, seqid_));
        PingHTTPV2_args args = new PingHTTPV2_args();
        args.AccessToken = accessToken;
        args.Write(oprot_);
        oprot_.WriteMessageEnd();
        oprot_.Transport.Flush();
      }

      public PingResponse recv_PingHTTPV2()
      {
        TMessage msg = iprot_.ReadMessageBegin();
        if (msg.Type == TMessageType.Exception) {
          TApplicationException x = TApplicationException.Read(iprot_);
          iprot_.ReadMessageEnd();
          throw x;
        }
        PingHTTPV2_result result = new PingHTTPV2_result();
        result.Read(iprot_);
        iprot_.ReadMessageEnd();
        if (result.__isset.success) {
          return result.Success;
        }
        throw new TApplicationException(TApplicationException.ExceptionType.MissingResult, "PingHTTPV2 failed: unknown result");
      }
    }

    [Serializable]
    public partial class Login_args : TBase
    {
      /// <summary>
      /// Fields 1 and 2 are strings and field 3 is an i64. Ids, not position, identify them on the
      /// wire, so they may arrive in any order.
      /// </summary>
      private string _userName;
      private string _passwordHash;
      private long _clientVersion;

      /// <summary>
      /// Each setter raises its isset flag, including when it assigns null.
      /// </summary>
      public string UserName { get { return _userName; } set { __isset.userName = true; this._userName = value; } }
      public string PasswordHash { get { return _passwordHash; } set { __isset.passwordHash = true; this._passwordHash = value; } }
      public long ClientVersion { get { return _clientVersion; } set { __isset.clientVersion = true; this._clientVersion = value; } }

      /// <summary>
      /// Isset records which fields were assigned or read. A field that arrives with the wrong type
      /// is skipped and its flag stays false.
      /// </summary>
      public Isset __isset;
      [Serializable]
      public struct Isset { public bool userName; public bool passwordHash; public bool clientVersion; }
      /// <summary>
      /// Loops until the stop marker. Unknown ids are skipped with TProtocolUtil.Skip, which also
      /// consumes nested containers, so the stream stays aligned.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) { UserName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.String) { PasswordHash = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 3:
              // The version must arrive as an i64. If it came as an i32, for example, it would be
              // skipped, leaving ClientVersion 0 with its flag unset.
              if (field.Type == TType.I64) { ClientVersion = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("Login_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (UserName != null && __isset.userName) {
          field.Name = "userName"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(UserName); oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash"; field.Type = TType.String; field.ID = 2;
          oprot.WriteFieldBegin(field); oprot.WriteString(PasswordHash); oprot.WriteFieldEnd();
        }
        // A long cannot be null, so the only guard is the flag: once set, the version is always
        // written, even when it is 0.
        if (__isset.clientVersion) {
          field.Name = "clientVersion"; field.Type = TType.I64; field.ID = 3;
          oprot.WriteFieldBegin(field); oprot.WriteI64(ClientVersion); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class Login_result : TBase
    {
      /// <summary>
      /// Holds the reply value in field 0, the slot that recv_Login checks.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A new LoginServiceResponse reads its own fields from the same stream, which moves
              // the stream past the nested struct before ReadFieldEnd.
              if (field.Type == TType.Struct) { Success = new LoginServiceResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("Login_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Write mirrors Read. When Success is unset or null, it emits nothing but the stop marker.
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class Registration_args : TBase
    {
      /// <summary>
      /// Same first three fields as Login_args, plus nickName as string field 4.
      /// </summary>
      private string _userName;
      private string _passwordHash;
      private long _clientVersion;
      private string _nickName;

      public string UserName { get { return _userName; } set { __isset.userName = true; this._userName = value; } }
      public string PasswordHash { get { return _passwordHash; } set { __isset.passwordHash = true; this._passwordHash = value; } }
      public long ClientVersion { get { return _clientVersion; } set { __isset.clientVersion = true; this._clientVersion = value; } }
      public string NickName { get { return _nickName; } set { __isset.nickName = true; this._nickName = value; } }

      public Isset __isset;
      /// <summary>
      /// One flag per field. Read and the setters raise them, and Write consults them together with
      /// the null checks.
      /// </summary>
      [Serializable]
      public struct Isset { public bool userName; public bool passwordHash; public bool clientVersion; public bool nickName; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) { UserName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.String) { PasswordHash = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 3:
              if (field.Type == TType.I64) { ClientVersion = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 4:
              // A nickName sent with a non-string type is skipped, so NickName stays null and
              // unset.
              if (field.Type == TType.String) { NickName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("Registration_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (UserName != null && __isset.userName) {
          field.Name = "userName"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(UserName); oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash"; field.Type = TType.String; field.ID = 2;
          oprot.WriteFieldBegin(field); oprot.WriteString(PasswordHash); oprot.WriteFieldEnd();
        }
        if (__isset.clientVersion) {
          field.Name = "clientVersion"; field.Type = TType.I64; field.ID = 3;
          oprot.WriteFieldBegin(field); oprot.WriteI64(ClientVersion); oprot.WriteFieldEnd();
        }
        // Strings need both the null check and the flag, because assigning null still raises the
        // flag. For example, NickName = null yields a struct holding only fields 1 to 3.
        if (NickName != null && __isset.nickName) {
          field.Name = "nickName"; field.Type = TType.String; field.ID = 4;
          oprot.WriteFieldBegin(field); oprot.WriteString(NickName); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class Registration_result : TBase
    {
      /// <summary>
      /// The result of Registration, carrying a LoginServiceResponse in field 0.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A struct-typed field 0 is the only accepted form; any other type in that slot is
              // skipped, leaving __isset.success false.
              if (field.Type == TType.Struct) { Success = new LoginServiceResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("Registration_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class ReserveUserName_args : TBase
    {
      /// <summary>
      /// Two string fields, ids 1 and 2, used by ReserveUserName.
      /// </summary>
      private string _userName;
      private string _passwordHash;

      public string UserName { get { return _userName; } set { __isset.userName = true; this._userName = value; } }
      public string PasswordHash { get { return _passwordHash; } set { __isset.passwordHash = true; this._passwordHash = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool userName; public bool passwordHash; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // A field 1 that is not a string is skipped, so UserName keeps its previous value,
              // null on a fresh instance.
              if (field.Type == TType.String) { UserName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.String) { PasswordHash = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("ReserveUserName_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Each field is written only when it is both assigned and not null; an instance with
        // neither set writes an empty struct.
        if (UserName != null && __isset.userName) {
          field.Name = "userName"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(UserName); oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash"; field.Type = TType.String; field.ID = 2;
          oprot.WriteFieldBegin(field); oprot.WriteString(PasswordHash); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class ReserveUserName_result : TBase
    {
      /// <summary>
      /// Reply holder for ReserveUserName, with the same single struct field 0 as the other login
      /// replies.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // The nested struct's own Read decides what a valid LoginServiceResponse needs; any
              // exception it throws passes out of this Read.
              if (field.Type == TType.Struct) { Success = new LoginServiceResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("ReserveUserName_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class ReleaseUserName_args : TBase
    {
      /// <summary>
      /// Same two string fields as ReserveUserName_args; only the struct name differs.
      /// </summary>
      private string _userName;
      private string _passwordHash;

      public string UserName { get { return _userName; } set { __isset.userName = true; this._userName = value; } }
      public string PasswordHash { get { return _passwordHash; } set { __isset.passwordHash = true; this._passwordHash = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool userName; public bool passwordHash; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) { UserName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              // The password hash is read from field 2 and only when it is a string; other types
              // are dropped by Skip.
              if (field.Type == TType.String) { PasswordHash = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("ReleaseUserName_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Fields are written in id order 1 then 2; readers look at ids, so the order matters only
        // for matching the declared layout.
        if (UserName != null && __isset.userName) {
          field.Name = "userName"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(UserName); oprot.WriteFieldEnd();
        }
        if (PasswordHash != null && __isset.passwordHash) {
          field.Name = "passwordHash"; field.Type = TType.String; field.ID = 2;
          oprot.WriteFieldBegin(field); oprot.WriteString(PasswordHash); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class ReleaseUserName_result : TBase
    {
      /// <summary>
      /// Reply holder for ReleaseUserName; field 0 carries the LoginServiceResponse.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Duplicate field 0 entries would each replace Success with a fresh object, so the
              // last one read wins.
              if (field.Type == TType.Struct) { Success = new LoginServiceResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("ReleaseUserName_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class ChangeUserNameOrPassword_args : TBase
    {
      /// <summary>
      /// Five string fields with ids 1 to 5: new user name, new password hash, last password hash,
      /// nick name and access token.
      /// </summary>
      private string _newUserName;
      private string _newPasswordHash;
      private string _lastPasswordHash;
      private string _nickName;
      private string _accessToken;

      public string NewUserName { get { return _newUserName; } set { __isset.newUserName = true; this._newUserName = value; } }
      public string NewPasswordHash { get { return _newPasswordHash; } set { __isset.newPasswordHash = true; this._newPasswordHash = value; } }
      public string LastPasswordHash { get { return _lastPasswordHash; } set { __isset.lastPasswordHash = true; this._lastPasswordHash = value; } }
      public string NickName { get { return _nickName; } set { __isset.nickName = true; this._nickName = value; } }
      public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }

      public Isset __isset;
      /// <summary>
      /// One flag per string. Each flag turns true on assignment or read, even when the value is
      /// null.
      /// </summary>
      [Serializable]
      public struct Isset { public bool newUserName; public bool newPasswordHash; public bool lastPasswordHash; public bool nickName; public bool accessToken; }
      /// <summary>
      /// Reads the five strings by id. If an id repeats, the later value overwrites the earlier
      /// one.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) { NewUserName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 2:
              if (field.Type == TType.String) { NewPasswordHash = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 3:
              if (field.Type == TType.String) { LastPasswordHash = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 4:
              if (field.Type == TType.String) { NickName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            case 5:
              // The access token is field 5 here, unlike the ping and jackpot requests, where it
              // is field 1.
              if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("ChangeUserNameOrPassword_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // Each string is written only when set and not null. For example, a null NickName with the
        // others filled sends ids 1, 2, 3 and 5.
        if (NewUserName != null && __isset.newUserName) {
          field.Name = "newUserName"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(NewUserName); oprot.WriteFieldEnd();
        }
        if (NewPasswordHash != null && __isset.newPasswordHash) {
          field.Name = "newPasswordHash"; field.Type = TType.String; field.ID = 2;
          oprot.WriteFieldBegin(field); oprot.WriteString(NewPasswordHash); oprot.WriteFieldEnd();
        }
        if (LastPasswordHash != null && __isset.lastPasswordHash) {
          field.Name = "lastPasswordHash"; field.Type = TType.String; field.ID = 3;
          oprot.WriteFieldBegin(field); oprot.WriteString(LastPasswordHash); oprot.WriteFieldEnd();
        }
        if (NickName != null && __isset.nickName) {
          field.Name = "nickName"; field.Type = TType.String; field.ID = 4;
          oprot.WriteFieldBegin(field); oprot.WriteString(NickName); oprot.WriteFieldEnd();
        }
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken"; field.Type = TType.String; field.ID = 5;
          oprot.WriteFieldBegin(field); oprot.WriteString(AccessToken); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class ChangeUserNameOrPassword_result : TBase
    {
      /// <summary>
      /// Reply holder for ChangeUserNameOrPassword, read by recv_ChangeUserNameOrPassword.
      /// </summary>
      private LoginServiceResponse _success;

      public LoginServiceResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // A fresh LoginServiceResponse is created for each field 0, then filled from the
              // stream.
              if (field.Type == TType.Struct) { Success = new LoginServiceResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("ChangeUserNameOrPassword_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PingV2_args : TBase
    {
      /// <summary>
      /// Empty argument struct for PingV2. Read consumes and discards whatever fields arrive.
      /// </summary>
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            // Every id falls to the default branch, so any incoming field is skipped and the loop
            // ends at the stop marker.
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PingV2_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The body is only the stop marker. It is still needed to end the struct.
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PingV2_result : TBase
    {
      /// <summary>
      /// Reply holder for PingV2; field 0 carries a PingResponse struct.
      /// </summary>
      private PingResponse _success;

      public PingResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // PingResponse reads itself from the same stream. If field 0 is not a struct, it is
              // skipped and Success stays null.
              if (field.Type == TType.Struct) { Success = new PingResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PingV2_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PingHTTP_args : TBase
    {
      /// <summary>
      /// Single string field 1 holding the access token for PingHTTP.
      /// </summary>
      private string _accessToken;

      public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool accessToken; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PingHTTP_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // A null token is left out, so Write then emits an empty struct with only the stop marker.
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(AccessToken); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PingHTTP_result : TBase
    {
      /// <summary>
      /// Reply holder whose field 0 is a bool, not a struct.
      /// </summary>
      private bool _success;

      public bool Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Only a Bool-typed field 0 sets Success. Because the flag, not the value, is
              // checked later, a false read here still counts as a result.
              if (field.Type == TType.Bool) { Success = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PingHTTP_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The bool has no null case, so the flag alone decides. For example, Success = false is
        // written as field 0 false, not omitted.
        if (__isset.success) {
          field.Name = "success"; field.Type = TType.Bool; field.ID = 0;
          oprot.WriteFieldBegin(field); oprot.WriteBool(Success); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PingHTTPV2_args : TBase
    {
      /// <summary>
      /// Same single access-token field as PingHTTP_args; only the struct name differs.
      /// </summary>
      private string _accessToken;

      public string AccessToken { get { return _accessToken; } set { __isset.accessToken = true; this._accessToken = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool accessToken; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 1:
              // A non-string field 1 is skipped, leaving AccessToken null and __isset.accessToken
              // false.
              if (field.Type == TType.String) { AccessToken = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PingHTTPV2_args");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        if (AccessToken != null && __isset.accessToken) {
          field.Name = "accessToken"; field.Type = TType.String; field.ID = 1;
          oprot.WriteFieldBegin(field); oprot.WriteString(AccessToken); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }

    [Serializable]
    public partial class PingHTTPV2_result : TBase
    {
      /// <summary>
      /// Reply holder for PingHTTPV2; field 0 carries a PingResponse.
      /// </summary>
      private PingResponse _success;

      public PingResponse Success { get { return _success; } set { __isset.success = true; this._success = value; } }

      public Isset __isset;
      [Serializable]
      public struct Isset { public bool success; }
      public void Read (TProtocol iprot)
      {
        iprot.ReadStructBegin();
        for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
        {
          switch (field.ID)
          {
            case 0:
              // Each struct-typed field 0 replaces Success with a newly read PingResponse.
              if (field.Type == TType.Struct) { Success = new PingResponse(); Success.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
              break;
            default: TProtocolUtil.Skip(iprot, field.Type); break;
          }
          iprot.ReadFieldEnd();
        }
        iprot.ReadStructEnd();
      }

      public void Write(TProtocol oprot) {
        TStruct struc = new TStruct("PingHTTPV2_result");
        oprot.WriteStructBegin(struc);
        TField field = new TField();
        // The null check covers Success being assigned null, which raises the flag yet leaves
        // nothing to write.
        if (Success != null && __isset.success) {
          field.Name = "success"; field.Type = TType.Struct; field.ID = 0;
          oprot.WriteFieldBegin(field); Success.Write(oprot); oprot.WriteFieldEnd();
        }
        oprot.WriteFieldStop();
        oprot.WriteStructEnd();
      }
    }
  }
}
