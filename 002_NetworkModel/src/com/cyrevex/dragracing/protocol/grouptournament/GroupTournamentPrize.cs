/*
 * Describes a prize as five integer amounts: common money, premium money, iron crates, platinum
 * crates and real money, each optional on the wire. GroupTournamentGroupsSettings nests it as its
 * enterPrize field and calls this Read and Write partway through its own stream. Because of that,
 * Read must consume everything up to and including its own Stop marker and ReadStructEnd. Presence
 * rests on the __isset flags alone, so an unset amount is absent from the wire rather than zero.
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
  public partial class GroupTournamentPrize : TBase
  {
    private int _commonMoney;
    private int _premiumMoney;
    private int _ironCrates;
    private int _platinumCrates;
    private int _realMoney;

    /// <summary>
    /// A prize with only CommonMoney = 500 set is written as one I32 field with id 1, followed by
    /// Stop.
    /// </summary>
    public int CommonMoney { get { return _commonMoney; } set { __isset.commonMoney = true; this._commonMoney = value; } }
    public int PremiumMoney { get { return _premiumMoney; } set { __isset.premiumMoney = true; this._premiumMoney = value; } }
    public int IronCrates { get { return _ironCrates; } set { __isset.ironCrates = true; this._ironCrates = value; } }
    public int PlatinumCrates { get { return _platinumCrates; } set { __isset.platinumCrates = true; this._platinumCrates = value; } }
    public int RealMoney { get { return _realMoney; } set { __isset.realMoney = true; this._realMoney = value; } }

    /// <summary>
    /// A reader can tell a zero amount from an absent one only through these flags, since every
    /// amount defaults to 0.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool commonMoney; public bool premiumMoney; public bool ironCrates; public bool platinumCrates; public bool realMoney; }

    public GroupTournamentPrize() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // The Stop marker that ends this loop belongs to the prize. Reading it here returns control
      // to the parent struct's Read at its next field.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Each amount is accepted only as I32. A field with the right id but another type is
            // skipped, and that amount keeps its prior value and flag.
            if (field.Type == TType.I32) { CommonMoney = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { PremiumMoney = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { IronCrates = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { PlatinumCrates = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { RealMoney = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unrecognised ids are skipped, so a prize with extra fields still leaves the parent
          // stream aligned.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("GroupTournamentPrize");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Fields are written in id order 1 to 5, but Read accepts them in any order.
      if (__isset.commonMoney) {
        field.Name = "commonMoney"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(CommonMoney); oprot.WriteFieldEnd();
      }
      if (__isset.premiumMoney) {
        field.Name = "premiumMoney"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(PremiumMoney); oprot.WriteFieldEnd();
      }
      if (__isset.ironCrates) {
        field.Name = "ironCrates"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(IronCrates); oprot.WriteFieldEnd();
      }
      if (__isset.platinumCrates) {
        field.Name = "platinumCrates"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(PlatinumCrates); oprot.WriteFieldEnd();
      }
      if (__isset.realMoney) {
        field.Name = "realMoney"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(RealMoney); oprot.WriteFieldEnd();
      }
      // The Stop marker ends this prize's field list. Without it, the enclosing reader would keep
      // reading the parent's fields into this prize.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentPrize(");
      bool __first = true;
      if (__isset.commonMoney) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CommonMoney: "); __sb.Append(CommonMoney); }
      if (__isset.premiumMoney) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PremiumMoney: "); __sb.Append(PremiumMoney); }
      if (__isset.ironCrates) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("IronCrates: "); __sb.Append(IronCrates); }
      if (__isset.platinumCrates) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PlatinumCrates: "); __sb.Append(PlatinumCrates); }
      // With CommonMoney = 500 and RealMoney = 5 set, the text is
      // GroupTournamentPrize(CommonMoney: 500, RealMoney: 5).
      if (__isset.realMoney) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("RealMoney: "); __sb.Append(RealMoney); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
