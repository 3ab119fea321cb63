/*
 * Holds support-request and advertising-registration state as a Thrift struct whose five fields
 * are all optional. Each property setter marks its field in the public __isset struct. Write and
 * ToString emit only marked fields and also skip reference values that are null. Read assigns
 * through the same setters, so a decoded object reports exactly which fields arrived. Read never
 * throws for missing fields, and it skips unknown ids and fields with a mismatched wire type.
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
    /// Open support request and advertising-id registration.
    /// </summary>
    [Serializable]
    public class ServiceData : TBase
    {
        /// <summary>
        /// The backing fields stay private so that every assignment goes through a setter that
        /// records presence.
        /// </summary>
        private string _requestId;
        private long _requestTime;
        private bool _profileCheck;
        private bool _adIdRegistred;
        private AdInfo _adInfo;

        public string RequestId
        {
            get
            {
                return _requestId;
            }
            set
            {
                __isset.requestId = true;
                this._requestId = value;
            }
        }

        public long RequestTime
        {
            get
            {
                return _requestTime;
            }
            set
            {
                // Value types cannot be null, so for RequestTime, ProfileCheck and AdIdRegistred
                // the flag alone decides whether the field is written; setting 0 or false still
                // sends it.
                __isset.requestTime = true;
                this._requestTime = value;
            }
        }

        public bool ProfileCheck
        {
            get
            {
                return _profileCheck;
            }
            set
            {
                __isset.profileCheck = true;
                this._profileCheck = value;
            }
        }

        public bool AdIdRegistred
        {
            get
            {
                return _adIdRegistred;
            }
            set
            {
                __isset.adIdRegistred = true;
                this._adIdRegistred = value;
            }
        }

        public AdInfo AdInfo
        {
            get
            {
                return _adInfo;
            }
            set
            {
                __isset.adInfo = true;
                this._adInfo = value;
            }
        }

        /// <summary>
        /// All flags start false, so a new ServiceData writes only the stop marker and its ToString
        /// gives "ServiceData()".
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool requestId;
            public bool requestTime;
            public bool profileCheck;
            public bool adIdRegistred;
            public bool adInfo;
        }

        public ServiceData() {
        }

        /// <summary>
        /// Matches fields by id and wire type. Fields may come in any order, and a repeated id
        /// overwrites the earlier value.
        /// </summary>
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
                        if (field.Type == TType.String) {
                            RequestId = iprot.ReadString();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I64) {
                            RequestTime = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Bool) {
                            ProfileCheck = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Bool) {
                            AdIdRegistred = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        // A new AdInfo is created for each occurrence and fills itself from the
                        // stream before the next field header is read.
                        if (field.Type == TType.Struct) {
                            AdInfo = new AdInfo();
                            AdInfo.Read(iprot);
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

        /// <summary>
        /// Emits the fields in id order 1 to 5. Example: after setting only ProfileCheck = false,
        /// the output holds just field 3 with value false, followed by the stop marker.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("ServiceData");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // A RequestId set to null is marked but still skipped, so on the other side it reads
            // back as unset.
            if (RequestId != null && __isset.requestId) {
                field.Name = "requestId";
                field.Type = TType.String;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteString(RequestId);
                oprot.WriteFieldEnd();
            }
            if (__isset.requestTime) {
                field.Name = "requestTime";
                field.Type = TType.I64;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(RequestTime);
                oprot.WriteFieldEnd();
            }
            if (__isset.profileCheck) {
                field.Name = "profileCheck";
                field.Type = TType.Bool;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(ProfileCheck);
                oprot.WriteFieldEnd();
            }
            if (__isset.adIdRegistred) {
                field.Name = "adIdRegistred";
                field.Type = TType.Bool;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(AdIdRegistred);
                oprot.WriteFieldEnd();
            }
            if (AdInfo != null && __isset.adInfo) {
                field.Name = "adInfo";
                field.Type = TType.Struct;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                AdInfo.Write(oprot);
                oprot.WriteFieldEnd();
            }
            // The stop marker is written even when no field was, so a reader always finds the end
            // of the struct.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Applies the same presence rules as Write, so the text lists exactly the fields that
        /// would be sent.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("ServiceData(");
            if (RequestId != null && __isset.requestId) {
                __sb.Append(", RequestId: ");
                __sb.Append(RequestId);
            }
            if (__isset.requestTime) {
                __sb.Append(", RequestTime: ");
                __sb.Append(RequestTime);
            }
            if (__isset.profileCheck) {
                __sb.Append(", ProfileCheck: ");
                __sb.Append(ProfileCheck);
            }
            if (__isset.adIdRegistred) {
                __sb.Append(", AdIdRegistred: ");
                __sb.Append(AdIdRegistred);
            }
            if (AdInfo != null && __isset.adInfo) {
                __sb.Append(", AdInfo: ");
                __sb.Append(AdInfo== null ? "<null>" : AdInfo.ToString());
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
