/*
 * Holds a single Player in field 1 for the wire. Assigning Player sets __isset.player, and Write
 * sends the field only when that flag is set and the value is non-null. Read skips field 1 if it
 * arrives with any type but Struct, and it skips every unknown field id.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.ladder
{
  [Serializable]
  public partial class PurchaseAttemptsResponse : TBase
  {
    private Player _player;

    public Player Player { get { return _player; } set { __isset.player = true; this._player = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool player; }

    public PurchaseAttemptsResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A fresh Player is created before reading, so the decoded value never shares state
            // with an object assigned earlier.
            if (field.Type == TType.Struct) { Player = new Player(); Player.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PurchaseAttemptsResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Assigning null still raises the flag, but the null check keeps the field out of the
      // output.
      if (Player != null && __isset.player) {
        field.Name = "player"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); Player.Write(oprot); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PurchaseAttemptsResponse(");
      bool __first = true;
      if (Player != null && __isset.player) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Player: "); __sb.Append(Player); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
