/*
 * Wraps a car's trajectory as a Thrift struct holding one required list of CarPosition entries.
 * Read rebuilds the list entry by entry through CarPosition.Read, and throws INVALID_DATA if the
 * list field never arrives. Write emits the entry count and then each entry, so Positions and
 * every entry's Position3d must be non-null.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace drive_stuff
{
  /// <summary>
  /// Траектория автомобиля
  /// </summary>
  [Serializable]
  public class CarWay : TBase
  {
    private List<CarPosition> _positions;

    public CarWay() {
    }

    /// <summary>
    /// The caller's list reference is kept as is.
    /// </summary>
    public CarWay(List<CarPosition> positions) : this() {
      this.Positions = positions;
    }

    /// <summary>
    /// Список позиций
    /// </summary>
    public List<CarPosition> Positions
    {
      get
      {
        return _positions;
      }
      set
      {
        _positions = value;
      }
    }

    public void Read (TProtocol iprot)
    {
      bool isset_positions = false;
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
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier one, and an entry missing a field throws from
                // CarPosition.Read, abandoning the whole read.
                Positions = new List<CarPosition>();
                TList _list4 = iprot.ReadListBegin();
                for( int _i5 = 0; _i5 < _list4.Count; ++_i5)
                {
                  CarPosition _elem6 = new CarPosition();
                  _elem6.Read(iprot);
                  Positions.Add(_elem6);
                }
                iprot.ReadListEnd();
              }
              // An empty list is accepted as present.
              isset_positions = true;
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
      if (!isset_positions)
        throw new TProtocolException(TProtocolException.INVALID_DATA);
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("CarWay");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      field.Name = "positions";
      field.Type = TType.List;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      {
        // The header declares the element type and count up front, and Read trusts that count to
        // know how many entries follow.
        oprot.WriteListBegin(new TList(TType.Struct, Positions.Count));
        foreach (CarPosition _iter7 in Positions)
        {
          _iter7.Write(oprot);
        }
        oprot.WriteListEnd();
      }
      oprot.WriteFieldEnd();
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("CarWay(");
      __sb.Append(", Positions: ");
      __sb.Append(Positions);
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
