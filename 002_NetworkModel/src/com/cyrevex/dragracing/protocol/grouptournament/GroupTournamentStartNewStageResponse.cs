/*
 * Empty Thrift struct used as a reply shape. Read consumes and discards every field up to the Stop
 * marker, Write emits only the Stop marker, and ToString always yields the type name followed by
 * empty parentheses.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.grouptournament
{
  [Serializable]
  public partial class GroupTournamentStartNewStageResponse : TBase
  {

    public GroupTournamentStartNewStageResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          // Every field is skipped whatever its id, so content the peer sends is dropped instead
          // of causing a failure.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentStartNewStageResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentStartNewStageResponse(");
      bool __first = true;
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
