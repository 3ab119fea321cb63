// Stand-in for the Apache Thrift C# runtime (synchronous API): TTransport, the byte channel under a protocol,
// TTransportException, and TStreamTransport, a transport over a pair of streams (base of TSocket).
using System;
using System.IO;

namespace Thrift.Transport
{
    public class TTransportException : TException
    {
        public enum ExceptionType { Unknown, NotOpen, AlreadyOpen, TimedOut, EndOfFile }

        /// <summary>
        /// The type argument is dropped: unlike the Thrift runtime, which keeps it and exposes it
        /// as Type, this stub records only the message.
        /// </summary>
        public TTransportException(ExceptionType type, string message) : base(message) { }
    }

    public abstract class TTransport : IDisposable
    {
        public abstract bool IsOpen { get; }
        public abstract void Open();
        public abstract void Close();
        public abstract int Read(byte[] buf, int off, int len);
        public abstract void Write(byte[] buf, int off, int len);
        public virtual void Flush() { }

        /// <summary>Reads exactly len bytes; running out of data first is an EndOfFile error.</summary>
        public int ReadAll(byte[] buf, int off, int len)
        {
            int got = 0;
            while (got < len)
            {
                int n = Read(buf, off + got, len - got);
                if (n <= 0)
                    throw new TTransportException(TTransportException.ExceptionType.EndOfFile,
                        "Cannot read " + len + " bytes, only " + got + " available");
                got += n;
            }
            return got;
        }

        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }
        protected virtual void Dispose(bool disposing) { }
    }

    public class TStreamTransport : TTransport
    {
        protected Stream inputStream, outputStream;

        protected TStreamTransport() { }
        public TStreamTransport(Stream inputStream, Stream outputStream)
        {
            this.inputStream = inputStream;
            this.outputStream = outputStream;
        }

        public override bool IsOpen { get { return true; } }
        public override void Open() { }

        public override void Close()
        {
            if (inputStream != null) { inputStream.Close(); inputStream = null; }
            if (outputStream != null) { outputStream.Close(); outputStream = null; }
        }

        public override int Read(byte[] buf, int off, int len)
        {
            if (inputStream == null) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot read from null inputstream");
            return inputStream.Read(buf, off, len);
        }

        public override void Write(byte[] buf, int off, int len)
        {
            if (outputStream == null) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot write to null outputstream");
            outputStream.Write(buf, off, len);
        }

        public override void Flush()
        {
            if (outputStream == null) throw new TTransportException(TTransportException.ExceptionType.NotOpen, "Cannot flush null outputstream");
            outputStream.Flush();
        }

        protected override void Dispose(bool disposing) { if (disposing) Close(); }
    }
}
