/*
 * Sends a RaceContextSigned struct in field 1 together with a Replay boolean in field 2. Each
 * setter raises its __isset flag. Write emits the struct only when it is flagged and non-null, and
 * the boolean whenever its flag is set. Read skips fields of the wrong type and unknown ids, so
 * missing values keep whatever the instance held before.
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
  public partial class RaceStartRequest : TBase
  {
    private RaceContextSigned _raceContextSigned;
    private bool _replay;

    public RaceContextSigned RaceContextSigned { get { return _raceContextSigned; } set { __isset.raceContextSigned = true; this._raceContextSigned = value; } }
    /// <summary>
    /// Replay is a value type: a flagged false is sent, while an unflagged one is simply absent.
    /// After Read the two cases cannot be told apart from the property alone, only from
    /// __isset.replay.
    /// </summary>
    public bool Replay { get { return _replay; } set { __isset.replay = true; this._replay = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool raceContextSigned; public bool replay; }

    public RaceStartRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) { RaceContextSigned = new RaceContextSigned(); RaceContextSigned.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Bools travel as their own wire type, so an I32 or any other type under id 2 is
            // skipped rather than converted.
            if (field.Type == TType.Bool) { Replay = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("RaceStartRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (RaceContextSigned != null && __isset.raceContextSigned) {
        field.Name = "raceContextSigned"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); RaceContextSigned.Write(oprot); oprot.WriteFieldEnd();
      }
      // A bool needs no null check, so the flag alone decides.
      if (__isset.replay) {
        field.Name = "replay"; field.Type = TType.Bool; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteBool(Replay); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceStartRequest(");
      bool __first = true;
      if (RaceContextSigned != null && __isset.raceContextSigned) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceContextSigned: "); __sb.Append(RaceContextSigned); }
      if (__isset.replay) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Replay: "); __sb.Append(Replay); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
