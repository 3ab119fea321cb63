/*
 * Bundles analytics state as one Thrift struct: payment data in PaymentBase, extra profile data in
 * ExtProfile, the most recent UserAction and a list of monetization actions. The constructor
 * assigns a new PaymentBase, a new ExtProfile and an empty list through the property setters,
 * which raises their __isset flags. Read replaces each field that appears on the wire with a newly
 * read object. Fields absent on the wire keep the constructor's values. LastAction starts null and
 * unflagged.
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
  /// Analytics kept in the profile until sent: payment data, extended stats, and events not yet delivered.
  /// </summary>
  [Serializable]
  public partial class AnalyticsStorage : TBase
  {
    private PaymentBase _paymentBase;
    private ExtProfile _extProfile;
    private UserAction _lastAction;
    private List<UserAction> _monetizationAction;

    public PaymentBase PaymentBase { get { return _paymentBase; } set { __isset.paymentBase = true; this._paymentBase = value; } }
    public ExtProfile ExtProfile { get { return _extProfile; } set { __isset.extProfile = true; this._extProfile = value; } }
    public UserAction LastAction { get { return _lastAction; } set { __isset.lastAction = true; this._lastAction = value; } }
    public List<UserAction> MonetizationAction { get { return _monetizationAction; } set { __isset.monetizationAction = true; this._monetizationAction = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool paymentBase; public bool extProfile; public bool lastAction; public bool monetizationAction; }

    /// <summary>
    /// Because the defaults go through the setters, Write on a new instance emits two empty structs
    /// and an empty list rather than nothing. Callers can also read PaymentBase or add to
    /// MonetizationAction without a null check.
    /// </summary>
    public AnalyticsStorage() {
      this.PaymentBase = new PaymentBase();
      this.ExtProfile = new ExtProfile();
      this.MonetizationAction = new List<UserAction>();
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A new PaymentBase is created before reading, so the constructor's default is
            // discarded, not merged.
            if (field.Type == TType.Struct) { PaymentBase = new PaymentBase(); PaymentBase.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.Struct) { ExtProfile = new ExtProfile(); ExtProfile.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            // LastAction stays null until a struct arrives under ID 3 or a value is assigned.
            if (field.Type == TType.Struct) { LastAction = new UserAction(); LastAction.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.List) {
              {
                // The list read replaces the constructor's empty list. With a count of 2 on the
                // wire, two UserAction structs are read in order and appended.
                MonetizationAction = new List<UserAction>();
                TList _list33 = iprot.ReadListBegin();
                for( int _i34 = 0; _i34 < _list33.Count; ++_i34)
                {
                  UserAction _elem35;
                  _elem35 = new UserAction();
                  _elem35.Read(iprot);
                  MonetizationAction.Add(_elem35);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Any other ID, or a known ID with the wrong wire type, is skipped, so the stored data
          // can carry fields this class ignores.
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("AnalyticsStorage");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (PaymentBase != null && __isset.paymentBase) {
        field.Name = "paymentBase"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); PaymentBase.Write(oprot); oprot.WriteFieldEnd();
      }
      if (ExtProfile != null && __isset.extProfile) {
        field.Name = "extProfile"; field.Type = TType.Struct; field.ID = 2;
        oprot.WriteFieldBegin(field); ExtProfile.Write(oprot); oprot.WriteFieldEnd();
      }
      // While LastAction is null, field 3 is left out, even when its flag was raised by assigning
      // null.
      if (LastAction != null && __isset.lastAction) {
        field.Name = "lastAction"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); LastAction.Write(oprot); oprot.WriteFieldEnd();
      }
      if (MonetizationAction != null && __isset.monetizationAction) {
        field.Name = "monetizationAction"; field.Type = TType.List; field.ID = 4;
        oprot.WriteFieldBegin(field);
        {
          // The count is taken from the list before the items are written, so the list must not
          // change while Write runs.
          oprot.WriteListBegin(new TList(TType.Struct, MonetizationAction.Count));
          foreach (UserAction _iter36 in MonetizationAction)
          {
            _iter36.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("AnalyticsStorage(");
      bool __first = true;
      if (PaymentBase != null && __isset.paymentBase) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PaymentBase: "); __sb.Append(PaymentBase); }
      if (ExtProfile != null && __isset.extProfile) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ExtProfile: "); __sb.Append(ExtProfile); }
      if (LastAction != null && __isset.lastAction) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("LastAction: "); __sb.Append(LastAction); }
      if (MonetizationAction != null && __isset.monetizationAction) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("MonetizationAction: "); __sb.Append(MonetizationAction); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
