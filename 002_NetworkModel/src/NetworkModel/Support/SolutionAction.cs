/*
 * Carries one profile change over Thrift: an optional AddCarAction, the DelCar string, an
 * UpgradeAction, two integer deltas and the ILocked flag. Each field has a presence flag in
 * __isset, and its property setter raises that flag. Read fills fields through those setters, so
 * decoded fields count as present. Write and ToString emit only flagged fields, and reference
 * fields only when they are also non-null. Nested AddCarAction and UpgradeAction values read and
 * write themselves inside the same protocol stream, and fields absent from the input keep their
 * prior values and flags.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel.Support
{
  /// <summary>
  /// One change to the player's profile; every part that is set is applied.
  /// </summary>
  [Serializable]
  public partial class SolutionAction : TBase
  {
    /// <summary>
    /// Backing fields; each public property below wraps one and raises its __isset flag on every
    /// assignment, including assignments of null or zero.
    /// </summary>
    private AddCarAction _addCar;
    private string _delCar;
    private UpgradeAction _upgrade;
    private int _premiumDelta;
    private int _commonDelta;
    private bool _iLocked;

    public AddCarAction AddCar { get { return _addCar; } set { __isset.addCar = true; this._addCar = value; } }
    public string DelCar { get { return _delCar; } set { __isset.delCar = true; this._delCar = value; } }
    public UpgradeAction Upgrade { get { return _upgrade; } set { __isset.upgrade = true; this._upgrade = value; } }
    public int PremiumDelta { get { return _premiumDelta; } set { __isset.premiumDelta = true; this._premiumDelta = value; } }
    public int CommonDelta { get { return _commonDelta; } set { __isset.commonDelta = true; this._commonDelta = value; } }
    public bool ILocked { get { return _iLocked; } set { __isset.iLocked = true; this._iLocked = value; } }

    /// <summary>
    /// Presence flags, one per field. A flag turns true on the first set and nothing here clears
    /// it. So PremiumDelta assigned 0 is written as 0, while a PremiumDelta never assigned is
    /// omitted, even though both read back as 0.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool addCar; public bool delCar; public bool upgrade; public bool premiumDelta; public bool commonDelta; public bool iLocked; }

    public SolutionAction() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Loops over field headers until the Stop marker. A known ID with an unexpected wire type,
      // and any unknown ID, is skipped with TProtocolUtil.Skip so the rest of the struct still
      // parses.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            // A fresh AddCarAction is assigned before its Read runs, so AddCar is marked present
            // even if that nested Read throws partway.
            if (field.Type == TType.Struct) { AddCar = new AddCarAction(); AddCar.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.String) { DelCar = iprot.ReadString(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.Struct) { Upgrade = new UpgradeAction(); Upgrade.Read(iprot); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 4:
            if (field.Type == TType.I32) { PremiumDelta = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 5:
            if (field.Type == TType.I32) { CommonDelta = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 6:
            if (field.Type == TType.Bool) { ILocked = iprot.ReadBool(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        // ReadFieldEnd runs after every field, skipped or not, to close that field before the next
        // header is read.
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("SolutionAction");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Reference fields need both the flag and a non-null value; setting AddCar to null raises
      // the flag but still leaves field 1 out.
      if (AddCar != null && __isset.addCar) {
        field.Name = "addCar"; field.Type = TType.Struct; field.ID = 1;
        oprot.WriteFieldBegin(field); AddCar.Write(oprot); oprot.WriteFieldEnd();
      }
      if (DelCar != null && __isset.delCar) {
        field.Name = "delCar"; field.Type = TType.String; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteString(DelCar); oprot.WriteFieldEnd();
      }
      if (Upgrade != null && __isset.upgrade) {
        field.Name = "upgrade"; field.Type = TType.Struct; field.ID = 3;
        oprot.WriteFieldBegin(field); Upgrade.Write(oprot); oprot.WriteFieldEnd();
      }
      if (__isset.premiumDelta) {
        field.Name = "premiumDelta"; field.Type = TType.I32; field.ID = 4;
        oprot.WriteFieldBegin(field); oprot.WriteI32(PremiumDelta); oprot.WriteFieldEnd();
      }
      if (__isset.commonDelta) {
        field.Name = "commonDelta"; field.Type = TType.I32; field.ID = 5;
        oprot.WriteFieldBegin(field); oprot.WriteI32(CommonDelta); oprot.WriteFieldEnd();
      }
      if (__isset.iLocked) {
        field.Name = "iLocked"; field.Type = TType.Bool; field.ID = 6;
        oprot.WriteFieldBegin(field); oprot.WriteBool(ILocked); oprot.WriteFieldEnd();
      }
      // The Stop marker ends the struct; Read's loop relies on it to terminate.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("SolutionAction(");
      bool __first = true;
      // __first suppresses the separator before the first printed field. With only PremiumDelta 5
      // and ILocked true set, the result is SolutionAction(PremiumDelta: 5, ILocked: True).
      if (AddCar != null && __isset.addCar) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("AddCar: "); __sb.Append(AddCar); }
      if (DelCar != null && __isset.delCar) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("DelCar: "); __sb.Append(DelCar); }
      if (Upgrade != null && __isset.upgrade) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Upgrade: "); __sb.Append(Upgrade); }
      if (__isset.premiumDelta) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PremiumDelta: "); __sb.Append(PremiumDelta); }
      if (__isset.commonDelta) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("CommonDelta: "); __sb.Append(CommonDelta); }
      if (__isset.iLocked) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("ILocked: "); __sb.Append(ILocked); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
