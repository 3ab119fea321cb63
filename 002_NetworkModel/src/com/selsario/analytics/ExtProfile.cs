/*
 * An extended player profile that aggregates a BalanceInfo, a log of BalanceDelta entries, premium
 * and common spend lists, and premium and common CurrencyTotals. Read, Write and ToString hand
 * each nested struct to that struct's own method on the same protocol. The constructor fills five
 * members through their setters, so they are already flagged. A default ExtProfile therefore
 * writes an empty balance struct, two empty lists and two empty totals. BalanceLog starts null and
 * unflagged and is left out until assigned.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.selsario.analytics
{
  [Serializable]
  public partial class ExtProfile : TBase
  {
    /// <summary>
    /// Backing fields; reference members may be null even when flagged, so Write and ToString test
    /// both conditions.
    /// </summary>
    private BalanceInfo _balanceInfo;
    private List<BalanceDelta> _balanceLog;
    private List<SpendInfo> _spend_premium;
    private List<SpendInfo> _spend_common;
    private CurrencyTotal _total_premium;
    private CurrencyTotal _total_common;

    /// <summary>
    /// Each setter raises its flag, including when assigning null.
    /// </summary>
    public BalanceInfo BalanceInfo { get { return _balanceInfo; } set { __isset.balanceInfo = true; this._balanceInfo = value; } }
    public List<BalanceDelta> BalanceLog { get { return _balanceLog; } set { __isset.balanceLog = true; this._balanceLog = value; } }
    public List<SpendInfo> Spend_premium { get { return _spend_premium; } set { __isset.spend_premium = true; this._spend_premium = value; } }
    public List<SpendInfo> Spend_common { get { return _spend_common; } set { __isset.spend_common = true; this._spend_common = value; } }
    public CurrencyTotal Total_premium { get { return _total_premium; } set { __isset.total_premium = true; this._total_premium = value; } }
    public CurrencyTotal Total_common { get { return _total_common; } set { __isset.total_common = true; this._total_common = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool balanceInfo; public bool balanceLog; public bool spend_premium; public bool spend_common; public bool total_premium; public bool total_common; }

    /// <summary>
    /// Using the setters rather than the fields means these defaults count as set. BalanceLog is
    /// deliberately not initialised and remains omitted from output.
    /// </summary>
    public ExtProfile() {
      this.BalanceInfo = new BalanceInfo();
      this.Spend_premium = new List<SpendInfo>();
      this.Spend_common = new List<SpendInfo>();
      this.Total_premium = new CurrencyTotal();
      this.Total_common = new CurrencyTotal();
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A new BalanceInfo replaces the constructor default, and its own Read consumes the
            // nested struct up to its Stop marker. If field 1 is absent, the default instance
            // stays.
            if (field.Type == TType.Struct) { BalanceInfo = new BalanceInfo(); BalanceInfo.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // The list header supplies the element count, and each element parses itself from
                // the stream in order. The header's element type is not checked against Struct.
                BalanceLog = new List<BalanceDelta>();
                TList _list21 = iprot.ReadListBegin();
                for( int _i22 = 0; _i22 < _list21.Count; ++_i22)
                {
                  BalanceDelta _elem23;
                  _elem23 = new BalanceDelta();
                  _elem23.Read(iprot);
                  BalanceLog.Add(_elem23);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                // Reading replaces the empty constructor list. Absent field 3 leaves the empty
                // list, which Write will still emit with count 0.
                Spend_premium = new List<SpendInfo>();
                TList _list24 = iprot.ReadListBegin();
                for( int _i25 = 0; _i25 < _list24.Count; ++_i25)
                {
                  SpendInfo _elem26;
                  _elem26 = new SpendInfo();
                  _elem26.Read(iprot);
                  Spend_premium.Add(_elem26);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.List) {
              {
                // Same pattern as the premium list; each SpendInfo reads itself from the protocol
                // in turn.
                Spend_common = new List<SpendInfo>();
                TList _list27 = iprot.ReadListBegin();
                for( int _i28 = 0; _i28 < _list27.Count; ++_i28)
                {
                  SpendInfo _elem29;
                  _elem29 = new SpendInfo();
                  _elem29.Read(iprot);
                  Spend_common.Add(_elem29);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            // Totals are replaced with freshly read instances. Any total that was not on the wire
            // keeps the constructor's empty CurrencyTotal.
            if (field.Type == TType.Struct) { Total_premium = new CurrencyTotal(); Total_premium.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.Struct) { Total_common = new CurrencyTotal(); Total_common.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          // Unknown field IDs are skipped whole, including nested structs or lists.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("ExtProfile");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Both the null check and the flag are needed, since setting BalanceInfo = null raises the
      // flag.
      if (BalanceInfo != null && __isset.balanceInfo) {
        field.Name = "balanceInfo"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); BalanceInfo.Write(oprot); oprot.WriteFieldEnd();
      }
      if (BalanceLog != null && __isset.balanceLog) {
        field.Name = "balanceLog"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The header's count must equal the number of elements written afterwards, which holds
          // because it is taken from the same list that is then enumerated.
          oprot.WriteListBegin(new TList(TType.Struct, BalanceLog.Count));
          foreach (BalanceDelta _iter30 in BalanceLog)
          {
            _iter30.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // With the constructor defaults this writes a list header with count 0 and no elements.
      if (Spend_premium != null && __isset.spend_premium) {
        field.Name = "spend_premium"; field.Type = TType.List; field.ID = 3;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, Spend_premium.Count));
          foreach (SpendInfo _iter31 in Spend_premium)
          {
            _iter31.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      if (Spend_common != null && __isset.spend_common) {
        field.Name = "spend_common"; field.Type = TType.List; field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          oprot.WriteListBegin(new TList(TType.Struct, Spend_common.Count));
          foreach (SpendInfo _iter32 in Spend_common)
          {
            _iter32.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      // A default CurrencyTotal here writes a nested struct holding only a Stop marker.
      if (Total_premium != null && __isset.total_premium) {
        field.Name = "total_premium"; field.Type = TType.Struct; field.ID = 5;
        oprot.WriteFieldBegin(field); Total_premium.Write(oprot); oprot.WriteFieldEnd();
      }
      if (Total_common != null && __isset.total_common) {
        field.Name = "total_common"; field.Type = TType.Struct; field.ID = 6;
        oprot.WriteFieldBegin(field); Total_common.Write(oprot); oprot.WriteFieldEnd();
      }
      // The closing Stop marker lets readers of ExtProfile end their field loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("ExtProfile(");
      bool __first = true;
      // Nested members print through their own ToString, so a default profile shows empty
      // "BalanceInfo()" and "CurrencyTotal()" parts.
      if (BalanceInfo != null && __isset.balanceInfo) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BalanceInfo: "); __sb.Append(BalanceInfo); }
      if (BalanceLog != null && __isset.balanceLog) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("BalanceLog: "); __sb.Append(BalanceLog); }
      if (Spend_premium != null && __isset.spend_premium) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Spend_premium: "); __sb.Append(Spend_premium); }
      if (Spend_common != null && __isset.spend_common) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Spend_common: "); __sb.Append(Spend_common); }
      if (Total_premium != null && __isset.total_premium) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Total_premium: "); __sb.Append(Total_premium); }
      if (Total_common != null && __isset.total_common) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Total_common: "); __sb.Append(Total_common); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
