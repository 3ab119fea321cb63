/*
 * Wire form of a single upgrade card: two required integers, category and grade. Unlike the
 * optional-field structs, it keeps no presence flags. Write always emits both fields, and Read
 * throws when either is absent, so a card round-trips only as a complete pair. Upgrades reads and
 * writes whole lists of these cards by calling Read and Write on each element in turn.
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
    /// An upgrade part: category and grade as UpgradeData2 enum values.
    /// </summary>
    [Serializable]
    public class UpgradeCard : TBase
    {
        public int Category { get; set; }

        public int Grade { get; set; }

        public UpgradeCard() {
        }

        public UpgradeCard(int category, int grade) : this() {
            this.Category = category;
            this.Grade = grade;
        }

        public void Read (TProtocol iprot)
        {
            // Local flags record which required fields arrived. They are checked only after the
            // Stop marker, so field order on the wire does not matter.
            bool isset_category = false;
            bool isset_grade = false;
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
                            Category = iprot.ReadI32();
                            isset_category = true;
                        } else { 
                            // A mistyped field is skipped and its flag stays false, so it later
                            // triggers the INVALID_DATA exception.
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            Grade = iprot.ReadI32();
                            isset_grade = true;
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
            // Both fields are required. Because the check runs after ReadStructEnd, a rejected
            // card has already been fully consumed from the stream.
            if (!isset_category)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_grade)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("UpgradeCard");
            oprot.WriteStructBegin(struc);
            // One TField instance is reused for both field headers; only the name, type and ID
            // change between them.
            TField field = new TField();
            field.Name = "category";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Category);
            oprot.WriteFieldEnd();
            field.Name = "grade";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(Grade);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("UpgradeCard(");
            // Both fields always appear in the text, since neither can be absent.
            __sb.Append(", Category: ");
            __sb.Append(Category);
            __sb.Append(", Grade: ");
            __sb.Append(Grade);
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
