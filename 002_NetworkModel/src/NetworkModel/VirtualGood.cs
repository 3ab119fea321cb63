/*
 * Carries an item id and a list of payload strings over a Thrift protocol, and both fields are
 * required. Read collects the fields in any order, then throws INVALID_DATA once the struct has
 * ended if either one was missing. Write always emits both fields. A VirtualGood therefore
 * round-trips only with an id and a payload list present, even when that list is empty.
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
    /// A bought store item and the payloads of its purchases.
    /// </summary>
    [Serializable]
    public class VirtualGood : TBase
    {
        public string Id { get; set; }

        /// <summary>
        /// Plain auto-properties with no presence flags. Write reads both directly, so both must be
        /// assigned before writing.
        /// </summary>
        public List<string> Payloads { get; set; }

        public VirtualGood() {
        }

        public VirtualGood(string id, List<string> payloads) : this() {
            this.Id = id;
            this.Payloads = payloads;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_id = false;
            // Local presence tracking. An empty list on the wire still counts as present, because
            // the flag is set once per list and not per element.
            bool isset_payloads = false;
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
                        if (field.Type == TType.String) {
                            Id = iprot.ReadString();
                            isset_id = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                // A fresh list replaces any earlier value, so if ID 2 appears
                                // twice only the last list is kept.
                                Payloads = new List<string>();
                                TList _list0 = iprot.ReadListBegin();
                                // The element count comes from the list header, and each element
                                // is read as a bare string with no field header of its own. For a
                                // header with count 3, three strings are read in order, followed
                                // by ReadListEnd.
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    string _elem2;
                                    _elem2 = iprot.ReadString();
                                    Payloads.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                            // The flag is set only after ReadListEnd, so the field counts as
                            // present once its whole list has been read.
                            isset_payloads = true;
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
            // These checks run after ReadStructEnd, so the struct is fully consumed even when it
            // is rejected.
            if (!isset_id)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_payloads)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("VirtualGood");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "id";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Id);
            oprot.WriteFieldEnd();
            field.Name = "payloads";
            field.Type = TType.List;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            {
                // The header announces String as the element type and gives the count; each
                // payload then goes out as a bare string.
                oprot.WriteListBegin(new TList(TType.String, Payloads.Count));
                foreach (string _iter3 in Payloads)
                {
                    oprot.WriteString(_iter3);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("VirtualGood(");
            __sb.Append(", Id: ");
            __sb.Append(Id);
            __sb.Append(", Payloads: ");
            __sb.Append(Payloads);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
