/*
 * Holds a bonus request for one player in one championship: a PlayerId struct, a request ID
 * string, the championship ID as raw bytes and a list of BoosterType values. Read dispatches each
 * wire field by ID through the property setters, so every field it decodes is also marked in
 * __isset. Write then sends only the fields that are non-null and flagged, each under the same ID
 * and wire type that Read expects. Both the championship ID and the request ID use the Thrift
 * String type, but the championship ID is read and written as binary.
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
  public partial class ChampionshipBonusRequest : TBase
  {
    private com.cyrevex.dragracing.protocol.common.PlayerId _playerId;
    private string _requestId;
    private byte[] _championshipId;
    private List<BoosterType> _boosters;

    public com.cyrevex.dragracing.protocol.common.PlayerId PlayerId { get { return _playerId; } set { __isset.playerId = true; this._playerId = value; } }
    public string RequestId { get { return _requestId; } set { __isset.requestId = true; this._requestId = value; } }
    /// <summary>
    /// The setter stores the caller's array reference itself, so later changes to that array show
    /// up in what Write sends.
    /// </summary>
    public byte[] ChampionshipId { get { return _championshipId; } set { __isset.championshipId = true; this._championshipId = value; } }
    public List<BoosterType> Boosters { get { return _boosters; } set { __isset.boosters = true; this._boosters = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerId; public bool requestId; public bool championshipId; public bool boosters; }

    public ChampionshipBonusRequest() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) { PlayerId = new com.cyrevex.dragracing.protocol.common.PlayerId(); PlayerId.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { RequestId = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // Thrift tags binary data with the String type, so the check matches String while
            // ReadBinary returns the bytes without text decoding.
            if (field.Type == TType.String) { ChampionshipId = iprot.ReadBinary(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier one, so a repeated field 4 keeps only the last
                // list rather than merging.
                Boosters = new List<BoosterType>();
                TList _list53 = iprot.ReadListBegin();
                // The element count comes from the list header. A zero count leaves Boosters as an
                // empty, non-null list with its flag set.
                for( int _i54 = 0; _i54 < _list53.Count; ++_i54)
                {
                  BoosterType _elem55;
                  // Each element is an I32 cast straight to BoosterType. The cast checks no range,
                  // so a value such as 7 is stored as an unnamed enum value.
                  _elem55 = (BoosterType)iprot.ReadI32();
                  Boosters.Add(_elem55);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // IDs other than 1 to 4 are skipped, and so is a known ID sent with a mismatched type.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipBonusRequest");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (PlayerId != null && __isset.playerId) {
        field.Name = "playerId"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerId.Write(oprot); oprot.WriteFieldEnd();
      }
      // An empty string is non-null and is therefore written; only null or an unset flag drops the
      // field.
      if (RequestId != null && __isset.requestId) {
        field.Name = "requestId"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(RequestId); oprot.WriteFieldEnd();
      }
      if (ChampionshipId != null && __isset.championshipId) {
        field.Name = "championshipId"; field.Type = TType.String; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteBinary(ChampionshipId); oprot.WriteFieldEnd();
      }
      if (Boosters != null && __isset.boosters) {
        field.Name = "boosters"; field.Type = TType.List; field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          // The header carries the element type and Boosters.Count, and the loop must write
          // exactly that many I32 values. For example, three boosters give a header with count 3
          // followed by three integers.
          oprot.WriteListBegin(new TList(TType.I32, Boosters.Count));
          foreach (BoosterType _iter56 in Boosters)
          {
            // Enum values go out as their underlying int, matching the cast back in Read.
            oprot.WriteI32((int)_iter56);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipBonusRequest(");
      bool __first = true;
      if (PlayerId != null && __isset.playerId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerId: "); __sb.Append(PlayerId); }
      if (RequestId != null && __isset.requestId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RequestId: "); __sb.Append(RequestId); }
      if (ChampionshipId != null && __isset.championshipId) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChampionshipId: "); __sb.Append(ChampionshipId); }
      if (Boosters != null && __isset.boosters) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Boosters: "); __sb.Append(Boosters); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
