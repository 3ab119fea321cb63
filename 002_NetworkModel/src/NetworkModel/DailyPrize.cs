/*
 * Holds a prize index and a 64-bit collection time and moves them over a Thrift protocol under
 * field IDs 1 and 2. Setters raise flags in __isset, Write emits only flagged fields, and Read
 * assigns through the setters, so a round trip keeps which fields were present.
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
    /// Index of the last daily prize and when it was collected (ticks).
    /// </summary>
    [Serializable]
    public class DailyPrize : TBase
    {
        private int _index;
        /// <summary>
        /// Read accepts field 2 only as I64; a value that arrives as I32 is skipped and leaves this
        /// field unchanged.
        /// </summary>
        private long _lastPrizeCollectedTime;

        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                __isset.index = true;
                this._index = value;
            }
        }

        public long LastPrizeCollectedTime
        {
            get
            {
                return _lastPrizeCollectedTime;
            }
            set
            {
                __isset.lastPrizeCollectedTime = true;
                this._lastPrizeCollectedTime = value;
            }
        }

        /// <summary>
        /// Flags raised by the setters and never cleared here; a fresh instance writes no fields at
        /// all.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool index;
            public bool lastPrizeCollectedTime;
        }

        public DailyPrize() {
        }

        /// <summary>
        /// Loops until the stop marker; fields missing from the stream keep their earlier values
        /// and flags, since nothing is reset first.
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
                        if (field.Type == TType.I32) {
                            Index = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I64) {
                            LastPrizeCollectedTime = iprot.ReadI64();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown IDs are skipped whole so the stream stays aligned.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Emits each flagged field in ID order and finishes with the stop marker Read waits for.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DailyPrize");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Written whenever flagged, so an Index set to 0 still goes out.
            if (__isset.index) {
                field.Name = "index";
                field.Type = TType.I32;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(Index);
                oprot.WriteFieldEnd();
            }
            if (__isset.lastPrizeCollectedTime) {
                field.Name = "lastPrizeCollectedTime";
                field.Type = TType.I64;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI64(LastPrizeCollectedTime);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Prints only flagged fields, each prefixed by a comma.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DailyPrize(");
            if (__isset.index) {
                __sb.Append(", Index: ");
                __sb.Append(Index);
            }
            if (__isset.lastPrizeCollectedTime) {
                __sb.Append(", LastPrizeCollectedTime: ");
                __sb.Append(LastPrizeCollectedTime);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
