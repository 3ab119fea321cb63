// Stand-in for the Apache Thrift C# runtime (synchronous API): TMemoryBuffer, an in-memory transport, with the
// static helpers the game calls to turn a struct into bytes and back: Serialize/DeSerialize (binary protocol)
// and SerializeCompact/DeSerializeCompact (compact protocol).
using System.IO;
using Thrift.Protocol;

namespace Thrift.Transport
{
    public class TMemoryBuffer : TTransport
    {
        private readonly MemoryStream stream;

        public TMemoryBuffer() { stream = new MemoryStream(); }
        /// <summary>
        /// A null array reads here as an empty buffer, and the stream is read-only, so Write throws
        /// NotSupportedException; the Thrift runtime wraps the array in a writable MemoryStream,
        /// which throws on null.
        /// </summary>
        public TMemoryBuffer(byte[] buf) { stream = new MemoryStream(buf ?? new byte[0], false); }

        public override bool IsOpen { get { return true; } }
        public override void Open() { }
        public override void Close() { }
        public override int Read(byte[] buf, int off, int len) { return stream.Read(buf, off, len); }
        public override void Write(byte[] buf, int off, int len) { stream.Write(buf, off, len); }
        public byte[] GetBuffer() { return stream.ToArray(); }

        public static byte[] Serialize(TAbstractBase s) { return Serialize(s, b => new TBinaryProtocol(b)); }
        public static T DeSerialize<T>(byte[] buf) where T : TBase, new() { return DeSerialize<T>(buf, b => new TBinaryProtocol(b)); }
        public static byte[] SerializeCompact(TAbstractBase s) { return Serialize(s, b => new TCompactProtocol(b)); }
        public static T DeSerializeCompact<T>(byte[] buf) where T : TBase, new() { return DeSerialize<T>(buf, b => new TCompactProtocol(b)); }

        static byte[] Serialize(TAbstractBase s, System.Func<TTransport, TProtocol> protocol)
        {
            var buffer = new TMemoryBuffer();
            s.Write(protocol(buffer));
            return buffer.GetBuffer();
        }

        static T DeSerialize<T>(byte[] buf, System.Func<TTransport, TProtocol> protocol) where T : TBase, new()
        {
            var result = new T();
            result.Read(protocol(new TMemoryBuffer(buf)));
            return result;
        }
    }
}
