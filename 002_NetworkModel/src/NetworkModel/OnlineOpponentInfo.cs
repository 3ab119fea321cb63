/*
 * Serializes an opponent record made of four required fields and one optional profile over a
 * Thrift protocol. The four required values are plain properties with no presence flags. Write
 * always emits them, and Read records locally which ones it saw and rejects the record with a
 * TProtocolException if any is missing. Only Sprof follows the flag pattern: it is written when
 * its flag is set and its value is non-null.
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
    /// Payload a ladder race carries about its driver: name, car, gear log, avatar and profile summary.
    /// </summary>
    [Serializable]
    public class OnlineOpponentInfo : TBase
    {
        /// <summary>
        /// Only the optional profile has a backing field, because its setter must also raise
        /// __isset.sprof.
        /// </summary>
        private SProfile _sprof;

        /// <summary>
        /// Required on the wire: Write sends this and the next three properties unconditionally, so
        /// all four must be assigned before writing.
        /// </summary>
        public string PlayerName { get; set; }

        public Car CarInfo { get; set; }

        public RaceInfo RaceInfo { get; set; }

        public string AvatarUrl { get; set; }

        public SProfile Sprof
        {
            get
            {
                return _sprof;
            }
            set
            {
                __isset.sprof = true;
                this._sprof = value;
            }
        }

        /// <summary>
        /// Holds a flag for field 5 only; the required fields need none, because Write always emits
        /// them.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool sprof;
        }

        public OnlineOpponentInfo() {
        }

        /// <summary>
        /// Fills the four required fields; Sprof stays unset, so Write omits field 5 until Sprof is
        /// assigned.
        /// </summary>
        public OnlineOpponentInfo(string playerName, Car carInfo, RaceInfo raceInfo, string avatarUrl) : this() {
            this.PlayerName = playerName;
            this.CarInfo = carInfo;
            this.RaceInfo = raceInfo;
            this.AvatarUrl = avatarUrl;
        }

        /// <summary>
        /// Decodes fields until Stop, skipping unknown IDs and mismatched types, then checks that
        /// fields 1 to 4 all arrived. The checks run only after ReadStructEnd, so the whole struct
        /// is consumed before a missing field is reported.
        /// </summary>
        public void Read (TProtocol iprot)
        {
            // These locals, not the properties, record which required fields this call saw; a
            // value left on the object from an earlier read does not satisfy the check.
            bool isset_playerName = false;
            bool isset_carInfo = false;
            bool isset_raceInfo = false;
            bool isset_avatarUrl = false;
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
                        // A field with the right ID but another wire type is skipped and leaves
                        // isset_playerName false, so the read fails at the end.
                        if (field.Type == TType.String) {
                            PlayerName = iprot.ReadString();
                            isset_playerName = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Struct) {
                            CarInfo = new Car();
                            CarInfo.Read(iprot);
                            isset_carInfo = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Struct) {
                            RaceInfo = new RaceInfo();
                            RaceInfo.Read(iprot);
                            isset_raceInfo = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.String) {
                            AvatarUrl = iprot.ReadString();
                            isset_avatarUrl = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        // Field 5 is optional: when it is absent or mistyped, no check fails, and
                        // Sprof keeps its previous value and flag.
                        if (field.Type == TType.Struct) {
                            Sprof = new SProfile();
                            Sprof.Read(iprot);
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
            // The required fields are checked in ID order, and the first missing one throws.
            // Values read before the throw stay assigned, so a caught failure can leave the object
            // partly filled.
            if (!isset_playerName)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_carInfo)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_raceInfo)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_avatarUrl)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Writes fields 1 to 4 unconditionally in ID order, then the optional field 5, then the
        /// stop marker. CarInfo and RaceInfo must be non-null, because their nested Write is called
        /// on them directly.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("OnlineOpponentInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "playerName";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(PlayerName);
            oprot.WriteFieldEnd();
            field.Name = "carInfo";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            CarInfo.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "raceInfo";
            field.Type = TType.Struct;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            RaceInfo.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "avatarUrl";
            field.Type = TType.String;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(AvatarUrl);
            oprot.WriteFieldEnd();
            // The optional profile needs both its flag and a non-null value, matching the test in
            // ToString.
            if (Sprof != null && __isset.sprof) {
                field.Name = "sprof";
                field.Type = TType.Struct;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                Sprof.Write(oprot);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Always lists the four required values, printing &lt;null&gt; for a missing nested
        /// struct, and adds Sprof only under the same condition Write uses.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("OnlineOpponentInfo(");
            __sb.Append(", PlayerName: ");
            __sb.Append(PlayerName);
            __sb.Append(", CarInfo: ");
            __sb.Append(CarInfo== null ? "<null>" : CarInfo.ToString());
            __sb.Append(", RaceInfo: ");
            __sb.Append(RaceInfo== null ? "<null>" : RaceInfo.ToString());
            __sb.Append(", AvatarUrl: ");
            __sb.Append(AvatarUrl);
            if (Sprof != null && __isset.sprof) {
                __sb.Append(", Sprof: ");
                __sb.Append(Sprof== null ? "<null>" : Sprof.ToString());
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
