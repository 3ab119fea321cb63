/*
 * Maps one group number to an ordered list of GroupTournamentPrize structs and moves both over a
 * Thrift protocol. Read rebuilds the list element by element from a list header. Write sends a
 * struct-typed header with the current count, followed by each element. The setters raise a
 * presence flag for each field.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace com.cyrevex.dragracing.protocol.grouptournament
{
  /// <summary>
  /// Prizes of one group (league), by place.
  /// </summary>
  [Serializable]
  public partial class GroupTournamentWinnersPrize : TBase
  {
    private int _groupNumber;
    private List<GroupTournamentPrize> _prizeByPlace;

    public int GroupNumber { get { return _groupNumber; } set { __isset.groupNumber = true; this._groupNumber = value; } }
    public List<GroupTournamentPrize> PrizeByPlace { get { return _prizeByPlace; } set { __isset.prizeByPlace = true; this._prizeByPlace = value; } }

    public Isset __isset;
    [Serializable]
    public struct Isset { public bool groupNumber; public bool prizeByPlace; }

    public GroupTournamentWinnersPrize() {
    }

    public void Read (TProtocol iprot)
    {
      iprot.ReadStructBegin();
      for (TField field = iprot.ReadFieldBegin(); field.Type != TType.Stop; field = iprot.ReadFieldBegin())
      {
        switch (field.ID)
        {
          case 1:
            if (field.Type == TType.I32) { GroupNumber = iprot.ReadI32(); } else { TProtocolUtil.Skip(iprot, field.Type); }
            break;
          case 2:
            if (field.Type == TType.List) {
              {
                // A new list is allocated on each read of id 2, so a repeated field replaces the
                // list rather than appending to it. A count of 0 leaves an empty but flagged list.
                PrizeByPlace = new List<GroupTournamentPrize>();
                TList _list81 = iprot.ReadListBegin();
                // The header count drives the loop. For a count of 3, three prizes are read and
                // added at indices 0, 1 and 2, keeping wire order.
                for( int _i82 = 0; _i82 < _list81.Count; ++_i82)
                {
                  GroupTournamentPrize _elem83;
                  _elem83 = new GroupTournamentPrize();
                  _elem83.Read(iprot);
                  PrizeByPlace.Add(_elem83);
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
      TStruct struc = new TStruct("GroupTournamentWinnersPrize");
      oprot.WriteStructBegin(struc);
      TField field = new TField();
      // GroupNumber is written whenever its flag is set, even when it is 0.
      if (__isset.groupNumber) {
        field.Name = "groupNumber"; field.Type = TType.I32; field.ID = 1;
        oprot.WriteFieldBegin(field); oprot.WriteI32(GroupNumber); oprot.WriteFieldEnd();
      }
      if (PrizeByPlace != null && __isset.prizeByPlace) {
        field.Name = "prizeByPlace"; field.Type = TType.List; field.ID = 2;
        oprot.WriteFieldBegin(field);
        {
          // The count is taken before iterating, so the list must not change during Write, and a
          // null element would throw at its Write call.
          oprot.WriteListBegin(new TList(TType.Struct, PrizeByPlace.Count));
          foreach (GroupTournamentPrize _iter84 in PrizeByPlace)
          {
            _iter84.Write(oprot);
          }
          oprot.WriteListEnd();
        }
        oprot.WriteFieldEnd();
      }
      oprot.WriteFieldStop();
      oprot.WriteStructEnd();
    }

    public override string ToString() {
      StringBuilder __sb = new StringBuilder("GroupTournamentWinnersPrize(");
      bool __first = true;
      if (__isset.groupNumber) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("GroupNumber: "); __sb.Append(GroupNumber); }
      // Appending the list uses List's own ToString, which gives its type name rather than the
      // individual prizes.
      if (PrizeByPlace != null && __isset.prizeByPlace) { if(!__first) { __sb.Append(", "); } __first = false; __sb.Append("PrizeByPlace: "); __sb.Append(PrizeByPlace); }
      __sb.Append(")");
      return __sb.ToString();
    }

  }
}
