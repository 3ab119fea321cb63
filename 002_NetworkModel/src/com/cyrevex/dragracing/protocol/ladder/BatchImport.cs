/*
 * Wraps a list of RaceDetails under a single optional Thrift field, so a batch of opponent races
 * can travel in one message. Write emits the list, with a struct-element header and count, only
 * when it is non-null and flagged. Read rebuilds the list by creating each RaceDetails and reading
 * it in order.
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
  [Serializable]
  public class BatchImport : TBase
  {
    /// <summary>
    /// Held by reference; Write serializes the elements in list order, and Read adds them in the
    /// order received.
    /// </summary>
    private List<RaceDetails> _opponentRaceDetails;

    public List<RaceDetails> OpponentRaceDetails
    {
      get
      {
        return _opponentRaceDetails;
      }
      set
      {
        __isset.opponentRaceDetails = true;
        this._opponentRaceDetails = value;
      }
    }


    public Isset __isset;
    [Serializable]
    public struct Isset {
      public bool opponentRaceDetails;
    }

    public BatchImport() {
    }

    public void Read (TProtocol iprot)
    {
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
                // A new list replaces any earlier one; a list with a count of zero still yields an
                // empty, flagged list rather than null.
                OpponentRaceDetails = new List<RaceDetails>();
                TList _list8 = iprot.ReadListBegin();
                for( int _i9 = 0; _i9 < _list8.Count; ++_i9)
                {
                  RaceDetails _elem10;
                  _elem10 = new RaceDetails();
                  // Each element reads its own nested struct, so the protocol position moves past
                  // it before the next element is read.
                  _elem10.Read(iprot);
                  OpponentRaceDetails.Add(_elem10);
                }
                iprot.ReadListEnd();
              }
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
    }

    public void Write(TProtocol oprot) {
      TStruct struc = new TStruct("BatchImport");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      if (OpponentRaceDetails != null && __isset.opponentRaceDetails) {
        field.Name = "opponentRaceDetails";
        field.Type = TType.List;
        field.ID = 1;
        oprot.WriteFieldBegin(field);
        {
          // Each element's own Write runs inside the list, so every entry must be non-null because
          // none is checked here.
          oprot.WriteListBegin(new TList(TType.Struct, OpponentRaceDetails.Count));
          foreach (RaceDetails _iter11 in OpponentRaceDetails)
          {
            _iter11.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("BatchImport(");
      bool __first = true;
      if (OpponentRaceDetails != null && __isset.opponentRaceDetails) {
        if(!__first) { __sb.Append(", "); }
        __first = false;
        __sb.Append("OpponentRaceDetails: ");
        // This appends the List object itself, which prints its type name rather than its
        // elements.
        __sb.Append(OpponentRaceDetails);
      }
      __sb.Append(")");
      return __sb.ToString();
    }

  }

}
