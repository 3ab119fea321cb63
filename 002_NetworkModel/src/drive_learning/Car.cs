/*
 * Carries a car's physical parameters between peers as a Thrift struct of seven required fields
 * numbered 1 to 7: six doubles and GearType, a 16-bit integer. Write always emits all seven in id
 * order and ends with a stop marker. Read accepts them in any order and keeps a value only when
 * its wire type matches. It skips unknown ids and mistyped fields, and throws INVALID_DATA once
 * the struct ends if any of the seven was not seen. Read matches fields by id alone, so the ids
 * and types in Read and Write must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace drive_learning
{
  /// <summary>
  /// Параметры автомобиля
  /// </summary>
  [Serializable]
  public class Car : TBase
  {
    /// <summary>
    /// Backing fields; the setters store values unchanged, so no range or unit check happens on
    /// either side of the wire.
    /// </summary>
    private double _mass;
    private double _massPercantage;
    private double _torque;
    private double _rpmMaxTorque;
    private double _friction;
    /// <summary>
    /// The only value sent as a Thrift I16 rather than a double; Read takes field 6 only when it
    /// arrives with that type.
    /// </summary>
    private short _gearType;
    private double _tyreSize;

    /// <summary>
    /// Leaves every value at zero; Write sends whatever is stored, so the values must be filled by
    /// Read or the setters first.
    /// </summary>
    public Car() {
    }

    /// <summary>
    /// Масса, т
    /// </summary>
    public double Mass
    {
      get
      {
        return _mass;
      }
      set
      {
        _mass = value;
      }
    }

    /// <summary>
    /// Доля массы на передней оси
    /// </summary>
    public double MassPercantage
    {
      get
      {
        return _massPercantage;
      }
      set
      {
        _massPercantage = value;
      }
    }

    /// <summary>
    /// Обороты максимального момента, тыс.
    /// </summary>
    public double Torque
    {
      get
      {
        return _torque;
      }
      set
      {
        _torque = value;
      }
    }

    /// <summary>
    /// Максимальный момент, тыс.
    /// </summary>
    public double RpmMaxTorque
    {
      get
      {
        return _rpmMaxTorque;
      }
      set
      {
        _rpmMaxTorque = value;
      }
    }

    /// <summary>
    /// Множитель сцепления шин
    /// </summary>
    public double Friction
    {
      get
      {
        return _friction;
      }
      set
      {
        _friction = value;
      }
    }

    /// <summary>
    /// Тип привода
    /// </summary>
    public short GearType
    {
      get
      {
        return _gearType;
      }
      set
      {
        _gearType = value;
      }
    }

    /// <summary>
    /// Ширина шины / 200
    /// </summary>
    public double TyreSize
    {
      get
      {
        return _tyreSize;
      }
      set
      {
        _tyreSize = value;
      }
    }

    public void Read (TProtocol iprot)
    {
      // One flag per required field, set only when that field arrives with its expected type. The
      // flags are checked after the loop, so the whole struct is consumed before a missing field
      // is reported.
      bool isset_mass = false;
      bool isset_massPercantage = false;
      bool isset_torque = false;
      bool isset_rpmMaxTorque = false;
      bool isset_friction = false;
      bool isset_gearType = false;
      bool isset_tyreSize = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // The stop marker ends the struct. Fields may come in any order before it, and a repeated
        // id overwrites the earlier value through the setter.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Double) {
              Mass = iprot.ReadDouble();
              isset_mass = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Double) {
              MassPercantage = iprot.ReadDouble();
              isset_massPercantage = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              Torque = iprot.ReadDouble();
              isset_torque = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Double) {
              RpmMaxTorque = iprot.ReadDouble();
              isset_rpmMaxTorque = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 5:
            if (field.Type == TType.Double) {
              Friction = iprot.ReadDouble();
              isset_friction = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 6:
            if (field.Type == TType.I16) {
              GearType = iprot.ReadI16();
              isset_gearType = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 7:
            if (field.Type == TType.Double) {
              TyreSize = iprot.ReadDouble();
              isset_tyreSize = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          // Ids this reader does not know are skipped, so a struct from a peer that sends more
          // fields can still be read.
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // Properties already assigned stay assigned when one of these throws, so an object whose
      // Read failed may hold a mix of new and old values.
      if (!isset_mass)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_massPercantage)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_torque)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_rpmMaxTorque)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_friction)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_gearType)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_tyreSize)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// A single TField is reused and relabelled for each value. The ids and types here are the ones
    /// Read expects, so changing one side alone makes Read skip that field and then throw.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Car");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "mass";
      field.Type = TType.Double;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Mass);
      oprot.WriteFieldEnd();
      field.Name = "massPercantage";
      field.Type = TType.Double;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(MassPercantage);
      oprot.WriteFieldEnd();
      field.Name = "torque";
      field.Type = TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Torque);
      oprot.WriteFieldEnd();
      field.Name = "rpmMaxTorque";
      field.Type = TType.Double;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(RpmMaxTorque);
      oprot.WriteFieldEnd();
      field.Name = "friction";
      field.Type = TType.Double;
      field.ID = 5;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Friction);
      oprot.WriteFieldEnd();
      field.Name = "gearType";
      field.Type = TType.I16;
      field.ID = 6;
      oprot.WriteFieldBegin(field);
      oprot.WriteI16(GearType);
      oprot.WriteFieldEnd();
      field.Name = "tyreSize";
      field.Type = TType.Double;
      field.ID = 7;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(TyreSize);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Joins the seven values with "," and no space. Append(double) formats with the current
    /// culture, so under a culture that writes 1.5 as "1,5" the decimal comma sits next to the
    /// field separators.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Car(");
      __sb.Append("Mass: ");
      __sb.Append(Mass);
      __sb.Append(",MassPercantage: ");
      __sb.Append(MassPercantage);
      __sb.Append(",Torque: ");
      __sb.Append(Torque);
      __sb.Append(",RpmMaxTorque: ");
      __sb.Append(RpmMaxTorque);
      __sb.Append(",Friction: ");
      __sb.Append(Friction);
      __sb.Append(",GearType: ");
      __sb.Append(GearType);
      __sb.Append(",TyreSize: ");
      __sb.Append(TyreSize);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
