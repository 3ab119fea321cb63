/*
 * Moves a race time in milliseconds and an opaque byte payload as Thrift fields 1 (i32) and 2
 * (binary). Each property setter raises its __isset flag. Write and ToString include the time
 * whenever its flag is set, and the payload only when it is also non-null. Read skips fields of
 * unexpected type and unknown ids, leaving those properties untouched.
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
  /// <summary>
  /// One recorded race: its time and a compact NetworkModel.OnlineOpponentInfo as payload.
  /// </summary>
  [Serializable]
  public partial class RaceDetails : TBase
  {
    /// <summary>
    /// Held as a 32-bit int, so the largest time is 2,147,483,647 ms, about 24.8 days; a run of
    /// 12.345 seconds is stored as 12345.
    /// </summary>
    private int _raceTimeInMillis;
    private byte[] _payload;

    public int RaceTimeInMillis { get { return _raceTimeInMillis; } set { __isset.raceTimeInMillis = true; this._raceTimeInMillis = value; } }
    public byte[] Payload { get { return _payload; } set { __isset.payload = true; this._payload = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool raceTimeInMillis; public bool payload; }

    public RaceDetails() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { RaceTimeInMillis = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // The payload is taken as raw bytes and is never decoded by this class.
            if (field.Type == TType.String) { Payload = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("RaceDetails");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // A time of 0 is still written once assigned, since only the flag is checked.
      if (__isset.raceTimeInMillis) {
        field.Name = "raceTimeInMillis"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RaceTimeInMillis); oprot.WriteFieldEnd();
      }
      if (Payload != null && __isset.payload) {
        field.Name = "payload"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(Payload); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceDetails(");
      bool __first = true;
      if (__isset.raceTimeInMillis) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceTimeInMillis: "); __sb.Append(RaceTimeInMillis); }
      // As with any byte array, the log shows the type name instead of the payload bytes.
      if (Payload != null && __isset.payload) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Payload: "); __sb.Append(Payload); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
