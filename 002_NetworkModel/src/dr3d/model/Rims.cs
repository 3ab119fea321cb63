/*
 * Carries a single rim id as a Thrift struct with one required 32-bit field, id 1. Write sends
 * that field and then a stop marker. Read loops over the incoming fields until the stop marker,
 * keeps id 1 only when it arrives as I32, and skips anything else. If the id never came, Read
 * throws INVALID_DATA after the whole struct has been consumed.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace dr3d.model
{
    /// <summary>
    /// Rims on the car.
    /// </summary>
    [Serializable]
    public class Rims : TBase
    {
        public int RimsId { get; set; }

        public Rims() {
        }

        /// <summary>
        /// Chains to the parameterless constructor, which sets nothing, then stores the id as
        /// given; unlike Read, nothing here requires or checks a value.
        /// </summary>
        public Rims(int rimsId) : this() {
            this.RimsId = rimsId;
        }

        public void Read (TProtocol iprot)
        {
            // Set only by a field 1 of type I32; a struct without one is still read to its end
            // before the exception below.
            bool isset_rimsId = false;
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
                        if (field.Type == TType.I32) {
                            RimsId = iprot.ReadI32();
                            isset_rimsId = true;
                        } else { 
                            // A field 1 with another wire type is skipped rather than read, so it
                            // counts as missing and ends in INVALID_DATA.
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
            if (!isset_rimsId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Rims");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "rimsId";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(RimsId);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Rims(");
            __sb.Append(", RimsId: ");
            __sb.Append(RimsId);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
