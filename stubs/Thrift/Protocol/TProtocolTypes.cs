// Stand-in for the Apache Thrift C# runtime (synchronous API): the struct interfaces (TAbstractBase, TBase),
// wire type codes (TType, TMessageType), the headers protocols read and write (TStruct, TField, TList, TSet,
// TMap, TMessage) and TProtocolException.
namespace Thrift.Protocol
{
    public interface TAbstractBase
    {
        void Write(TProtocol oprot);
    }

    public interface TBase : TAbstractBase
    {
        void Read(TProtocol iprot);
    }

    public enum TType : byte
    {
        Stop = 0, Void = 1, Bool = 2, Byte = 3, Double = 4, I16 = 6, I32 = 8, I64 = 10,
        String = 11, Struct = 12, Map = 13, Set = 14, List = 15
    }

    public enum TMessageType
    {
        Call = 1, Reply = 2, Exception = 3, Oneway = 4
    }

    public struct TStruct
    {
        public TStruct(string name) : this() { Name = name; }
        public string Name { get; set; }
    }

    public struct TField
    {
        public TField(string name, TType type, short id) : this() { Name = name; Type = type; ID = id; }
        public string Name { get; set; }
        public TType Type { get; set; }
        public short ID { get; set; }
    }

    public struct TList
    {
        public TList(TType elementType, int count) : this() { ElementType = elementType; Count = count; }
        public TType ElementType { get; set; }
        public int Count { get; set; }
    }

    public struct TSet
    {
        public TSet(TType elementType, int count) : this() { ElementType = elementType; Count = count; }
        public TType ElementType { get; set; }
        public int Count { get; set; }
    }

    public struct TMap
    {
        public TMap(TType keyType, TType valueType, int count) : this() { KeyType = keyType; ValueType = valueType; Count = count; }
        public TType KeyType { get; set; }
        public TType ValueType { get; set; }
        public int Count { get; set; }
    }

    public struct TMessage
    {
        public TMessage(string name, TMessageType type, int seqid) : this() { Name = name; Type = type; SeqID = seqid; }
        public string Name { get; set; }
        public TMessageType Type { get; set; }
        public int SeqID { get; set; }
    }

    public class TProtocolException : TException
    {
        /// <summary>
        /// The library's TProtocolException also defines UNKNOWN (0) and SIZE_LIMIT (3), which this
        /// stub leaves out.
        /// </summary>
        public const int INVALID_DATA = 1, NEGATIVE_SIZE = 2, BAD_VERSION = 4, NOT_IMPLEMENTED = 5, DEPTH_LIMIT = 6;

        protected int type_;
        public TProtocolException(int type) : base("Thrift protocol error " + type) { type_ = type; }
        public TProtocolException(int type, string message) : base(message) { type_ = type; }
        public int getType() { return type_; }
    }
}
