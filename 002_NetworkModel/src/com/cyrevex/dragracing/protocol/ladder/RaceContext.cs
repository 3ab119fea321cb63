/*
 * Pairs a 64-bit time with a list of Opponent structs and moves both over a Thrift protocol as
 * fields 1 and 2. Setting either property raises its __isset flag. Write, like ToString, includes
 * a field only when its flag is set and, for the list, only when it is also non-null. The list is
 * written as a struct-typed list header with its count, followed by each Opponent's own Write.
 * Read mirrors this by reading the header and calling Opponent.Read once per counted element.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.ladder
{
  /// <summary>
  /// The opponents offered for a race, as of Time (Java ms).
  /// </summary>
  [Serializable]
  public partial class RaceContext : TBase
  {
    private long _time;
    private List<Opponent> _opponents;

    public long Time { get { return _time; } set { __isset.time = true; this._time = value; } }
    public List<Opponent> Opponents { get { return _opponents; } set { __isset.opponents = true; this._opponents = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool time; public bool opponents; }

    public RaceContext() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I64) { Time = iprot.ReadI64(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // A new list replaces any earlier one, so opponents are never merged across reads;
                // a count of 0 yields an empty, non-null list.
                Opponents = new List<Opponent>();
                TList _list113 = iprot.ReadListBegin();
                // The loop trusts the count from the list header, and each Opponent.Read must
                // consume exactly one element so the next one begins at the right place.
                for( int _i114 = 0; _i114 < _list113.Count; ++_i114)
                {
                  Opponent _elem115;
                  _elem115 = new Opponent();
                  _elem115.Read(iprot);
                  Opponents.Add(_elem115);
                }
                iprot.ReadListEnd();
              }
            } else { 
              TProtocolUtil.Skip(iprot, field.Type);
            }
            break;
          default: TProtocolUtil.Skip(iprot, field.Type); break;
        }
        iprot.ReadFieldEnd();
      }
      iprot.ReadStructEnd();
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("RaceContext");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (__isset.time) {
        field.Name = "time"; field.Type = TType.I64; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI64(Time); oprot.WriteFieldEnd();
      }
      if (Opponents != null && __isset.opponents) {
        field.Name = "opponents"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The count goes into the header before the loop, and every element is written through
          // Write. The list must therefore hold no null entries and must not change while it is
          // being written.
          oprot.WriteListBegin(new TList(TType.Struct, Opponents.Count));
          foreach (Opponent _iter116 in Opponents)
          {
            _iter116.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("RaceContext(");
      bool __first = true;
      if (__isset.time) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Time: "); __sb.Append(Time); }
      // Appending the list itself prints the list's type name, not the opponents.
      if (Opponents != null && __isset.opponents) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("Opponents: "); __sb.Append(Opponents); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
