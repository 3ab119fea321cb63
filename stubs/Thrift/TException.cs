// Stand-in for the Apache Thrift C# runtime (synchronous API): TException, the root of Thrift errors, and
// TApplicationException, the error a server sends back in an EXCEPTION message (struct: 1 message, 2 type).
using System;
using Thrift.Protocol;

namespace Thrift
{
    public class TException : Exception
    {
        public TException() { }
        public TException(string message) : base(message) { }
    }

    public class TApplicationException : TException
    {
        public enum ExceptionType
        {
            Unknown, UnknownMethod, InvalidMessageType, WrongMethodName, BadSequenceID, MissingResult,
            InternalError, ProtocolError, InvalidTransform, InvalidProtocol, UnsupportedClientType
        }

        protected ExceptionType type;

        public TApplicationException(ExceptionType type, string message) : base(message) { this.type = type; }

        public static TApplicationException Read(TProtocol iprot)
        {
            string message = null;
            var t = ExceptionType.Unknown;
            iprot.ReadStructBegin();
            while (true)
            {
                TField field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) break;
                if (field.ID == 1 && field.Type == TType.String) message = iprot.ReadString();
                else if (field.ID == 2 && field.Type == TType.I32) t = (ExceptionType)iprot.ReadI32();
                else TProtocolUtil.Skip(iprot, field.Type);
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            return new TApplicationException(t, message);
        }

        public void Write(TProtocol oprot)
        {
            oprot.WriteStructBegin(new TStruct("TApplicationException"));
            if (!string.IsNullOrEmpty(Message))
            {
                oprot.WriteFieldBegin(new TField("message", TType.String, 1));
                oprot.WriteString(Message);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldBegin(new TField("type", TType.I32, 2));
            oprot.WriteI32((int)type);
            oprot.WriteFieldEnd();
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }
    }
}
