/*
 * Holds a list of doubles and moves it to and from a Thrift protocol stream as field 1,
 * "typeTime". Read requires the field to arrive as a list and throws INVALID_DATA otherwise. Write
 * always emits the field, so TypeTime must be non-null before writing.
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
    /// Times over one distance, indexed by Settings.TimeType.
    /// </summary>
    [Serializable]
    public class DragTime : TBase
    {
        /// <summary>
        /// Element order is kept through Write and Read, so each position means the same thing
        /// after a round trip.
        /// </summary>
        public List<double> TypeTime { get; set; }

        public DragTime() {
        }

        public DragTime(List<double> typeTime) : this() {
            this.TypeTime = typeTime;
        }

        public void Read (TProtocol iprot)
        {
            // Becomes true only when field 1 arrives with the list type. A field 1 of any other
            // type is skipped and leaves this false, so the read ends in an exception once the
            // struct is closed.
            bool isset_typeTime = false;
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
                                // A fresh list replaces any earlier TypeTime, so reading into a
                                // reused object never appends to old values. If field 1 appears
                                // twice, the last one wins.
                                TypeTime = new List<double>();
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    double _elem2;
                                    _elem2 = iprot.ReadDouble();
                                    TypeTime.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_typeTime = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown field ids are skipped rather than rejected, so data that carries
                    // extra fields still reads.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            if (!isset_typeTime)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DragTime");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "typeTime";
            field.Type = TType.List;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            {
                // The list header carries the element type and the count. TypeTime.Count throws a
                // NullReferenceException if TypeTime was never assigned.
                oprot.WriteListBegin(new TList(TType.Double, TypeTime.Count));
                foreach (double _iter3 in TypeTime)
                {
                    oprot.WriteDouble(_iter3);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DragTime(");
            __sb.Append(", TypeTime: ");
            // Appends the list object itself, and List<double>.ToString gives its type name, so
            // the elements do not appear in the text.
            __sb.Append(TypeTime);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
