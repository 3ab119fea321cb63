// Stand-in for the Apache Thrift C# runtime (synchronous API): TProtocol, the abstract reader/writer of Thrift
// values over a transport, and TProtocolUtil.Skip, which reads past a value of any type (unknown fields).
using System;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public abstract class TProtocol : IDisposable
    {
        protected TTransport trans;
        private bool disposed;

        protected TProtocol(TTransport trans) { this.trans = trans; }

        public TTransport Transport { get { return trans; } }

        public void Dispose()
        {
            if (disposed) return;
            disposed = true;
            if (trans != null) trans.Dispose();
        }

        public abstract void WriteMessageBegin(TMessage message);
        public abstract void WriteMessageEnd();
        public abstract void WriteStructBegin(TStruct struc);
        public abstract void WriteStructEnd();
        public abstract void WriteFieldBegin(TField field);
        public abstract void WriteFieldEnd();
        public abstract void WriteFieldStop();
        public abstract void WriteMapBegin(TMap map);
        public abstract void WriteMapEnd();
        /// <summary>
        /// The library's TProtocol also declares WriteSetBegin and WriteSetEnd; this stub has
        /// neither, so no protocol here can write a set, although TProtocolUtil.Skip and
        /// ReadSetBegin read them.
        /// </summary>
        public abstract void WriteListBegin(TList list);
        public abstract void WriteListEnd();
        public abstract void WriteBool(bool b);
        public abstract void WriteByte(sbyte b);
        public abstract void WriteI16(short i16);
        public abstract void WriteI32(int i32);
        public abstract void WriteI64(long i64);
        public abstract void WriteDouble(double d);
        public virtual void WriteString(string s) { WriteBinary(Encoding.UTF8.GetBytes(s ?? "")); }
        public abstract void WriteBinary(byte[] b);

        public abstract TMessage ReadMessageBegin();
        public abstract void ReadMessageEnd();
        public abstract TStruct ReadStructBegin();
        public abstract void ReadStructEnd();
        public abstract TField ReadFieldBegin();
        public abstract void ReadFieldEnd();
        public abstract TMap ReadMapBegin();
        public abstract void ReadMapEnd();
        public abstract TList ReadListBegin();
        public abstract void ReadListEnd();
        public abstract TSet ReadSetBegin();
        public abstract void ReadSetEnd();
        public abstract bool ReadBool();
        public abstract sbyte ReadByte();
        public abstract short ReadI16();
        public abstract int ReadI32();
        public abstract long ReadI64();
        public abstract double ReadDouble();
        public virtual string ReadString() { return Encoding.UTF8.GetString(ReadBinary()); }
        public abstract byte[] ReadBinary();
    }

    public static class TProtocolUtil
    {
        const int MaxDepth = 64;

        public static void Skip(TProtocol prot, TType type) { Skip(prot, type, MaxDepth); }

        static void Skip(TProtocol prot, TType type, int depth)
        {
            if (depth <= 0) throw new TProtocolException(TProtocolException.DEPTH_LIMIT, "Skip: nesting too deep");
            switch (type)
            {
                case TType.Bool: prot.ReadBool(); break;
                case TType.Byte: prot.ReadByte(); break;
                case TType.I16: prot.ReadI16(); break;
                case TType.I32: prot.ReadI32(); break;
                case TType.I64: prot.ReadI64(); break;
                case TType.Double: prot.ReadDouble(); break;
                case TType.String: prot.ReadString(); break;
                case TType.Struct:
                    prot.ReadStructBegin();
                    while (true)
                    {
                        TField f = prot.ReadFieldBegin();
                        if (f.Type == TType.Stop) break;
                        Skip(prot, f.Type, depth - 1);
                        prot.ReadFieldEnd();
                    }
                    prot.ReadStructEnd();
                    break;
                case TType.Map:
                    TMap map = prot.ReadMapBegin();
                    for (int i = 0; i < map.Count; i++) { Skip(prot, map.KeyType, depth - 1); Skip(prot, map.ValueType, depth - 1); }
                    prot.ReadMapEnd();
                    break;
                case TType.Set:
                    TSet set = prot.ReadSetBegin();
                    for (int i = 0; i < set.Count; i++) Skip(prot, set.ElementType, depth - 1);
                    prot.ReadSetEnd();
                    break;
                case TType.List:
                    TList list = prot.ReadListBegin();
                    for (int i = 0; i < list.Count; i++) Skip(prot, list.ElementType, depth - 1);
                    prot.ReadListEnd();
                    break;
                default:
                    throw new TProtocolException(TProtocolException.INVALID_DATA, "Skip: unknown type " + (int)type);
            }
        }
    }
}
