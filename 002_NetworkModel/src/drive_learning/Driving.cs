/*
 * Carries the steering position as a Thrift struct with one required double, field 1. Write sends
 * it followed by a stop marker. Read skips unknown or mistyped fields and throws INVALID_DATA if
 * field 1 never arrives.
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
  /// Состояние рулевого управления
  /// </summary>
  [Serializable]
  public class Driving : TBase
  {
    /// <summary>
    /// Stored and sent unchanged; neither the setter nor Read clamps it, so a value outside the
    /// documented range passes through as is.
    /// </summary>
    private double _steer;

    public Driving() {
    }

    /// <summary>
    /// Положение руля, -1..1
    /// </summary>
    public double Steer
    {
      get
      {
        return _steer;
      }
      set
      {
        _steer = value;
      }
    }

    public void Read (TProtocol iprot)
    {
      bool isset_steer = false;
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
            // A field 1 of another wire type is skipped, which leaves isset_steer false and so
            // ends in INVALID_DATA once the struct has been read.
            if (field.Type == TType.Double) {
              Steer = iprot.ReadDouble();
              isset_steer = true;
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
      if (!isset_steer)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("Driving");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "steer";
      field.Type = TType.Double;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(Steer);
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("Driving(");
      __sb.Append("Steer: ");
      __sb.Append(Steer);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
