// Stand-in for the Apache Thrift C# runtime (synchronous API): TCompactProtocol, Thrift's compact wire format
// (zigzag varints, field-id deltas packed with the type nibble, booleans folded into field headers,
// little-endian doubles, 0x82 message headers).
using System;
using System.Collections.Generic;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TCompactProtocol : TProtocol
    {
        const byte PROTOCOL_ID = 0x82, VERSION = 1, VERSION_MASK = 0x1f, TYPE_MASK = 0xe0, TYPE_BITS = 0x07;
        const int TYPE_SHIFT_AMOUNT = 5;

        // Compact type codes, indexed by TType where a mapping exists.
        const byte CT_STOP = 0, CT_TRUE = 1, CT_FALSE = 2, CT_BYTE = 3, CT_I16 = 4, CT_I32 = 5, CT_I64 = 6,
            CT_DOUBLE = 7, CT_BINARY = 8, CT_LIST = 9, CT_SET = 10, CT_MAP = 11, CT_STRUCT = 12;

        private readonly Stack<short> lastField = new Stack<short>();
        private short lastFieldId;
        private TField? pendingBoolField;   // written together with its value by WriteBool
        private bool? pendingBoolValue;     // read together with its field header
        private readonly byte[] buf = new byte[10];

        public TCompactProtocol(TTransport trans) : base(trans) { }

        static byte CompactType(TType t)
        {
            switch (t)
            {
                case TType.Stop: return CT_STOP;
                case TType.Bool: return CT_TRUE;
                case TType.Byte: return CT_BYTE;
                case TType.I16: return CT_I16;
                case TType.I32: return CT_I32;
                case TType.I64: return CT_I64;
                case TType.Double: return CT_DOUBLE;
                case TType.String: return CT_BINARY;
                case TType.List: return CT_LIST;
                case TType.Set: return CT_SET;
                case TType.Map: return CT_MAP;
                case TType.Struct: return CT_STRUCT;
            }
            throw new TProtocolException(TProtocolException.INVALID_DATA, "Type has no compact form: " + t);
        }

        static TType ThriftType(byte ct)
        {
            switch (ct)
            {
                case CT_STOP: return TType.Stop;
                case CT_TRUE: case CT_FALSE: return TType.Bool;
                case CT_BYTE: return TType.Byte;
                case CT_I16: return TType.I16;
                case CT_I32: return TType.I32;
                case CT_I64: return TType.I64;
                case CT_DOUBLE: return TType.Double;
                case CT_BINARY: return TType.String;
                case CT_LIST: return TType.List;
                case CT_SET: return TType.Set;
                case CT_MAP: return TType.Map;
                case CT_STRUCT: return TType.Struct;
            }
            throw new TProtocolException(TProtocolException.INVALID_DATA, "Unknown compact type: " + ct);
        }

        // ---- writing ----
        void PutByte(byte b) { buf[0] = b; trans.Write(buf, 0, 1); }

        void PutVarint(ulong n)
        {
            int i = 0;
            while (n >= 0x80) { buf[i++] = (byte)(n | 0x80); n >>= 7; }
            buf[i++] = (byte)n;
            trans.Write(buf, 0, i);
        }

        static uint ZigZag32(int n) { return (uint)((n << 1) ^ (n >> 31)); }
        static ulong ZigZag64(long n) { return (ulong)((n << 1) ^ (n >> 63)); }

        public override void WriteMessageBegin(TMessage message)
        {
            PutByte(PROTOCOL_ID);
            PutByte((byte)((VERSION & VERSION_MASK) | (((int)message.Type << TYPE_SHIFT_AMOUNT) & TYPE_MASK)));
            PutVarint((uint)message.SeqID);
            WriteString(message.Name);
        }

        public override void WriteMessageEnd() { }

        public override void WriteStructBegin(TStruct struc) { lastField.Push(lastFieldId); lastFieldId = 0; }
        public override void WriteStructEnd() { lastFieldId = lastField.Pop(); }

        public override void WriteFieldBegin(TField field)
        {
            if (field.Type == TType.Bool) pendingBoolField = field;
            else PutFieldHeader(field, CompactType(field.Type));
        }

        void PutFieldHeader(TField field, byte type)
        {
            if (field.ID > lastFieldId && field.ID - lastFieldId <= 15)
                PutByte((byte)(((field.ID - lastFieldId) << 4) | type));
            else
            {
                PutByte(type);
                WriteI16(field.ID);
            }
            lastFieldId = field.ID;
        }

        public override void WriteFieldEnd() { }
        public override void WriteFieldStop() { PutByte(CT_STOP); }

        public override void WriteMapBegin(TMap map)
        {
            if (map.Count == 0) PutByte(0);
            else
            {
                PutVarint((uint)map.Count);
                PutByte((byte)((CompactType(map.KeyType) << 4) | CompactType(map.ValueType)));
            }
        }

        public override void WriteMapEnd() { }
        /// <summary>
        /// The library's TCompactProtocol also has WriteSetBegin and WriteSetEnd, which write the
        /// same size-and-type header as lists; this stub has neither, so only the reading side
        /// handles sets.
        /// </summary>
        public override void WriteListBegin(TList list) { PutCollectionBegin(list.ElementType, list.Count); }
        public override void WriteListEnd() { }

        void PutCollectionBegin(TType elemType, int size)
        {
            if (size <= 14) PutByte((byte)((size << 4) | CompactType(elemType)));
            else
            {
                PutByte((byte)(0xf0 | CompactType(elemType)));
                PutVarint((uint)size);
            }
        }

        public override void WriteBool(bool b)
        {
            byte ct = b ? CT_TRUE : CT_FALSE;
            if (pendingBoolField.HasValue)
            {
                PutFieldHeader(pendingBoolField.Value, ct);
                pendingBoolField = null;
            }
            else PutByte(ct);
        }

        public override void WriteByte(sbyte b) { PutByte((byte)b); }
        public override void WriteI16(short i16) { PutVarint(ZigZag32(i16)); }
        public override void WriteI32(int i32) { PutVarint(ZigZag32(i32)); }
        public override void WriteI64(long i64) { PutVarint(ZigZag64(i64)); }

        public override void WriteDouble(double d)
        {
            long bits = BitConverter.DoubleToInt64Bits(d);
            for (int i = 0; i < 8; i++) buf[i] = (byte)(bits >> (8 * i));
            trans.Write(buf, 0, 8);
        }

        public override void WriteBinary(byte[] b)
        {
            PutVarint((uint)b.Length);
            trans.Write(b, 0, b.Length);
        }

        // ---- reading ----
        byte GetByte() { trans.ReadAll(buf, 0, 1); return buf[0]; }

        ulong GetVarint()
        {
            ulong result = 0;
            for (int shift = 0; shift < 64; shift += 7)
            {
                byte b = GetByte();
                result |= (ulong)(b & 0x7f) << shift;
                if ((b & 0x80) == 0) return result;
            }
            throw new TProtocolException(TProtocolException.INVALID_DATA, "Varint too long");
        }

        int GetVarint32() { return (int)(uint)GetVarint(); }
        static int UnZigZag32(uint n) { return (int)(n >> 1) ^ -(int)(n & 1); }
        static long UnZigZag64(ulong n) { return (long)(n >> 1) ^ -(long)(n & 1); }

        int GetSize()
        {
            int size = GetVarint32();
            if (size < 0) throw new TProtocolException(TProtocolException.NEGATIVE_SIZE, "Negative length: " + size);
            return size;
        }

        public override TMessage ReadMessageBegin()
        {
            byte protocolId = GetByte();
            if (protocolId != PROTOCOL_ID)
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Expected protocol id 0x82 but got 0x" + protocolId.ToString("x2"));
            byte versionAndType = GetByte();
            if ((versionAndType & VERSION_MASK) != VERSION)
                throw new TProtocolException(TProtocolException.BAD_VERSION, "Expected version 1 but got " + (versionAndType & VERSION_MASK));
            var type = (TMessageType)((versionAndType >> TYPE_SHIFT_AMOUNT) & TYPE_BITS);
            int seqid = GetVarint32();
            return new TMessage(ReadString(), type, seqid);
        }

        public override void ReadMessageEnd() { }

        public override TStruct ReadStructBegin()
        {
            lastField.Push(lastFieldId);
            lastFieldId = 0;
            return new TStruct("");
        }

        public override void ReadStructEnd() { lastFieldId = lastField.Pop(); }

        public override TField ReadFieldBegin()
        {
            byte header = GetByte();
            if (header == CT_STOP) return new TField("", TType.Stop, 0);
            int delta = header >> 4;
            byte ct = (byte)(header & 0x0f);
            short id = delta == 0 ? ReadI16() : (short)(lastFieldId + delta);
            var field = new TField("", ThriftType(ct), id);
            if (field.Type == TType.Bool) pendingBoolValue = ct == CT_TRUE;
            lastFieldId = id;
            return field;
        }

        public override void ReadFieldEnd() { }

        public override TMap ReadMapBegin()
        {
            int size = GetSize();
            byte kv = size == 0 ? (byte)0 : GetByte();
            return size == 0 ? new TMap(TType.Stop, TType.Stop, 0) : new TMap(ThriftType((byte)(kv >> 4)), ThriftType((byte)(kv & 0x0f)), size);
        }

        public override void ReadMapEnd() { }

        public override TList ReadListBegin()
        {
            int size;
            TType t = GetCollectionBegin(out size);
            return new TList(t, size);
        }

        public override void ReadListEnd() { }

        public override TSet ReadSetBegin()
        {
            int size;
            TType t = GetCollectionBegin(out size);
            return new TSet(t, size);
        }

        public override void ReadSetEnd() { }

        TType GetCollectionBegin(out int size)
        {
            byte sizeAndType = GetByte();
            size = (sizeAndType >> 4) & 0x0f;
            if (size == 15) size = GetSize();
            return ThriftType((byte)(sizeAndType & 0x0f));
        }

        public override bool ReadBool()
        {
            if (pendingBoolValue.HasValue)
            {
                bool b = pendingBoolValue.Value;
                pendingBoolValue = null;
                return b;
            }
            return GetByte() == CT_TRUE;
        }

        public override sbyte ReadByte() { return (sbyte)GetByte(); }
        public override short ReadI16() { return (short)UnZigZag32((uint)GetVarint()); }
        public override int ReadI32() { return UnZigZag32((uint)GetVarint()); }
        public override long ReadI64() { return UnZigZag64(GetVarint()); }

        public override double ReadDouble()
        {
            trans.ReadAll(buf, 0, 8);
            long bits = 0;
            for (int i = 7; i >= 0; i--) bits = (bits << 8) | buf[i];
            return BitConverter.Int64BitsToDouble(bits);
        }

        public override byte[] ReadBinary()
        {
            var b = new byte[GetSize()];
            trans.ReadAll(b, 0, b.Length);
            return b;
        }
    }
}
