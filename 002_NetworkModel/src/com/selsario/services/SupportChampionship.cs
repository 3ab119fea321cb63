/*
 * Struct with a required byte-array ChampionshipId in field 1 and an optional int
 * ChampionshipNumber in field 2. Read must find the id or it throws INVALID_DATA after consuming
 * the struct. The number carries an __isset flag set by its setter, so Write and ToString include
 * it once it has been assigned, even when the value assigned is 0.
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
  [Serializable]
  public partial class SupportChampionship : TBase
  {
    private int _championshipNumber;

    public byte[] ChampionshipId { get; set; }
    /// <summary>
    /// An int cannot be null, so the flag is what tells an assigned 0 apart from a number that was
    /// never set.
    /// </summary>
    public int ChampionshipNumber { get { return _championshipNumber; } set { __isset.championshipNumber = true; this._championshipNumber = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool championshipNumber; }

    public SupportChampionship() {
    }

    /// <summary>
    /// Sets only the required field. ChampionshipNumber stays unflagged and is left out of Write.
    /// </summary>
    public SupportChampionship(byte[] championshipId) : this() {
      this.ChampionshipId = championshipId;
    }

    public void Read (TProtocol iprot)
    {
      bool isset_championshipId = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { ChampionshipId = iprot.ReadBinary(); isset_championshipId = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            // Assigning through the property flags the number, so a struct that is read and then
            // written sends it back.
            if (field.Type == TType.I32) { ChampionshipNumber = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The check comes after ReadStructEnd, so a struct missing its id is still fully consumed
      // before the exception.
      if (!isset_championshipId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SupportChampionship");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "championshipId"; field.Type = TType.String; field.ID = 1;
      // Always written, with no null check, so ChampionshipId must be assigned before Write.
      oprot.WriteFieldBegin(field); oprot.WriteBinary(ChampionshipId); oprot.WriteFieldEnd();
      if (__isset.championshipNumber) {
        field.Name = "championshipNumber"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(ChampionshipNumber); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SupportChampionship(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChampionshipId: "); __sb.Append(ChampionshipId);
      if (__isset.championshipNumber) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ChampionshipNumber: "); __sb.Append(ChampionshipNumber); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
