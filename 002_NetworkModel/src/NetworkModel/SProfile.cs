/*
 * Carries a player's profile summary as a Thrift struct with six fields, all of them required.
 * Read fills the properties from a protocol stream and Write emits them in field-id order 1 to 6.
 * Read matches each field by id and wire type, so fields may arrive in any order, and it skips
 * unknown or mistyped values instead of rejecting them. After the stop marker, Read throws a
 * TProtocolException with INVALID_DATA if any of the six was never seen, so a partial profile
 * never returns normally. Write reads both lists' Count, so both must be non-null beforehand.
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
    /// <summary>
    /// Profile summary sent with a ladder race: tutorial counters, purchases, cars, balances and fame.
    /// </summary>
    [Serializable]
    public class SProfile : TBase
    {
        /// <summary>
        /// Sent as a list of 32-bit integers under field id 1; must be non-null before Write
        /// because its Count is read there.
        /// </summary>
        public List<int> Tutorial { get; set; }

        public int PurchaseNumber { get; set; }

        /// <summary>
        /// Field id 3; each element serializes itself through its own Read and Write, and the list
        /// must be non-null before Write.
        /// </summary>
        public List<com.cyrevex.dragracing.protocol.ladder.SCar> Cars { get; set; }

        /// <summary>
        /// Premium, Common and Fame travel as doubles under field ids 4, 5 and 6, in that order.
        /// </summary>
        public double Premium { get; set; }

        public double Common { get; set; }

        public double Fame { get; set; }

        public SProfile() {
        }

        /// <summary>
        /// Stores the given references as they are, so the lists are shared with the caller;
        /// nothing is checked here, and a null list only fails later in Write.
        /// </summary>
        public SProfile(List<int> tutorial, int purchaseNumber, List<com.cyrevex.dragracing.protocol.ladder.SCar> cars, double premium, double common, double fame) : this() {
            this.Tutorial = tutorial;
            this.PurchaseNumber = purchaseNumber;
            this.Cars = cars;
            this.Premium = premium;
            this.Common = common;
            this.Fame = fame;
        }

        public void Read (TProtocol iprot)
        {
            // One flag per required field. They record what arrived in this stream, regardless of
            // any values the properties held before Read was called.
            bool isset_tutorial = false;
            bool isset_purchaseNumber = false;
            bool isset_cars = false;
            bool isset_premium = false;
            bool isset_common = false;
            bool isset_fame = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                // Reads field headers until the stop marker; each case consumes its whole value
                // before ReadFieldEnd, so the next header starts at the right place.
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        // The type check catches a field with the right id but the wrong wire
                        // type: its value is skipped whole, the flag stays false, and the final
                        // check then throws.
                        if (field.Type == TType.List) {
                            {
                                // A fresh list replaces any earlier one, so if field 1 appears
                                // twice the last occurrence wins. Example: a list header with
                                // Count 3 runs the loop three times and appends three i32 values
                                // in order.
                                Tutorial = new List<int>();
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    int _elem2;
                                    _elem2 = iprot.ReadI32();
                                    Tutorial.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_tutorial = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            PurchaseNumber = iprot.ReadI32();
                            isset_purchaseNumber = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.List) {
                            {
                                // Each car starts empty and is filled by its own Read, which
                                // consumes exactly that element's bytes before the next element
                                // begins.
                                Cars = new List<com.cyrevex.dragracing.protocol.ladder.SCar>();
                                TList _list3 = iprot.ReadListBegin();
                                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                                {
                                    com.cyrevex.dragracing.protocol.ladder.SCar _elem5;
                                    _elem5 = new com.cyrevex.dragracing.protocol.ladder.SCar();
                                    _elem5.Read(iprot);
                                    Cars.Add(_elem5);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_cars = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Double) {
                            Premium = iprot.ReadDouble();
                            isset_premium = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.Double) {
                            Common = iprot.ReadDouble();
                            isset_common = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Double) {
                            Fame = iprot.ReadDouble();
                            isset_fame = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown ids are skipped, so a sender with extra fields can still be read.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // These checks run only after ReadStructEnd, so the whole struct is consumed before
            // rejection. Properties assigned during the loop stay set on this object when the
            // exception is thrown.
            if (!isset_tutorial)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_purchaseNumber)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_cars)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_premium)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_common)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_fame)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Writes every field unconditionally because all six are required; a null Tutorial or Cars
        /// throws here when its Count is read.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("SProfile");
            oprot.WriteStructBegin(struc);
            // One TField instance is reused: its name, type and id are overwritten before each
            // WriteFieldBegin.
            TField field = new TField();
            field.Name = "tutorial";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
                // The list header declares the element type and count before the elements, so the
                // count has to match the number of items written after it.
                oprot.WriteListBegin(new TList(TType.I32, Tutorial.Count));
                foreach (int _iter6 in Tutorial)
                {
                    oprot.WriteI32(_iter6);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "purchaseNumber";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(PurchaseNumber);
            oprot.WriteFieldEnd();
            field.Name = "cars";
            field.Type = TType.List;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            {
                oprot.WriteListBegin(new TList(TType.Struct, Cars.Count));
                foreach (com.cyrevex.dragracing.protocol.ladder.SCar _iter7 in Cars)
                {
                    _iter7.Write(oprot);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "premium";
            field.Type = TType.Double;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Premium);
            oprot.WriteFieldEnd();
            field.Name = "common";
            field.Type = TType.Double;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Common);
            oprot.WriteFieldEnd();
            field.Name = "fame";
            field.Type = TType.Double;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Fame);
            oprot.WriteFieldEnd();
            // Read's loop ends only at this stop marker; without it a reader would treat whatever
            // bytes follow as more fields.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Append on a list uses the list's own ToString, which gives its type name rather than its
        /// elements.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("SProfile(");
            __sb.Append(", Tutorial: ");
            __sb.Append(Tutorial);
            __sb.Append(", PurchaseNumber: ");
            __sb.Append(PurchaseNumber);
            __sb.Append(", Cars: ");
            __sb.Append(Cars);
            __sb.Append(", Premium: ");
            __sb.Append(Premium);
            __sb.Append(", Common: ");
            __sb.Append(Common);
            __sb.Append(", Fame: ");
            __sb.Append(Fame);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
