// Stand-in for the Apache Thrift C# runtime (synchronous API): TBinaryProtocol, Thrift's binary wire format
// (big-endian fixed-width numbers, length-prefixed strings, strict VERSION_1 message headers when writing).
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TBinaryProtocol : TProtocol
    {
        protected const uint VERSION_MASK = 0xffff0000;
        protected const uint VERSION_1 = 0x80010000;

        protected bool strictRead, strictWrite;
        private readonly byte[] buf = new byte[8];

        public TBinaryProtocol(TTransport trans) : this(trans, false, true) { }
        public TBinaryProtocol(TTransport trans, bool strictRead, bool strictWrite) : base(trans)
        {
            this.strictRead = strictRead;
            this.strictWrite = strictWrite;
        }

        public override void WriteMessageBegin(TMessage message)
        {
            if (strictWrite)
            {
                WriteI32((int)(VERSION_1 | (uint)message.Type));
                WriteString(message.Name);
                WriteI32(message.SeqID);
            }
            else
            {
                WriteString(message.Name);
                WriteByte((sbyte)message.Type);
                WriteI32(message.SeqID);
            }
        }

        public override void WriteMessageEnd() { }
        public override void WriteStructBegin(TStruct struc) { }
        public override void WriteStructEnd() { }
        public override void WriteFieldBegin(TField field) { WriteByte((sbyte)field.Type); WriteI16(field.ID); }
        public override void WriteFieldEnd() { }
        public override void WriteFieldStop() { WriteByte((sbyte)TType.Stop); }
        public override void WriteMapBegin(TMap map) { WriteByte((sbyte)map.KeyType); WriteByte((sbyte)map.ValueType); WriteI32(map.Count); }
        public override void WriteMapEnd() { }
        public override void WriteListBegin(TList list) { WriteByte((sbyte)list.ElementType); WriteI32(list.Count); }
        public override void WriteListEnd() { }
        public override void WriteBool(bool b) { WriteByte(b ? (sbyte)1 : (sbyte)0); }
        public override void WriteByte(sbyte b) { buf[0] = (byte)b; trans.Write(buf, 0, 1); }
        public override void WriteI16(short i16) { PutBigEndian(i16, 2); }
        public override void WriteI32(int i32) { PutBigEndian(i32, 4); }
        public override void WriteI64(long i64) { PutBigEndian(i64, 8); }
        public override void WriteDouble(double d) { PutBigEndian(BitConverter.DoubleToInt64Bits(d), 8); }
        public override void WriteBinary(byte[] b) { WriteI32(b.Length); trans.Write(b, 0, b.Length); }

        void PutBigEndian(long v, int n)
        {
            for (int i = n - 1; i >= 0; i--) { buf[i] = (byte)v; v >>= 8; }
            trans.Write(buf, 0, n);
        }

        long GetBigEndian(int n)
        {
            trans.ReadAll(buf, 0, n);
            long v = 0;
            for (int i = 0; i < n; i++) v = (v << 8) | buf[i];
            return v;
        }

        public override TMessage ReadMessageBegin()
        {
            var message = new TMessage();
            int size = ReadI32();
            if (size < 0)
            {
                if (((uint)size & VERSION_MASK) != VERSION_1)
                    throw new TProtocolException(TProtocolException.BAD_VERSION, "Bad version in ReadMessageBegin: " + size);
                message.Type = (TMessageType)(size & 0x000000ff);
                message.Name = ReadString();
                message.SeqID = ReadI32();
            }
            else
            {
                if (strictRead)
                    throw new TProtocolException(TProtocolException.BAD_VERSION, "Missing version in ReadMessageBegin, old client?");
                message.Name = Encoding.UTF8.GetString(ReadBytes(size));
                message.Type = (TMessageType)ReadByte();
                message.SeqID = ReadI32();
            }
            return message;
        }

        public override void ReadMessageEnd() { }
        public override TStruct ReadStructBegin() { return new TStruct(); }
        public override void ReadStructEnd() { }

        public override TField ReadFieldBegin()
        {
            var field = new TField { Type = (TType)ReadByte() };
            if (field.Type != TType.Stop) field.ID = ReadI16();
            return field;
        }

        public override void ReadFieldEnd() { }
        public override TMap ReadMapBegin() { return new TMap((TType)ReadByte(), (TType)ReadByte(), ReadSize()); }
        public override void ReadMapEnd() { }
        public override TList ReadListBegin() { return new TList((TType)ReadByte(), ReadSize()); }
        public override void ReadListEnd() { }
        public override TSet ReadSetBegin() { return new TSet((TType)ReadByte(), ReadSize()); }
        public override void ReadSetEnd() { }
        public override bool ReadBool() { return ReadByte() == 1; }
        public override sbyte ReadByte() { trans.ReadAll(buf, 0, 1); return (sbyte)buf[0]; }
        public override short ReadI16() { return (short)GetBigEndian(2); }
        public override int ReadI32() { return (int)GetBigEndian(4); }
        public override long ReadI64() { return GetBigEndian(8); }
        public override double ReadDouble() { return BitConverter.Int64BitsToDouble(GetBigEndian(8)); }
        public override byte[] ReadBinary() { return ReadBytes(ReadSize()); }

        int ReadSize()
        {
            int size = ReadI32();
            if (size < 0) throw new TProtocolException(TProtocolException.NEGATIVE_SIZE, "Negative length: " + size);
            return size;
        }

        byte[] ReadBytes(int size)
        {
            var b = new byte[size];
            trans.ReadAll(b, 0, size);
            return b;
        }
    }
}
