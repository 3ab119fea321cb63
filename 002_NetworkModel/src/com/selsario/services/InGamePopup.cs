/*
 * Serializes a popup message made of a header, a body and an Android flag, reading and writing it
 * on a Thrift protocol stream. All three fields are optional and are tracked in __isset by their
 * setters. Read takes only the fields whose wire type matches and throws for none that are
 * missing. Write and ToString emit only the flagged fields.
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
  /// A message to show once after login; Android tells whether it is meant for Android clients.
  /// </summary>
  [Serializable]
  public partial class InGamePopup : TBase
  {
    private string _header;
    private string _body;
    private bool _android;

    public string Header { get { return _header; } set { __isset.header = true; this._header = value; } }
    public string Body { get { return _body; } set { __isset.body = true; this._body = value; } }
    /// <summary>
    /// Setting false raises the flag, so false is written. An unassigned value is omitted, and a
    /// reader of that payload sees the default false.
    /// </summary>
    public bool Android { get { return _android; } set { __isset.android = true; this._android = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool header; public bool body; public bool android; }

    public InGamePopup() {
    }

    /// <summary>
    /// No required checks are made; fields absent from the payload keep the instance's previous
    /// values.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { Header = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { Body = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // Accepted only with the Bool wire type; any other type for id 3 is skipped.
            if (field.Type == TType.Bool) { Android = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("InGamePopup");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Each string needs both the flag and a non-null value; a flagged null header is silently
      // omitted.
      if (Header != null && __isset.header) {
        field.Name = "header"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(Header); oprot.WriteFieldEnd();
      }
      if (Body != null && __isset.body) {
        field.Name = "body"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(Body); oprot.WriteFieldEnd();
      }
      // The bool has no null case, so the flag alone decides whether it is written.
      if (__isset.android) {
        field.Name = "android"; field.Type = TType.Bool; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteBool(Android); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("InGamePopup(");
      bool __first = true;
      // With nothing flagged, the result is just "InGamePopup()".
      if (Header != null && __isset.header) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Header: "); __sb.Append(Header); }
      if (Body != null && __isset.body) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Body: "); __sb.Append(Body); }
      if (__isset.android) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Android: "); __sb.Append(Android); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
