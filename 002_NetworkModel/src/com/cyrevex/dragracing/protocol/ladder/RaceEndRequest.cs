/*
 * Bundles three values for the wire: a RaceContextSigned struct in field 1, a RaceDetails struct
 * in field 2 and raw bytes for DefeatedOpponentId in field 3. Each property setter raises its
 * __isset flag, and Write sends a field only when that flag is set and the value is non-null, so
 * any subset may be sent. Read passes the two nested structs to their own Read methods on fresh
 * instances and takes field 3 as binary. Fields with the wrong wire type or an unknown id are
 * skipped.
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
  public partial class RaceEndRequest : TBase
  {
    /// <summary>
    /// This is the same type that RacePrepareResponse, RaceStartRequest and RaceStartResponse
    /// carry, so a value received in one of those messages can be assigned here as is.
    /// </summary>
    private RaceContextSigned _raceContextSigned;
    private RaceDetails _raceDetails;
    private byte[] _defeatedOpponentId;

    public RaceContextSigned RaceContextSigned { get { return _raceContextSigned; } set { __isset.raceContextSigned = true; this._raceContextSigned = value; } }
    public RaceDetails RaceDetails { get { return _raceDetails; } set { __isset.raceDetails = true; this._raceDetails = value; } }
    public byte[] DefeatedOpponentId { get { return _defeatedOpponentId; } set { __isset.defeatedOpponentId = true; this._defeatedOpponentId = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool raceContextSigned; public bool raceDetails; public bool defeatedOpponentId; }

    public RaceEndRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The nested Read consumes everything up to that struct's own stop marker, so the
            // outer loop resumes at the next field of this request.
            if (field.Type == TType.Struct) { RaceContextSigned = new RaceContextSigned(); RaceContextSigned.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Struct) { RaceDetails = new RaceDetails(); RaceDetails.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.String) { DefeatedOpponentId = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("RaceEndRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Nested structs are written in place by their own Write, inside this field's begin and end
      // markers.
      if (RaceContextSigned != null && __isset.raceContextSigned) {
        field.Name = "raceContextSigned"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); RaceContextSigned.Write(oprot); oprot.WriteFieldEnd();
      }
      if (RaceDetails != null && __isset.raceDetails) {
        field.Name = "raceDetails"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); RaceDetails.Write(oprot); oprot.WriteFieldEnd();
      }
      if (DefeatedOpponentId != null && __isset.defeatedOpponentId) {
        field.Name = "defeatedOpponentId"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(DefeatedOpponentId); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceEndRequest(");
      bool __first = true;
      if (RaceContextSigned != null && __isset.raceContextSigned) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceContextSigned: "); __sb.Append(RaceContextSigned); }
      if (RaceDetails != null && __isset.raceDetails) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RaceDetails: "); __sb.Append(RaceDetails); }
      // DefeatedOpponentId is a byte array, so only its type name appears here.
      if (DefeatedOpponentId != null && __isset.defeatedOpponentId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("DefeatedOpponentId: "); __sb.Append(DefeatedOpponentId); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
