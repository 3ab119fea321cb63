/*
 * Describes one social network entry as a Thrift struct. The string id (field 1) is required, and
 * the two flags openUrl (2) and gaveReward (3) are optional. Read throws INVALID_DATA after the
 * struct ends if no id arrived, and it records the flags through their setters into __isset. Write
 * always emits the id and emits each flag only when it was assigned.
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
    /// Follow-reward state of one social network.
    /// </summary>
    [Serializable]
    public class SocialData : TBase
    {
        private bool _openUrl;
        private bool _gaveReward;

        /// <summary>
        /// Plain auto-property with no presence flag because the id is required: Write always emits
        /// it, and Read rejects a struct that lacks it.
        /// </summary>
        public string Id { get; set; }

        public bool OpenUrl
        {
            get
            {
                return _openUrl;
            }
            set
            {
                // Assigning false still marks the flag, so an explicit false is written, while a
                // flag that was never assigned is omitted.
                __isset.openUrl = true;
                this._openUrl = value;
            }
        }

        public bool GaveReward
        {
            get
            {
                return _gaveReward;
            }
            set
            {
                __isset.gaveReward = true;
                this._gaveReward = value;
            }
        }

        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool openUrl;
            public bool gaveReward;
        }

        public SocialData() {
        }

        /// <summary>
        /// Sets only the id; both flags stay unmarked and are left out of Write until they are
        /// assigned.
        /// </summary>
        public SocialData(string id) : this() {
            this.Id = id;
        }

        public void Read (TProtocol iprot)
        {
            // Only the id needs a local flag; the optional booleans record their presence through
            // their setters.
            bool isset_id = false;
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
                        // An id with a non-string wire type is skipped, which leaves isset_id
                        // false and makes Read throw at the end.
                        if (field.Type == TType.String) {
                            Id = iprot.ReadString();
                            isset_id = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Bool) {
                            OpenUrl = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Bool) {
                            GaveReward = iprot.ReadBool();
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
            if (!isset_id)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Example: new SocialData(id) followed by GaveReward = true writes field 1, then field 3,
        /// then the stop marker, and field 2 is absent.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("SocialData");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "id";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Id);
            oprot.WriteFieldEnd();
            if (__isset.openUrl) {
                field.Name = "openUrl";
                field.Type = TType.Bool;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(OpenUrl);
                oprot.WriteFieldEnd();
            }
            if (__isset.gaveReward) {
                field.Name = "gaveReward";
                field.Type = TType.Bool;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(GaveReward);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Follows Write: the id always appears, and each flag appears only when it was assigned.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("SocialData(");
            __sb.Append(", Id: ");
            __sb.Append(Id);
            if (__isset.openUrl) {
                __sb.Append(", OpenUrl: ");
                __sb.Append(OpenUrl);
            }
            if (__isset.gaveReward) {
                __sb.Append(", GaveReward: ");
                __sb.Append(GaveReward);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
