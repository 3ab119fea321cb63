/*
 * Holds a string-keyed map of double counters plus three "best" double values, and moves them
 * through a Thrift protocol as a struct with field IDs 1 to 4. Each property setter raises its
 * flag in __isset, and Write and ToString include a field only when that flag is set (the map must
 * also be non-null). Read walks fields until the Stop marker, matching each by numeric ID and wire
 * type and skipping anything unknown or mistyped, so writers and readers must agree on the IDs.
 * The constructor seeds the three best values with 1e9 and marks them set, so a fresh object
 * writes them even if never assigned.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;
namespace NetworkModel
{
[Serializable]
public partial class AchievementData : TBase
{
  /// <summary>
  /// Read replaces this whole dictionary; a key repeated in the stream keeps its last value because
  /// the indexer overwrites.
  /// </summary>
  private Dictionary<string, double> _counters;
  private double _bestReactionTime;
  private double _bestDrag1_2;
  private double _bestDrag1_4;

  /// <summary>
  /// Per-field presence flags; a false flag leaves that field out of Write and ToString even when
  /// the backing value is non-default.
  /// </summary>
  [Serializable]
  public struct Isset {
    public bool counters;
    public bool bestReactionTime;
    public bool bestDrag1_2;
    public bool bestDrag1_4;
  }

  public Dictionary<string, double> Counters {
    get {
      return _counters;
    }
    set {
      __isset.counters = true;
      _counters = value;
    }
  }

  public double BestReactionTime {
    get {
      return _bestReactionTime;
    }
    set {
      __isset.bestReactionTime = true;
      _bestReactionTime = value;
    }
  }

  public double BestDrag1_2 {
    get {
      return _bestDrag1_2;
    }
    set {
      __isset.bestDrag1_2 = true;
      _bestDrag1_2 = value;
    }
  }

  public double BestDrag1_4 {
    get {
      return _bestDrag1_4;
    }
    set {
      __isset.bestDrag1_4 = true;
      _bestDrag1_4 = value;
    }
  }

  public Isset __isset;

  public AchievementData() {
    // Each best value starts at 1e9 with its flag raised, so Write always emits fields 2 to 4 for
    // a new instance.
    this._bestReactionTime = 1e9;
    this.__isset.bestReactionTime = true;
    this._bestDrag1_2 = 1e9;
    this.__isset.bestDrag1_2 = true;
    this._bestDrag1_4 = 1e9;
    this.__isset.bestDrag1_4 = true;
  }

  public void Read (TProtocol iprot)
  {
    iprot.ReadStructBegin();
    while (true)
    {
      TField field = iprot.ReadFieldBegin();
      if (field.Type == TType.Stop) { 
        break;
      }
      switch (field.ID)
      {
        case 1:
          if (field.Type == TType.Map) {
            {
              // A fresh dictionary is made before reading entries, so counters from an earlier
              // Read are dropped, not merged.
              Counters = new Dictionary<string, double>();
              TMap _map75 = iprot.ReadMapBegin();
              for( int _i76 = 0; _i76 < _map75.Count; ++_i76)
              {
                string _key77;
                double _val78;
                _key77 = iprot.ReadString();
                _val78 = iprot.ReadDouble();
                Counters[_key77] = _val78;
              }
              iprot.ReadMapEnd();
            }
          } else { 
            // On a type mismatch the value is consumed and discarded; Counters and its flag keep
            // whatever they held before.
            TProtocolUtil.Skip(iprot, field.Type);
          }
          break;
        case 2:
          if (field.Type == TType.Double) {
            BestReactionTime = iprot.ReadDouble();
          } else { 
            TProtocolUtil.Skip(iprot, field.Type);
          }
          break;
        case 3:
          if (field.Type == TType.Double) {
            BestDrag1_2 = iprot.ReadDouble();
          } else { 
            TProtocolUtil.Skip(iprot, field.Type);
          }
          break;
        case 4:
          if (field.Type == TType.Double) {
            BestDrag1_4 = iprot.ReadDouble();
          } else { 
            TProtocolUtil.Skip(iprot, field.Type);
          }
          break;
        default: 
          // Unknown IDs are skipped, so fields added by a newer writer do not break this reader.
          TProtocolUtil.Skip(iprot, field.Type);
          break;
      }
      iprot.ReadFieldEnd();
    }
    iprot.ReadStructEnd();
  }

  public void Write(TProtocol oprot) {
    TStruct struc = new TStruct("AchievementData");
    oprot.WriteStructBegin(struc);
    TField field = new TField();
    // Both checks matter: the setter raises the flag even when it is given null.
    if (Counters != null && __isset.counters) {
      field.Name = "counters";
      field.Type = TType.Map;
      field.ID = 1;
      oprot.WriteFieldBegin(field);
      {
        // The map header declares the key and value types and the entry count, and the loop below
        // must write exactly that many pairs.
        oprot.WriteMapBegin(new TMap(TType.String, TType.Double, Counters.Count));
        foreach (string _iter79 in Counters.Keys)
        {
          oprot.WriteString(_iter79);
          oprot.WriteDouble(Counters[_iter79]);
        }
        oprot.WriteMapEnd();
      }
      oprot.WriteFieldEnd();
    }
    // Doubles cannot be null, so the flag alone decides whether the field is written.
    if (__isset.bestReactionTime) {
      field.Name = "bestReactionTime";
      field.Type = TType.Double;
      field.ID = 2;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(BestReactionTime);
      oprot.WriteFieldEnd();
    }
    if (__isset.bestDrag1_2) {
      field.Name = "bestDrag1_2";
      field.Type = TType.Double;
      field.ID = 3;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(BestDrag1_2);
      oprot.WriteFieldEnd();
    }
    if (__isset.bestDrag1_4) {
      field.Name = "bestDrag1_4";
      field.Type = TType.Double;
      field.ID = 4;
      oprot.WriteFieldBegin(field);
      oprot.WriteDouble(BestDrag1_4);
      oprot.WriteFieldEnd();
    }
    // The Stop marker is what ends the while loop in Read.
    oprot.WriteFieldStop();
    oprot.WriteStructEnd();
  }

  public override string ToString() {
    StringBuilder __sb = new StringBuilder("AchievementData(");
    bool __first = true;
    if (Counters != null && __isset.counters) {
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("Counters: ");
      __sb.Append(Counters);
    }
    if (__isset.bestReactionTime) {
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("BestReactionTime: ");
      __sb.Append(BestReactionTime);
    }
    if (__isset.bestDrag1_2) {
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("BestDrag1_2: ");
      __sb.Append(BestDrag1_2);
    }
    if (__isset.bestDrag1_4) {
      if(!__first) { __sb.Append(", "); }
      __first = false;
      __sb.Append("BestDrag1_4: ");
      __sb.Append(BestDrag1_4);
    }
    __sb.Append(")");
    return __sb.ToString();
  }
}
}
