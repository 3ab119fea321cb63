/*
 * Holds one sample of a car's path: a scalar position, a time in seconds, an integer track and a
 * 3D point, serialised with Thrift. All four fields are required. Read loops over incoming fields
 * by id, skips unknown or mistyped ones, and throws INVALID_DATA once the struct ends if any field
 * is missing. Write emits ids 1 to 4 in order and dereferences Position3d, so that must be set.
 * CarWay reads and writes lists of these.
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
  /// Позиция на дороге
  /// </summary>
  [Serializable]
  public class CarPosition : TBase
  {
    private double _position;
    private double _time;
    private int _track;
    private Position3d _position3d;

    public CarPosition() {
    }

    /// <summary>
    /// Position3d is stored by reference, not copied.
    /// </summary>
    public CarPosition(double position, double time, int track, Position3d position3d) : this() {
      this.Position = position;
      this.Time = time;
      this.Track = track;
      this.Position3d = position3d;
    }

    /// <summary>
    /// Позиция
    /// </summary>
    public double Position
    {
      get
      {
        return _position;
      }
      set
      {
        _position = value;
      }
    }

    /// <summary>
    /// Время, сек
    /// </summary>
    public double Time
    {
      get
      {
        return _time;
      }
      set
      {
        _time = value;
      }
    }

    /// <summary>
    /// Дорожка
    /// </summary>
    public int Track
    {
      get
      {
        return _track;
      }
      set
      {
        _track = value;
      }
    }

    /// <summary>
    /// Позиция в пространстве
    /// </summary>
    public Position3d Position3d
    {
      get
      {
        return _position3d;
      }
      set
      {
        _position3d = value;
      }
    }

    public void Read (TProtocol iprot)
    {
      bool isset_position = false;
      bool isset_time = false;
      bool isset_track = false;
      bool isset_position3d = false;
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
            if (field.Type == TType.Double) {
              // Doubles and the int track are plain values, so a repeated id simply overwrites the
              // earlier one.
              Position = iprot.ReadDouble();
              isset_position = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Double) {
              Time = iprot.ReadDouble();
              isset_time = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            // Track must arrive as a 32-bit integer; any other type for id 3 is skipped and leaves
            // the field missing.
            if (field.Type == TType.I32) {
              Track = iprot.ReadI32();
              isset_track = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 4:
            if (field.Type == TType.Struct) {
              // The nested point is read recursively and applies its own required-field checks, so
              // a point missing x, y or z fails here, before this struct's checks.
              Position3d = new Position3d();
              Position3d.Read(iprot);
              isset_position3d = true;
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
      // Default values never satisfy these checks; only the flags set while reading do, so an
      // explicit 0 on the wire is valid.
      if (!isset_position)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_time)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_track)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_position3d)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    /// <summary>
    /// Nothing is validated before writing; an unset position, time or track goes out as 0.
    /// </summary>
    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("CarPosition");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "position";
      field.Type = TType.Double;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Position);
      oprot.WriteFieldEnd();
      field.Name = "time";
      field.Type = TType.Double;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Time);
      oprot.WriteFieldEnd();
      field.Name = "track";
      field.Type = TType.I32;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteI32(Track);
      oprot.WriteFieldEnd();
      field.Name = "position3d";
      field.Type = TType.Struct;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      // The nested struct writes its own field markers and Stop inside this field.
      Position3d.Write(oprot);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    /// <summary>
    /// Doubles are appended using the current culture's formatting.
    /// </summary>
    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CarPosition(");
      __sb.Append(", Position: ");
      __sb.Append(Position);
      __sb.Append(", Time: ");
      __sb.Append(Time);
      __sb.Append(", Track: ");
      __sb.Append(Track);
      __sb.Append(", Position3d: ");
      __sb.Append(Position3d== null ? "<null>" : Position3d.ToString());
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
