/*
 * Holds a point in space as three doubles x, y and z, carried in Thrift's field-tagged form and
 * nested inside CarPosition. Read accepts the three fields in any order and skips unknown ids and
 * fields whose type is not Double. It throws INVALID_DATA after the struct ends if any coordinate
 * is missing. Write always emits all three as ids 1 to 3.
 */
using System;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace drive_stuff
{
  /// <summary>
  /// Позиция в пространстве
  /// </summary>
  [Serializable]
  public class Position3d : TBase
  {
    private double _x;
    private double _y;
    private double _z;

    public Position3d() {
    }

    /// <summary>
    /// Coordinates are stored as given, with no range checks.
    /// </summary>
    public Position3d(double x, double y, double z) : this() {
      this.X = x;
      this.Y = y;
      this.Z = z;
    }

    /// <summary>
    /// Координата x
    /// </summary>
    public double X
    {
      get
      {
        return _x;
      }
      set
      {
        _x = value;
      }
    }

    /// <summary>
    /// Координата y
    /// </summary>
    public double Y
    {
      get
      {
        return _y;
      }
      set
      {
        _y = value;
      }
    }

    /// <summary>
    /// Координата z
    /// </summary>
    public double Z
    {
      get
      {
        return _z;
      }
      set
      {
        _z = value;
      }
    }

    public void Read (TProtocol iprot)
    {
      bool isset_x = false;
      bool isset_y = false;
      bool isset_z = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            // The id, not the order, decides which coordinate a value fills, so x, y and z may
            // arrive in any sequence.
            if (field.Type == TType.Double) {
              X = iprot.ReadDouble();
              isset_x = true;
            } else { 
              // A mistyped coordinate, such as an I32 on the wire, is skipped rather than
              // converted, so it counts as missing.
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Double) {
              Y = iprot.ReadDouble();
              isset_y = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.Double) {
              Z = iprot.ReadDouble();
              isset_z = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: 
            TProtocolUtil.Skip(iprot, field.Type);
            break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
      // An explicit zero coordinate passes; only an absent one fails, because the flags, not the
      // values, are checked.
      if (!isset_x)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_y)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_z)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Field ids 1 to 3 here must match the cases in Read, or a written point cannot be read back.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Position3d");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "x";
      field.Type = TType.Double;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(X);
      oprot.WriteFieldEnd();
      field.Name = "y";
      field.Type = TType.Double;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Y);
      oprot.WriteFieldEnd();
      field.Name = "z";
      field.Type = TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Z);
      oprot.WriteFieldEnd();
      // The Stop marker ends the field loop in Read.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Position3d(");
      __sb.Append(", X: ");
      __sb.Append(X);
      __sb.Append(", Y: ");
      __sb.Append(Y);
      __sb.Append(", Z: ");
      __sb.Append(Z);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
