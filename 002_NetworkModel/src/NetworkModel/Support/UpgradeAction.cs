/*
 * Carries three integer values, Cls, Category and Grade, over Thrift. Each is optional and tracked
 * by a presence flag in __isset that its property setter raises. Read fills them through the
 * setters, Write and ToString include only flagged ones, and SolutionAction embeds this struct as
 * its field 3.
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
  /// An upgrade card to give: car class, category and grade, as the game's enum numbers.
  /// </summary>
  [Serializable]
  public partial class UpgradeAction : TBase
  {
    private int _cls;
    private int _category;
    private int _grade;

    public int Cls { get { return _cls; } set { __isset.cls = true; this._cls = value; } }
    public int Category { get { return _category; } set { __isset.category = true; this._category = value; } }
    public int Grade { get { return _grade; } set { __isset.grade = true; this._grade = value; } }

    /// <summary>
    /// All three fields are value types, so the flag alone decides output: Grade assigned 0 is
    /// written, while a Grade never assigned is omitted.
    /// </summary>
    public Isset __isset;
    [Serializable]
    public struct Isset { public bool cls; public bool category; public bool grade; }

    public UpgradeAction() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      // Field IDs 1 to 3 map to Cls, Category and Grade when typed I32. Anything else, including a
      // right ID with a wrong type, is skipped. Values not in the stream keep what the instance
      // already held.
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { Cls = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.I32) { Category = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 3:
            if (field.Type == TType.I32) { Grade = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("UpgradeAction");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // Fields are written in ID order, each only when its flag is set; an instance with nothing
      // set writes just the Stop marker.
      if (__isset.cls) {
        field.Name = "cls"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Cls); oprot.WriteFieldEnd();
      }
      if (__isset.category) {
        field.Name = "category"; field.Type = TType.I32; field.ID = 2;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Category); oprot.WriteFieldEnd();
      }
      if (__isset.grade) {
        field.Name = "grade"; field.Type = TType.I32; field.ID = 3;
        oprot.WriteFieldBegin(field); oprot.WriteI32(Grade); oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("UpgradeAction(");
      bool __first = true;
      // Separators are added only between printed fields, so an instance with nothing set prints
      // UpgradeAction().
      if (__isset.cls) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Cls: "); __sb.Append(Cls); }
      if (__isset.category) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Category: "); __sb.Append(Category); }
      if (__isset.grade) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Grade: "); __sb.Append(Grade); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
