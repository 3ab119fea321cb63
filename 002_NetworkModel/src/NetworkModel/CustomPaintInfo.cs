/*
 * Describes one custom car look by four required integer ids plus an optional thumbnail flag, and
 * moves it over a Thrift protocol. The four ids are plain auto-properties with no flags: Write
 * always emits them, and Read throws TProtocolException if any of them is missing from the stream.
 * Only NeedGenerateThumbnail is tracked in __isset and written only after it has been assigned.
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
    /// Ids the custom preset of a car takes its paint, wheels and decals from.
    /// </summary>
    [Serializable]
    public class CustomPaintInfo : TBase
    {
        private bool _needGenerateThumbnail;

        /// <summary>
        /// Required field 1; it has no flag, so an id that was never assigned is written as its
        /// default 0.
        /// </summary>
        public int PaintId { get; set; }

        public int WheelPaintId { get; set; }

        public int DecalSetId { get; set; }

        public int OriginalPresetId { get; set; }

        public bool NeedGenerateThumbnail
        {
            get
            {
                return _needGenerateThumbnail;
            }
            set
            {
                __isset.needGenerateThumbnail = true;
                this._needGenerateThumbnail = value;
            }
        }

        /// <summary>
        /// Tracks only the optional thumbnail field; the four ids are always treated as present.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool needGenerateThumbnail;
        }

        public CustomPaintInfo() {
        }

        /// <summary>
        /// Sets the four required ids; NeedGenerateThumbnail stays unflagged, and so unwritten,
        /// until it is assigned.
        /// </summary>
        public CustomPaintInfo(int paintId, int wheelPaintId, int decalSetId, int originalPresetId) : this() {
            this.PaintId = paintId;
            this.WheelPaintId = wheelPaintId;
            this.DecalSetId = decalSetId;
            this.OriginalPresetId = originalPresetId;
        }

        public void Read (TProtocol iprot)
        {
            // These flags are local to each call, so even an instance whose ids were set earlier
            // must receive all four from this stream, or the checks after the loop throw.
            bool isset_paintId = false;
            bool isset_wheelPaintId = false;
            bool isset_decalSetId = false;
            bool isset_originalPresetId = false;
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
                        // A wrong wire type is skipped and leaves the local flag false, so a type
                        // mismatch on a required id ends in INVALID_DATA.
                        if (field.Type == TType.I32) {
                            PaintId = iprot.ReadI32();
                            isset_paintId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            WheelPaintId = iprot.ReadI32();
                            isset_wheelPaintId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I32) {
                            DecalSetId = iprot.ReadI32();
                            isset_decalSetId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            OriginalPresetId = iprot.ReadI32();
                            isset_originalPresetId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        // The optional field goes through its setter, which raises
                        // __isset.needGenerateThumbnail so Write will send it back.
                        if (field.Type == TType.Bool) {
                            NeedGenerateThumbnail = iprot.ReadBool();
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
            // These checks run only after ReadStructEnd, so the whole struct is consumed before
            // any exception is thrown; ids read before the failure stay assigned on the instance.
            if (!isset_paintId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_wheelPaintId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_decalSetId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_originalPresetId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Writes the four ids unconditionally in ID order, then the thumbnail flag only if it was
        /// assigned, then the stop marker.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("CustomPaintInfo");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "paintId";
            field.Type = TType.I32;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(PaintId);
            oprot.WriteFieldEnd();
            field.Name = "wheelPaintId";
            field.Type = TType.I32;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(WheelPaintId);
            oprot.WriteFieldEnd();
            field.Name = "decalSetId";
            field.Type = TType.I32;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(DecalSetId);
            oprot.WriteFieldEnd();
            field.Name = "originalPresetId";
            field.Type = TType.I32;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(OriginalPresetId);
            oprot.WriteFieldEnd();
            // When unassigned, the field is left out entirely rather than written as false.
            if (__isset.needGenerateThumbnail) {
                field.Name = "needGenerateThumbnail";
                field.Type = TType.Bool;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(NeedGenerateThumbnail);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Always prints the four ids and adds the thumbnail flag only when it is set; output
        /// starts "CustomPaintInfo(, PaintId: ".
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("CustomPaintInfo(");
            __sb.Append(", PaintId: ");
            __sb.Append(PaintId);
            __sb.Append(", WheelPaintId: ");
            __sb.Append(WheelPaintId);
            __sb.Append(", DecalSetId: ");
            __sb.Append(DecalSetId);
            __sb.Append(", OriginalPresetId: ");
            __sb.Append(OriginalPresetId);
            if (__isset.needGenerateThumbnail) {
                __sb.Append(", NeedGenerateThumbnail: ");
                __sb.Append(NeedGenerateThumbnail);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
