/*
 * Carries one optional user UUID string over a Thrift protocol as field 1. It uses the same
 * set-flag scheme as the confirm request: the setter flags __isset, Read assigns through the
 * setter, and Write and ToString include the value only when it is flagged and non-null.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.store
{
  [Serializable]
  public partial class WebGlStoreGetAllPurchasesRequest : TBase
  {
    private string _userUUID;

    /// <summary>
    /// Setting null still flips the flag, yet the field is then left out of Write and ToString.
    /// </summary>
    public string UserUUID { get { return _userUUID; } set { __isset.userUUID = true; this._userUUID = value; } }

    /// <summary>
    /// Defaults to all false, so an unassigned UserUUID is never serialized.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool userUUID; }

    public WebGlStoreGetAllPurchasesRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A wrong wire type for ID 1 is skipped instead of throwing, and the property stays
            // unset.
            if (field.Type == TType.String) { UserUUID = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unrecognized IDs are consumed and ignored, which keeps the reader in step with the
          // stream.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("WebGlStoreGetAllPurchasesRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (UserUUID != null && __isset.userUUID) {
        field.Name = "userUUID"; field.Type = TType.String; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteString(UserUUID); oprot.WriteFieldEnd();
      }
      // The Stop marker is written unconditionally so that Read's loop terminates.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("WebGlStoreGetAllPurchasesRequest(");
      bool __first = true;
      // With a single field __first never adds a separator; for UUID abc the output is
      // WebGlStoreGetAllPurchasesRequest(UserUUID: abc).
      if (UserUUID != null && __isset.userUUID) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("UserUUID: "); __sb.Append(UserUUID); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
