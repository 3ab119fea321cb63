/*
 * Wraps the single required decal id of one layer and serialises it as Thrift field 1. Read
 * accepts fields in any order and skips anything unknown or wrongly typed. It throws INVALID_DATA
 * when no integer field 1 arrived, so an instance read from the stream always carries a decal id
 * taken from it.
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
    /// A decal layer on one side.
    /// </summary>
    [Serializable]
    public class DecalLayer : TBase
    {
        public int DecalId { get; set; }

        public DecalLayer() {
        }

        /// <summary>
        /// The parameterless constructor leaves DecalId at 0, and Write always emits it, so an
        /// instance that was never assigned still writes a decal id of 0.
        /// </summary>
        public DecalLayer(int decalId) : this() {
            this.DecalId = decalId;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_decalId = false;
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
                            // If field 1 appears more than once, the last value wins; the flag
                            // needs only one valid occurrence.
                            DecalId = iprot.ReadI32();
                            isset_decalId = true;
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
            // The check runs after ReadStructEnd, so the whole struct has been consumed even when
            // the read fails.
            if (!isset_decalId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DecalLayer");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "decalId";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(DecalId);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DecalLayer(");
            __sb.Append(", DecalId: ");
            __sb.Append(DecalId);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
