/*
 * Serializes a profile snapshot to and from a Thrift protocol stream, with eleven fields that are
 * all required. Scalars are read and written directly. Premium and Common are built as new
 * Currency objects and PaymentBase as a new PaymentBase object, and each is handed the same
 * protocol to read or write itself in place. Read rejects a payload that lacks any field. Write
 * sends every field without checking, so every reference-typed property must be filled before it
 * is called.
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
  /// A profile snapshot for analytics.
  /// </summary>
  [Serializable]
  public partial class UserProfile : TBase
  {
    /// <summary>
    /// Plain auto-properties with no isset tracking, because Write treats every field as present.
    /// </summary>
    public string StrId { get; set; }
    public int IngameTime { get; set; }
    public int Sessions { get; set; }
    public int LastTutorEvent { get; set; }
    public int Fame { get; set; }
    public Currency Premium { get; set; }
    public Currency Common { get; set; }
    public int Cars { get; set; }
    public int ModdedCars { get; set; }
    public PaymentBase PaymentBase { get; set; }
    /// <summary>
    /// Raw bytes, sent with the wire type String through ReadBinary and WriteBinary.
    /// </summary>
    public byte[] ExtProfile { get; set; }

    public UserProfile() {
    }

    /// <summary>
    /// Reference arguments, including the byte array and the nested objects, are stored exactly as
    /// passed and not copied.
    /// </summary>
    public UserProfile(string strId, int ingameTime, int sessions, int lastTutorEvent, int fame, Currency premium, Currency common, int cars, int moddedCars, PaymentBase paymentBase, byte[] extProfile) : this() {
      this.StrId = strId;
      this.IngameTime = ingameTime;
      this.Sessions = sessions;
      this.LastTutorEvent = lastTutorEvent;
      this.Fame = fame;
      this.Premium = premium;
      this.Common = common;
      this.Cars = cars;
      this.ModdedCars = moddedCars;
      this.PaymentBase = paymentBase;
      this.ExtProfile = extProfile;
    }

    /// <summary>
    /// One local flag per field records which fields arrived; the checks that use them run after
    /// the struct end.
    /// </summary>
    public void Read (TProtocol iprot)
    {
      bool isset_strId = false;
      bool isset_ingameTime = false;
      bool isset_sessions = false;
      bool isset_lastTutorEvent = false;
      bool isset_fame = false;
      bool isset_premium = false;
      bool isset_common = false;
      bool isset_cars = false;
      bool isset_moddedCars = false;
      bool isset_paymentBase = false;
      bool isset_extProfile = false;
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.String) { StrId = iprot.ReadString(); isset_strId = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { IngameTime = iprot.ReadI32(); isset_ingameTime = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { Sessions = iprot.ReadI32(); isset_sessions = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { LastTutorEvent = iprot.ReadI32(); isset_lastTutorEvent = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { Fame = iprot.ReadI32(); isset_fame = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            // A fresh Currency is created for each occurrence and fills itself from the same
            // protocol, consuming the nested struct so the outer loop resumes at the next field.
            if (field.Type == TType.Struct) {
              Premium = new Currency();
              Premium.Read(iprot);
              isset_premium = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            // Same pattern as Premium; the id, not the type, tells the two Currency fields apart.
            if (field.Type == TType.Struct) {
              Common = new Currency();
              Common.Read(iprot);
              isset_common = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 8:
            if (field.Type == TType.I32) { Cars = iprot.ReadI32(); isset_cars = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 9:
            if (field.Type == TType.I32) { ModdedCars = iprot.ReadI32(); isset_moddedCars = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 10:
            // The property and its type share a name, so this line constructs the type and assigns
            // it to the property.
            if (field.Type == TType.Struct) {
              PaymentBase = new PaymentBase();
              PaymentBase.Read(iprot);
              isset_paymentBase = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 11:
            // The wire type checked is String, to match the type Write uses for the binary field.
            if (field.Type == TType.String) { ExtProfile = iprot.ReadBinary(); isset_extProfile = true; } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // The first missing field throws. For example, a payload that has every field except fame
      // (id 5) passes the first four checks and fails at isset_fame.
      if (!isset_strId)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_ingameTime)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_sessions)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_lastTutorEvent)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_fame)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_premium)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_common)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_cars)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_moddedCars)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_paymentBase)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_extProfile)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Writes all eleven fields in id order. Calling Write on a null Premium, Common or PaymentBase
    /// throws NullReferenceException after WriteFieldBegin, which leaves the protocol part-way
    /// through the struct.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("UserProfile");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "strId"; field.Type = TType.String; field.ID = 1;
      oprot.WriteFieldBegin(field); oprot.WriteString(StrId); oprot.WriteFieldEnd();
      field.Name = "ingameTime"; field.Type = TType.I32; field.ID = 2;
      oprot.WriteFieldBegin(field); oprot.WriteI32(IngameTime); oprot.WriteFieldEnd();
      field.Name = "sessions"; field.Type = TType.I32; field.ID = 3;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Sessions); oprot.WriteFieldEnd();
      field.Name = "lastTutorEvent"; field.Type = TType.I32; field.ID = 4;
      oprot.WriteFieldBegin(field); oprot.WriteI32(LastTutorEvent); oprot.WriteFieldEnd();
      field.Name = "fame"; field.Type = TType.I32; field.ID = 5;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Fame); oprot.WriteFieldEnd();
      field.Name = "premium"; field.Type = TType.Struct; field.ID = 6;
      oprot.WriteFieldBegin(field); Premium.Write(oprot); oprot.WriteFieldEnd();
      field.Name = "common"; field.Type = TType.Struct; field.ID = 7;
      oprot.WriteFieldBegin(field); Common.Write(oprot); oprot.WriteFieldEnd();
      field.Name = "cars"; field.Type = TType.I32; field.ID = 8;
      oprot.WriteFieldBegin(field); oprot.WriteI32(Cars); oprot.WriteFieldEnd();
      field.Name = "moddedCars"; field.Type = TType.I32; field.ID = 9;
      oprot.WriteFieldBegin(field); oprot.WriteI32(ModdedCars); oprot.WriteFieldEnd();
      field.Name = "paymentBase"; field.Type = TType.Struct; field.ID = 10;
      oprot.WriteFieldBegin(field); PaymentBase.Write(oprot); oprot.WriteFieldEnd();
      // The field is tagged String even though its content is binary; this tag must match what
      // Read accepts for id 11.
      field.Name = "extProfile"; field.Type = TType.String; field.ID = 11;
      oprot.WriteFieldBegin(field); oprot.WriteBinary(ExtProfile); oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Nested objects are appended through their own ToString. The byte array is appended through
    /// Append(object), which prints its type name rather than its contents.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UserProfile(");
      bool __first = true;
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("StrId: "); __sb.Append(StrId);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("IngameTime: "); __sb.Append(IngameTime);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Sessions: "); __sb.Append(Sessions);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("LastTutorEvent: "); __sb.Append(LastTutorEvent);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Fame: "); __sb.Append(Fame);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Premium: "); __sb.Append(Premium);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Common: "); __sb.Append(Common);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Cars: "); __sb.Append(Cars);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ModdedCars: "); __sb.Append(ModdedCars);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PaymentBase: "); __sb.Append(PaymentBase);
      if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ExtProfile: "); __sb.Append(ExtProfile);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
