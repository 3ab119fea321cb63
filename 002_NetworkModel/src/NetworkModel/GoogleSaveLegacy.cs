/*
 * Holds the same four required fields as GoogleSave (a device id, two 64-bit balances and a nested
 * profile) and moves them across a Thrift protocol. Here the profile is a ProfileLegacy, and there
 * are no optional fields. Read accepts only ids 1–4 with their expected wire types and skips every
 * other field, including the bought counters 5 and 6 that GoogleSave carries. A missing required
 * field raises INVALID_DATA once the struct ends. Write always emits all four fields.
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
    /// Cloud save of the old layout, holding a ProfileLegacy.
    /// </summary>
    [Serializable]
    public class GoogleSaveLegacy : TBase
    {
        public string DeviceId { get; set; }

        public long CommonMoney { get; set; }

        public long PremiumMoney { get; set; }

        /// <summary>
        /// Read fills this with a fresh ProfileLegacy through ProfileLegacy.Read, so the nested
        /// struct on the wire must follow that type's layout.
        /// </summary>
        public ProfileLegacy Profile { get; set; }

        public GoogleSaveLegacy() {
        }

        public GoogleSaveLegacy(string deviceId, long commonMoney, long premiumMoney, ProfileLegacy profile) : this() {
            this.DeviceId = deviceId;
            this.CommonMoney = commonMoney;
            this.PremiumMoney = premiumMoney;
            this.Profile = profile;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_deviceId = false;
            bool isset_commonMoney = false;
            bool isset_premiumMoney = false;
            // One local flag per required field. Each is raised only when its field arrives with
            // the expected wire type.
            bool isset_profile = false;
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
                            // Must arrive as a string; any other type for id 1 is skipped, and the
                            // read then fails at the checks below.
                            DeviceId = iprot.ReadString();
                            isset_deviceId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I64) {
                            CommonMoney = iprot.ReadI64();
                            isset_commonMoney = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I64) {
                            PremiumMoney = iprot.ReadI64();
                            isset_premiumMoney = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Struct) {
                            // A new ProfileLegacy is created for each read, so earlier profile
                            // data on this object is replaced, not merged.
                            Profile = new ProfileLegacy();
                            Profile.Read(iprot);
                            isset_profile = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Ids 5 and 6 land here, so reading a record that holds bought counters drops
                    // them without error.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // The checks all raise the same INVALID_DATA code, so the exception does not say which
            // field was missing. Fields already read stay assigned on this object.
            if (!isset_deviceId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_commonMoney)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_premiumMoney)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_profile)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("GoogleSaveLegacy");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "deviceId";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            // DeviceId is written without a null check and must be set before Write.
            oprot.WriteString(DeviceId);
            oprot.WriteFieldEnd();
            field.Name = "commonMoney";
            field.Type = TType.I64;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(CommonMoney);
            oprot.WriteFieldEnd();
            field.Name = "premiumMoney";
            field.Type = TType.I64;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(PremiumMoney);
            oprot.WriteFieldEnd();
            field.Name = "profile";
            field.Type = TType.Struct;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            // Calls Write on the nested profile directly. A null Profile fails here, after fields
            // 1–3 have already gone to the stream.
            Profile.Write(oprot);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("GoogleSaveLegacy(");
            __sb.Append(", DeviceId: ");
            __sb.Append(DeviceId);
            __sb.Append(", CommonMoney: ");
            __sb.Append(CommonMoney);
            __sb.Append(", PremiumMoney: ");
            __sb.Append(PremiumMoney);
            __sb.Append(", Profile: ");
            // Prints "<null>" for a missing profile instead of throwing, unlike Write.
            __sb.Append(Profile== null ? "<null>" : Profile.ToString());
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
