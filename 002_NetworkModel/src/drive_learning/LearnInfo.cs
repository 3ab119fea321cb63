/*
 * Carries a car state, a steering state and a list of road point doubles, and moves them through
 * Thrift's field-tagged encoding. Read accepts fields in any order and skips unknown ids or
 * mismatched types. After the struct ends it throws INVALID_DATA if any of the three fields never
 * arrived. Write always emits all three in id order, so every property must be non-null before
 * writing.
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
  /// Обучающая информация
  /// </summary>
  [Serializable]
  public class LearnInfo : TBase
  {
    private Car _car;
    private Driving _steering;
    private List<double> _roadPoints;

    public LearnInfo() {
    }

    /// <summary>
    /// Values are assigned, not copied, so the list stays shared with the caller.
    /// </summary>
    public LearnInfo(Car car, Driving steering, List<double> roadPoints) : this() {
      this.Car = car;
      this.Steering = steering;
      this.RoadPoints = roadPoints;
    }

    /// <summary>
    /// Состояние автомобиля
    /// </summary>
    public Car Car
    {
      get
      {
        return _car;
      }
      set
      {
        _car = value;
      }
    }

    /// <summary>
    /// Состояние рулевого управления
    /// </summary>
    public Driving Steering
    {
      get
      {
        return _steering;
      }
      set
      {
        _steering = value;
      }
    }

    /// <summary>
    /// Точки дороги
    /// </summary>
    public List<double> RoadPoints
    {
      get
      {
        return _roadPoints;
      }
      set
      {
        _roadPoints = value;
      }
    }

    public void Read (TProtocol iprot)
    {
      bool isset_car = false;
      bool isset_steering = false;
      bool isset_roadPoints = false;
      TField field;
      iprot.ReadStructBegin();
      while (true)
      {
        field = iprot.ReadFieldBegin();
        // The Stop marker ends the struct; ReadFieldEnd is not called for it.
        if (field.Type == TType.Stop) { 
          break;
        }
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.Struct) {
              // A fresh Car is created for each occurrence, so a repeated field id keeps the last
              // value.
              Car = new Car();
              Car.Read(iprot);
              isset_car = true;
            } else { 
              // A field with the right id but the wrong type is skipped and stays unset, which
              // makes the checks below throw.
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 2:
            if (field.Type == TType.Struct) {
              Steering = new Driving();
              Steering.Read(iprot);
              isset_steering = true;
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          case 3:
            if (field.Type == TType.List) {
              {
                // The list is read in full from its declared count; a count of zero still counts
                // as present and leaves an empty list.
                RoadPoints = new List<double>();
                TList _list0 = iprot.ReadListBegin();
                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                {
                  double _elem2 = 0;
                  _elem2 = iprot.ReadDouble();
                  RoadPoints.Add(_elem2);
                }
                iprot.ReadListEnd();
              }
              isset_roadPoints = true;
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
      // Validation runs only after the whole struct is consumed, so the protocol is already past
      // it even when this throws.
      if (!isset_car)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_steering)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
      if (!isset_roadPoints)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("LearnInfo");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "car";
      field.Type = TType.Struct;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      Car.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "steering";
      field.Type = TType.Struct;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      Steering.Write(oprot);
      oprot.WriteFieldEnd();
      field.Name = "roadPoints";
      field.Type = TType.List;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      {
        // An empty list is written as a header with count zero and reads back as an empty list.
        oprot.WriteListBegin(new TList(TType.Double, RoadPoints.Count));
        foreach (double _iter3 in RoadPoints)
        {
          oprot.WriteDouble(_iter3);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      // The Stop marker lets Read end its field loop.
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("LearnInfo(");
      __sb.Append("Car: ");
      __sb.Append(Car== null ? "<null>" : Car.ToString());
      __sb.Append(",Steering: ");
      __sb.Append(Steering== null ? "<null>" : Steering.ToString());
      __sb.Append(",RoadPoints: ");
      __sb.Append(RoadPoints);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
