/*
 * Four optional strings sent together: TempLogin (field 1), Login (2), LoginPassHash (3) and
 * UserName (4). Each setter raises its own __isset flag, and Read assigns a field only when its id
 * arrives with string type. Write and ToString both require the flag and a non-null value, and
 * they handle the fields in id order. Any subset may be sent, since nothing here requires the four
 * to appear together.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.championship
{
  [Serializable]
  public partial class SendLoginToConfirmRequest : TBase
  {
    private string _tempLogin;
    private string _login;
    private string _loginPassHash;
    private string _userName;

    public string TempLogin { get { return _tempLogin; } set { __isset.tempLogin = true; this._tempLogin = value; } }
    public string Login { get { return _login; } set { __isset.login = true; this._login = value; } }
    public string LoginPassHash { get { return _loginPassHash; } set { __isset.loginPassHash = true; this._loginPassHash = value; } }
    public string UserName { get { return _userName; } set { __isset.userName = true; this._userName = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool tempLogin; public bool login; public bool loginPassHash; public bool userName; }

    public SendLoginToConfirmRequest() {
    }

    /// <summary>
    /// Unknown ids and wrong types are skipped. A message carrying only fields 2 and 3 yields Login
    /// and LoginPassHash set, while TempLogin and UserName stay null with false flags.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { TempLogin = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { Login = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { LoginPassHash = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.String) { UserName = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SendLoginToConfirmRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Each field is written on its own. Assigning null raises the flag, but the null check keeps
      // the field off the wire, so the receiver sees it as absent rather than empty.
      if (TempLogin != null && __isset.tempLogin) {
        field.Name = "tempLogin"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(TempLogin); oprot.WriteFieldEnd();
      }
      if (Login != null && __isset.login) {
        field.Name = "login"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(Login); oprot.WriteFieldEnd();
      }
      if (LoginPassHash != null && __isset.loginPassHash) {
        field.Name = "loginPassHash"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteString(LoginPassHash); oprot.WriteFieldEnd();
      }
      if (UserName != null && __isset.userName) {
        field.Name = "userName"; field.Type = TType.String; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteString(UserName); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SendLoginToConfirmRequest(");
      // Separators appear only between printed fields. With only Login and UserName set, the
      // output is "SendLoginToConfirmRequest(Login: a, UserName: b)".
      bool __first = true;
      if (TempLogin != null && __isset.tempLogin) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("TempLogin: "); __sb.Append(TempLogin); }
      if (Login != null && __isset.login) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Login: "); __sb.Append(Login); }
      // LoginPassHash is printed like the other fields, so the text form includes the hash string
      // exactly as it would be sent.
      if (LoginPassHash != null && __isset.loginPassHash) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("LoginPassHash: "); __sb.Append(LoginPassHash); }
      if (UserName != null && __isset.userName) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("UserName: "); __sb.Append(UserName); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
