/*
 * Carries one decal or rim reference, an integer id plus an asset name, and moves it to and from a
 * Thrift protocol stream. Read and Write mirror each other on field ids 1 and 2. Read insists that
 * both fields arrived before it returns, so every instance read from the wire has both set.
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
    /// A decal or rim asset.
    /// </summary>
    [Serializable]
    public class CustomizationAsset : TBase
    {
        public int Id { get; set; }

        public string AssetName { get; set; }

        public CustomizationAsset() {
        }

        /// <summary>
        /// Fills both required fields at once; the parameterless constructor leaves Id at 0 and
        /// AssetName null until they are assigned.
        /// </summary>
        public CustomizationAsset(int id, string assetName) : this() {
            this.Id = id;
            this.AssetName = assetName;
        }

        /// <summary>
        /// Loops field by field until the Stop marker and matches on field id rather than position,
        /// so fields may arrive in any order and a repeated id overwrites the earlier value. A
        /// known id with an unexpected wire type, or an unknown id, is skipped rather than failing.
        /// </summary>
        public void Read (TProtocol iprot)
        {
            bool isset_id = false;
            bool isset_assetName = false;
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
                            Id = iprot.ReadI32();
                            isset_id = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.String) {
                            AssetName = iprot.ReadString();
                            isset_assetName = true;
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
            // Both checks run only after the whole struct has been consumed, so the stream is
            // already past this struct even when INVALID_DATA is thrown.
            if (!isset_id)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_assetName)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("CustomizationAsset");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "id";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Id);
            oprot.WriteFieldEnd();
            field.Name = "assetName";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(AssetName);
            oprot.WriteFieldEnd();
            // The Stop marker is what ends the field loop in the matching Read on the receiving
            // side.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("CustomizationAsset(");
            __sb.Append(", Id: ");
            __sb.Append(Id);
            __sb.Append(", AssetName: ");
            __sb.Append(AssetName);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
