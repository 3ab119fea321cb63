/*
 * Holds the state of one offer and moves it over a Thrift protocol: id, car name, preset id, start
 * and end dates, accept and shown flags, and a purchase start value. All eight fields are
 * required. Write always emits fields 1–8 in id order, and Read throws INVALID_DATA after the
 * struct if any field is missing or arrived with an unexpected wire type. There are no optional
 * fields and no __isset flags, so a partial offer cannot be sent. The three 64-bit values pass
 * through unchanged as raw numbers.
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
    /// State of one offer, keyed by offer id in Profile.OfferData; dates are ticks.
    /// </summary>
    [Serializable]
    public class OfferData : TBase
    {
        /// <summary>
        /// Id and CarName are written without null checks, so both must be set before Write.
        /// </summary>
        public string Id { get; set; }

        public string CarName { get; set; }

        public int PresetId { get; set; }

        /// <summary>
        /// Nothing here ties StartDate to EndDate. A record whose EndDate precedes its StartDate
        /// serializes and reads back as-is.
        /// </summary>
        public long StartDate { get; set; }

        public long EndDate { get; set; }

        /// <summary>
        /// Both flags are required on the wire, so false is always sent explicitly as a value.
        /// </summary>
        public bool Accept { get; set; }

        public bool WasShowed { get; set; }

        /// <summary>
        /// A 64-bit value like the dates, read and written as I64 at field 8.
        /// </summary>
        public long StartPurchase { get; set; }

        public OfferData() {
        }

        /// <summary>
        /// Sets all eight required fields at once. The parameterless constructor leaves Id and
        /// CarName null, and they must be filled before Write.
        /// </summary>
        public OfferData(string id, string carName, int presetId, long startDate, long endDate, bool accept, bool wasShowed, long startPurchase) : this() {
            this.Id = id;
            this.CarName = carName;
            this.PresetId = presetId;
            this.StartDate = startDate;
            this.EndDate = endDate;
            this.Accept = accept;
            this.WasShowed = wasShowed;
            this.StartPurchase = startPurchase;
        }

        public void Read (TProtocol iprot)
        {
            // Eight local flags, one per field. Each is raised only when its field arrives with
            // the expected wire type.
            bool isset_id = false;
            bool isset_carName = false;
            bool isset_presetId = false;
            bool isset_startDate = false;
            bool isset_endDate = false;
            bool isset_accept = false;
            bool isset_wasShowed = false;
            bool isset_startPurchase = false;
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
                        if (field.Type == TType.String) {
                            CarName = iprot.ReadString();
                            isset_carName = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        // PresetId must arrive as I32. An I64 or any other type is skipped rather
                        // than narrowed, and the read then fails at the checks.
                        if (field.Type == TType.I32) {
                            PresetId = iprot.ReadI32();
                            isset_presetId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I64) {
                            StartDate = iprot.ReadI64();
                            isset_startDate = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I64) {
                            EndDate = iprot.ReadI64();
                            isset_endDate = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Bool) {
                            // Accept and WasShowed must arrive as Bool. Any other type leaves
                            // their flags false, and the read fails.
                            Accept = iprot.ReadBool();
                            isset_accept = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.Bool) {
                            WasShowed = iprot.ReadBool();
                            isset_wasShowed = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.I64) {
                            StartPurchase = iprot.ReadI64();
                            isset_startPurchase = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Ids beyond 8 are skipped, so extra fields in incoming data are tolerated.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // The checks run only after ReadStructEnd, so the struct is fully consumed even when
            // the read fails. Fields read before the failure stay assigned on this object.
            if (!isset_id)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_carName)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_presetId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_startDate)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_endDate)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_accept)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_wasShowed)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_startPurchase)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("OfferData");
            oprot.WriteStructBegin(struc);
            // One TField object is reused for every field, with its name, type and id reset before
            // each WriteFieldBegin.
            TField field = new TField();
            field.Name = "id";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Id);
            oprot.WriteFieldEnd();
            field.Name = "carName";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(CarName);
            oprot.WriteFieldEnd();
            field.Name = "presetId";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(PresetId);
            oprot.WriteFieldEnd();
            field.Name = "startDate";
            field.Type = TType.I64;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(StartDate);
            oprot.WriteFieldEnd();
            field.Name = "endDate";
            field.Type = TType.I64;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(EndDate);
            oprot.WriteFieldEnd();
            field.Name = "accept";
            field.Type = TType.Bool;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Accept);
            oprot.WriteFieldEnd();
            field.Name = "wasShowed";
            field.Type = TType.Bool;
            field.ID = 7;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(WasShowed);
            oprot.WriteFieldEnd();
            field.Name = "startPurchase";
            field.Type = TType.I64;
            field.ID = 8;
            oprot.WriteFieldBegin(field);
            // Field 8 closes the struct. The stop marker follows, because every field is required
            // and always written.
            oprot.WriteI64(StartPurchase);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            // Every field is printed without a presence check. The three 64-bit values appear as
            // raw numbers, not formatted dates.
            StringBuilder __sb = new StringBuilder("OfferData(");
            __sb.Append(", Id: ");
            __sb.Append(Id);
            __sb.Append(", CarName: ");
            __sb.Append(CarName);
            __sb.Append(", PresetId: ");
            __sb.Append(PresetId);
            __sb.Append(", StartDate: ");
            __sb.Append(StartDate);
            __sb.Append(", EndDate: ");
            __sb.Append(EndDate);
            __sb.Append(", Accept: ");
            __sb.Append(Accept);
            __sb.Append(", WasShowed: ");
            __sb.Append(WasShowed);
            __sb.Append(", StartPurchase: ");
            __sb.Append(StartPurchase);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
