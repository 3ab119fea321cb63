/*
 * Wraps a single ChampionshipLeaderboardPlayerInfo under field ID 1. Read creates a fresh entry
 * and lets it decode its own nested fields. Write calls the entry's Write between this field's
 * header and footer. A null or unflagged entry produces a struct that holds only the Stop marker.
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
  public partial class ChampionshipLeaderboardGetPlayerResponse : TBase
  {
    private ChampionshipLeaderboardPlayerInfo _playerInfo;

    public ChampionshipLeaderboardPlayerInfo PlayerInfo { get { return _playerInfo; } set { __isset.playerInfo = true; this._playerInfo = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool playerInfo; }

    public ChampionshipLeaderboardGetPlayerResponse() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The nested Read consumes up to and including the inner struct's own Stop, which
            // leaves the stream at this struct's next field header.
            if (field.Type == TType.Struct) { PlayerInfo = new ChampionshipLeaderboardPlayerInfo(); PlayerInfo.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ChampionshipLeaderboardGetPlayerResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Both checks are needed: the flag shows the field was assigned, and the null test keeps
      // Write from calling into a missing entry.
      if (PlayerInfo != null && __isset.playerInfo) {
        field.Name = "playerInfo"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PlayerInfo.Write(oprot); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ChampionshipLeaderboardGetPlayerResponse(");
      bool __first = true;
      if (PlayerInfo != null && __isset.playerInfo) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlayerInfo: "); __sb.Append(PlayerInfo); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
