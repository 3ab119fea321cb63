/*
 * Holds a jackpot info reply: a required result code plus three optional doubles, each with an
 * isset flag raised by its property setter. Read walks fields by id until the stop marker,
 * skipping unknown ids and mismatched types, and throws if field 1 never arrived. Write always
 * emits the result but emits each double only when its flag is set, so a value never assigned
 * stays off the wire. ToString follows the same rule.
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
  /// <summary>
  /// Jackpot state: it grows by JackpotPerday per day from JackpotStartValue up to JackpotEndValue.
  /// </summary>
  [Serializable]
  public partial class JackpotServiceInfoResponse : TBase
  {
    private double _jackpotStartValue;
    private double _jackpotPerday;
    private double _jackpotEndValue;

    /// <summary>
    /// Result has no isset flag. When never assigned it holds 0, which is Success, and Write sends
    /// that value.
    /// </summary>
    public JackpotServiceResult Result { get; set; }
    public double JackpotStartValue { get { return _jackpotStartValue; } set { __isset.jackpotStartValue = true; this._jackpotStartValue = value; } }
    public double JackpotPerday { get { return _jackpotPerday; } set { __isset.jackpotPerday = true; this._jackpotPerday = value; } }
    public double JackpotEndValue { get { return _jackpotEndValue; } set { __isset.jackpotEndValue = true; this._jackpotEndValue = value; } }

    /// <summary>
    /// Flags are raised only by the setters, so explicitly assigning 0.0 still marks a double as
    /// present and sends it.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool jackpotStartValue; public bool jackpotPerday; public bool jackpotEndValue; }

    public JackpotServiceInfoResponse() {
    }

    /// <summary>
    /// Sets only Result; the three doubles stay unset and Write omits them.
    /// </summary>
    public JackpotServiceInfoResponse(JackpotServiceResult result) : this() {
      this.Result = result;
    }

    public void Read (TProtocol iprot)
    {
      // The required field is tracked in this local, since Result has no flag of its own to
      // consult.
      bool isset_result = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // The cast accepts any i32; for example, 7 yields a JackpotServiceResult with no named
            // member.
            if (field.Type == TType.I32) { Result = (JackpotServiceResult)iprot.ReadI32(); isset_result = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Double) { JackpotStartValue = iprot.ReadDouble(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.Double) { JackpotPerday = iprot.ReadDouble(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.Double) { JackpotEndValue = iprot.ReadDouble(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The check runs after the struct end, so the whole struct is consumed before the missing
      // result is reported.
      if (!isset_result)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("JackpotServiceInfoResponse");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "result"; field.Type = TType.I32; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteI32((int)Result); oprot.WriteFieldEnd();
      if (__isset.jackpotStartValue) {
        field.Name = "jackpotStartValue"; field.Type = TType.Double; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteDouble(JackpotStartValue); oprot.WriteFieldEnd();
      }
      if (__isset.jackpotPerday) {
        field.Name = "jackpotPerday"; field.Type = TType.Double; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteDouble(JackpotPerday); oprot.WriteFieldEnd();
      }
      if (__isset.jackpotEndValue) {
        field.Name = "jackpotEndValue"; field.Type = TType.Double; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteDouble(JackpotEndValue); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("JackpotServiceInfoResponse(");
      bool __first = true;
      // Result is always printed first. For example, Result Fail with only JackpotPerday 3 set
      // gives "JackpotServiceInfoResponse(Result: Fail, JackpotPerday: 3)".
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Result: "); __sb.Append(Result);
      if (__isset.jackpotStartValue) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("JackpotStartValue: "); __sb.Append(JackpotStartValue); }
      if (__isset.jackpotPerday) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("JackpotPerday: "); __sb.Append(JackpotPerday); }
      if (__isset.jackpotEndValue) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("JackpotEndValue: "); __sb.Append(JackpotEndValue); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
