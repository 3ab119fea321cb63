/*
 * Payment statistics: last payment date, payment count and total amount, plus details of the first
 * payment. Every field is optional. Setters record assignment in __isset. Write emits only flagged
 * fields, and the two string fields must also be non-null. Read accepts fields in any order, skips
 * anything with an unexpected ID or type, and sets values through the setters, so anything read is
 * flagged for the next Write.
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
  /// <summary>
  /// The player's payments: the last (dates in Java milliseconds), their count and sum, and where the first one was made.
  /// </summary>
  [Serializable]
  public partial class PaymentBase : TBase
  {
    /// <summary>
    /// Backing fields; numeric defaults of 0 are only serialised once the matching flag is raised.
    /// </summary>
    private long _pay_date;
    private int _pay_number;
    private double _pay_amount;
    private long _first_pay_date;
    private int _first_pay_session;
    private int _first_pay_ingametime;
    private string _first_pay_screen;
    private string _first_pay_product;

    /// <summary>
    /// Every setter raises its flag, so assigning 0 or null still counts as set.
    /// </summary>
    public long Pay_date { get { return _pay_date; } set { __isset.pay_date = true; this._pay_date = value; } }
    public int Pay_number { get { return _pay_number; } set { __isset.pay_number = true; this._pay_number = value; } }
    public double Pay_amount { get { return _pay_amount; } set { __isset.pay_amount = true; this._pay_amount = value; } }
    public long First_pay_date { get { return _first_pay_date; } set { __isset.first_pay_date = true; this._first_pay_date = value; } }
    public int First_pay_session { get { return _first_pay_session; } set { __isset.first_pay_session = true; this._first_pay_session = value; } }
    public int First_pay_ingametime { get { return _first_pay_ingametime; } set { __isset.first_pay_ingametime = true; this._first_pay_ingametime = value; } }
    public string First_pay_screen { get { return _first_pay_screen; } set { __isset.first_pay_screen = true; this._first_pay_screen = value; } }
    public string First_pay_product { get { return _first_pay_product; } set { __isset.first_pay_product = true; this._first_pay_product = value; } }

    /// <summary>
    /// Public flags; clearing one by hand removes that field from Write and ToString without
    /// touching the stored value.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool pay_date; public bool pay_number; public bool pay_amount; public bool first_pay_date; public bool first_pay_session; public bool first_pay_ingametime; public bool first_pay_screen; public bool first_pay_product; }

    public PaymentBase() {
    }

    /// <summary>
    /// Absent fields keep their current value and flag. Reading into a reused instance can
    /// therefore mix old and new data.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // Dates must arrive as I64. The same ID with any other type is skipped, leaving
            // Pay_date as it was.
            if (field.Type == TType.I64) { Pay_date = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Pay_number = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // The amount travels as a Thrift double, and is read only when the wire type matches.
            if (field.Type == TType.Double) { Pay_amount = iprot.ReadDouble(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I64) { First_pay_date = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            // Session and in-game time are 32-bit integers, checked against I32 before reading.
            if (field.Type == TType.I32) { First_pay_session = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.I32) { First_pay_ingametime = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 7:
            // Both screen and product arrive as Thrift strings; a mismatched type leaves the
            // property unset.
            if (field.Type == TType.String) { First_pay_screen = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 8:
            if (field.Type == TType.String) { First_pay_product = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("PaymentBase");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Fields go out in ID order 1 to 8, each only when flagged.
      if (__isset.pay_date) {
        field.Name = "pay_date"; field.Type = TType.I64; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI64(Pay_date); oprot.WriteFieldEnd();
      }
      if (__isset.pay_number) {
        field.Name = "pay_number"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Pay_number); oprot.WriteFieldEnd();
      }
      if (__isset.pay_amount) {
        field.Name = "pay_amount"; field.Type = TType.Double; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteDouble(Pay_amount); oprot.WriteFieldEnd();
      }
      if (__isset.first_pay_date) {
        field.Name = "first_pay_date"; field.Type = TType.I64; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI64(First_pay_date); oprot.WriteFieldEnd();
      }
      if (__isset.first_pay_session) {
        field.Name = "first_pay_session"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(First_pay_session); oprot.WriteFieldEnd();
      }
      if (__isset.first_pay_ingametime) {
        field.Name = "first_pay_ingametime"; field.Type = TType.I32; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteI32(First_pay_ingametime); oprot.WriteFieldEnd();
      }
      // Example: after Pay_number = 3 and First_pay_screen = null, both flags are set but output
      // is only field 2 (I32 3) and Stop.
      if (First_pay_screen != null && __isset.first_pay_screen) {
        field.Name = "first_pay_screen"; field.Type = TType.String; field.ID = 7;
        oprot.WriteFieldBegin(field); oprot.WriteString(First_pay_screen); oprot.WriteFieldEnd();
      }
      // The product string follows the same null-and-flag rule as the screen string.
      if (First_pay_product != null && __isset.first_pay_product) {
        field.Name = "first_pay_product"; field.Type = TType.String; field.ID = 8;
        oprot.WriteFieldBegin(field); oprot.WriteString(First_pay_product); oprot.WriteFieldEnd();
      }
      // The Stop marker ends the struct for the reader's field loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("PaymentBase(");
      bool __first = true;
      // Only flagged fields print, comma-separated via __first, e.g. "PaymentBase(Pay_number: 3)"
      // for the example above.
      if (__isset.pay_date) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Pay_date: "); __sb.Append(Pay_date); }
      if (__isset.pay_number) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Pay_number: "); __sb.Append(Pay_number); }
      if (__isset.pay_amount) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Pay_amount: "); __sb.Append(Pay_amount); }
      if (__isset.first_pay_date) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("First_pay_date: "); __sb.Append(First_pay_date); }
      if (__isset.first_pay_session) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("First_pay_session: "); __sb.Append(First_pay_session); }
      if (__isset.first_pay_ingametime) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("First_pay_ingametime: "); __sb.Append(First_pay_ingametime); }
      if (First_pay_screen != null && __isset.first_pay_screen) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("First_pay_screen: "); __sb.Append(First_pay_screen); }
      if (First_pay_product != null && __isset.first_pay_product) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("First_pay_product: "); __sb.Append(First_pay_product); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
