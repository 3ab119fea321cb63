/*
 * Carries a store reply that has no fields of its own. Write emits only an empty struct. Read
 * takes in whatever fields arrive and discards them, so a payload a peer adds is skipped rather
 * than causing an error.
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
  public partial class WebGlStoreGetAllPurchasesResponse : TBase
  {

    public WebGlStoreGetAllPurchasesResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Every field is skipped by its wire type until the Stop marker, so the loop always ends
      // with nothing stored.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("WebGlStoreGetAllPurchasesResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("WebGlStoreGetAllPurchasesResponse(");
      bool __first = true;
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
