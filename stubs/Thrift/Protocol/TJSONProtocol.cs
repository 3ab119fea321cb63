// Stand-in for the Apache Thrift C# runtime (synchronous API): TJSONProtocol, Thrift's JSON wire format:
// messages as [1,"name",type,seqid,...], structs as {"id":{"typename":value},...}, lists/sets as
// ["etype",count,...], maps as ["ktype","vtype",count,{key:value}], map keys and special doubles quoted,
// binary as base64.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using Thrift.Transport;

namespace Thrift.Protocol
{
    public class TJSONProtocol : TProtocol
    {
        const long VERSION = 1;

        // Separator state of one JSON array or object; the root context writes no separators.
        class Context
        {
            public readonly bool isPair;     // object: key:value,key:value; array: value,value
            bool first = true, colon = true;
            public Context(bool isPair) { this.isPair = isPair; }

            /// <summary>Separator due before the next value (0 for none); advances the state.</summary>
            public byte Next()
            {
                if (first) { first = false; colon = true; return 0; }
                if (!isPair) return (byte)',';
                byte sep = colon ? (byte)':' : (byte)',';
                colon = !colon;
                return sep;
            }

            /// <summary>Numbers in key position of an object are written as strings.</summary>
            public bool EscapeNumbers { get { return isPair && colon; } }
        }

        private readonly Stack<Context> contexts = new Stack<Context>();
        private Context context = new Context(false);
        private bool root = true;
        private readonly byte[] one = new byte[1];
        private bool hasPeek;
        private byte peeked;

        public TJSONProtocol(TTransport trans) : base(trans) { }

        static string TypeName(TType t)
        {
            switch (t)
            {
                case TType.Bool: return "tf";
                case TType.Byte: return "i8";
                case TType.I16: return "i16";
                case TType.I32: return "i32";
                case TType.I64: return "i64";
                case TType.Double: return "dbl";
                case TType.Struct: return "rec";
                case TType.String: return "str";
                case TType.Map: return "map";
                case TType.List: return "lst";
                case TType.Set: return "set";
            }
            throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "Unrecognized type: " + t);
        }

        static TType TypeOf(string name)
        {
            switch (name)
            {
                case "tf": return TType.Bool;
                case "i8": return TType.Byte;
                case "i16": return TType.I16;
                case "i32": return TType.I32;
                case "i64": return TType.I64;
                case "dbl": return TType.Double;
                case "rec": return TType.Struct;
                case "str": return TType.String;
                case "map": return TType.Map;
                case "lst": return TType.List;
                case "set": return TType.Set;
            }
            throw new TProtocolException(TProtocolException.NOT_IMPLEMENTED, "Unrecognized type: " + name);
        }

        void Push(bool isPair) { contexts.Push(context); context = new Context(isPair); root = false; }
        void Pop() { context = contexts.Pop(); root = contexts.Count == 0; }

        // ---- writing ----
        void Put(byte b) { one[0] = b; trans.Write(one, 0, 1); }
        void Put(string ascii) { byte[] b = Encoding.ASCII.GetBytes(ascii); trans.Write(b, 0, b.Length); }

        void PutSeparator()
        {
            byte sep = root ? (byte)0 : context.Next();
            if (sep != 0) Put(sep);
        }

        void PutInteger(long n)
        {
            PutSeparator();
            bool quote = !root && context.EscapeNumbers;
            string s = n.ToString(CultureInfo.InvariantCulture);
            Put(quote ? "\"" + s + "\"" : s);
        }

        void PutJsonString(byte[] utf8)
        {
            PutSeparator();
            var sb = new MemoryStream(utf8.Length + 2);
            sb.WriteByte((byte)'"');
            foreach (byte b in utf8)
            {
                switch (b)
                {
                    case (byte)'"': sb.WriteByte((byte)'\\'); sb.WriteByte(b); break;
                    case (byte)'\\': sb.WriteByte((byte)'\\'); sb.WriteByte(b); break;
                    case (byte)'\b': sb.WriteByte((byte)'\\'); sb.WriteByte((byte)'b'); break;
                    case (byte)'\f': sb.WriteByte((byte)'\\'); sb.WriteByte((byte)'f'); break;
                    case (byte)'\n': sb.WriteByte((byte)'\\'); sb.WriteByte((byte)'n'); break;
                    case (byte)'\r': sb.WriteByte((byte)'\\'); sb.WriteByte((byte)'r'); break;
                    case (byte)'\t': sb.WriteByte((byte)'\\'); sb.WriteByte((byte)'t'); break;
                    default:
                        if (b < 0x20) { byte[] esc = Encoding.ASCII.GetBytes("\\u00" + b.ToString("x2")); sb.Write(esc, 0, esc.Length); }
                        else sb.WriteByte(b);
                        break;
                }
            }
            sb.WriteByte((byte)'"');
            trans.Write(sb.GetBuffer(), 0, (int)sb.Length);
        }

        void PutJsonString(string s) { PutJsonString(Encoding.UTF8.GetBytes(s ?? "")); }

        void PutOpen(byte bracket, bool isPair) { PutSeparator(); Put(bracket); Push(isPair); }
        void PutClose(byte bracket) { Put(bracket); Pop(); }

        public override void WriteMessageBegin(TMessage message)
        {
            PutOpen((byte)'[', false);
            PutInteger(VERSION);
            PutJsonString(message.Name);
            PutInteger((long)message.Type);
            PutInteger(message.SeqID);
        }

        public override void WriteMessageEnd() { PutClose((byte)']'); }
        public override void WriteStructBegin(TStruct struc) { PutOpen((byte)'{', true); }
        public override void WriteStructEnd() { PutClose((byte)'}'); }

        public override void WriteFieldBegin(TField field)
        {
            PutInteger(field.ID);
            PutOpen((byte)'{', true);
            PutJsonString(TypeName(field.Type));
        }

        public override void WriteFieldEnd() { PutClose((byte)'}'); }
        public override void WriteFieldStop() { }

        public override void WriteMapBegin(TMap map)
        {
            PutOpen((byte)'[', false);
            PutJsonString(TypeName(map.KeyType));
            PutJsonString(TypeName(map.ValueType));
            PutInteger(map.Count);
            PutOpen((byte)'{', true);
        }

        public override void WriteMapEnd() { PutClose((byte)'}'); PutClose((byte)']'); }

        public override void WriteListBegin(TList list)
        {
            PutOpen((byte)'[', false);
            PutJsonString(TypeName(list.ElementType));
            PutInteger(list.Count);
        }

        public override void WriteListEnd() { PutClose((byte)']'); }

        public override void WriteBool(bool b) { PutInteger(b ? 1 : 0); }
        public override void WriteByte(sbyte b) { PutInteger(b); }
        public override void WriteI16(short i16) { PutInteger(i16); }
        public override void WriteI32(int i32) { PutInteger(i32); }
        public override void WriteI64(long i64) { PutInteger(i64); }

        public override void WriteDouble(double d)
        {
            PutSeparator();
            string s;
            bool special = false;
            if (double.IsNaN(d)) { s = "NaN"; special = true; }
            else if (double.IsPositiveInfinity(d)) { s = "Infinity"; special = true; }
            else if (double.IsNegativeInfinity(d)) { s = "-Infinity"; special = true; }
            else s = d.ToString("R", CultureInfo.InvariantCulture);
            bool quote = special || (!root && context.EscapeNumbers);
            Put(quote ? "\"" + s + "\"" : s);
        }

        public override void WriteString(string s) { PutJsonString(s); }

        public override void WriteBinary(byte[] b)
        {
            PutSeparator();
            Put("\"" + Convert.ToBase64String(b).TrimEnd('=') + "\"");
        }

        // ---- reading ----
        byte Get()
        {
            if (hasPeek) { hasPeek = false; return peeked; }
            trans.ReadAll(one, 0, 1);
            return one[0];
        }

        byte Peek()
        {
            if (!hasPeek) { trans.ReadAll(one, 0, 1); peeked = one[0]; hasPeek = true; }
            return peeked;
        }

        void Expect(byte ch)
        {
            byte got = Get();
            if (got != ch)
                throw new TProtocolException(TProtocolException.INVALID_DATA, "Unexpected character '" + (char)got + "', expected '" + (char)ch + "'");
        }

        void GetSeparator()
        {
            byte sep = root ? (byte)0 : context.Next();
            if (sep != 0) Expect(sep);
        }

        void GetOpen(byte bracket, bool isPair) { GetSeparator(); Expect(bracket); Push(isPair); }
        void GetClose(byte bracket) { Expect(bracket); Pop(); }

        static bool IsNumeric(byte b)
        {
            return (b >= '0' && b <= '9') || b == '+' || b == '-' || b == '.' || b == 'E' || b == 'e';
        }

        string GetNumeric()
        {
            var sb = new StringBuilder();
            while (IsNumeric(Peek())) sb.Append((char)Get());
            return sb.ToString();
        }

        long GetInteger()
        {
            GetSeparator();
            bool quoted = !root && context.EscapeNumbers;
            if (quoted) Expect((byte)'"');
            string s = GetNumeric();
            if (quoted) Expect((byte)'"');
            long n;
            if (!long.TryParse(s, NumberStyles.AllowLeadingSign, CultureInfo.InvariantCulture, out n))
                throw new TProtocolException(TProtocolException.INVALID_DATA, "Bad integer: " + s);
            return n;
        }

        /// <summary>Reads a quoted JSON string and returns its UTF-8 bytes, with escapes decoded.</summary>
        byte[] GetJsonString(bool skipSeparator)
        {
            if (!skipSeparator) GetSeparator();
            Expect((byte)'"');
            var bytes = new MemoryStream();
            char highSurrogate = '\0';
            while (true)
            {
                byte b = Get();
                if (b == '"') break;
                if (b != '\\') { bytes.WriteByte(b); continue; }
                b = Get();
                char c;
                switch (b)
                {
                    case (byte)'b': c = '\b'; break;
                    case (byte)'f': c = '\f'; break;
                    case (byte)'n': c = '\n'; break;
                    case (byte)'r': c = '\r'; break;
                    case (byte)'t': c = '\t'; break;
                    case (byte)'u':
                        var hex = new char[4];
                        for (int i = 0; i < 4; i++) hex[i] = (char)Get();
                        c = (char)int.Parse(new string(hex), NumberStyles.HexNumber, CultureInfo.InvariantCulture);
                        break;
                    // In this stub any other escaped character decodes to itself, so an escape
                    // such as \x yields x; the library accepts only the JSON escape characters and
                    // throws INVALID_DATA for any other.
                    default: c = (char)b; break;   // \" \\ \/
                }
                // In this stub a high surrogate that is not followed by a low one is dropped, and
                // a lone low surrogate reaches Encoding.UTF8, whose default fallback writes a
                // replacement character. The library throws INVALID_DATA for an unpaired
                // surrogate.
                if (char.IsHighSurrogate(c)) { highSurrogate = c; continue; }
                string text = highSurrogate != '\0' && char.IsLowSurrogate(c) ? new string(new[] { highSurrogate, c }) : c.ToString();
                highSurrogate = '\0';
                byte[] utf8 = Encoding.UTF8.GetBytes(text);
                bytes.Write(utf8, 0, utf8.Length);
            }
            return bytes.ToArray();
        }

        string GetText() { return Encoding.UTF8.GetString(GetJsonString(false)); }

        public override TMessage ReadMessageBegin()
        {
            GetOpen((byte)'[', false);
            if (GetInteger() != VERSION) throw new TProtocolException(TProtocolException.BAD_VERSION, "Message contained bad version.");
            var message = new TMessage();
            message.Name = GetText();
            message.Type = (TMessageType)GetInteger();
            message.SeqID = (int)GetInteger();
            return message;
        }

        public override void ReadMessageEnd() { GetClose((byte)']'); }
        public override TStruct ReadStructBegin() { GetOpen((byte)'{', true); return new TStruct(); }
        public override void ReadStructEnd() { GetClose((byte)'}'); }

        public override TField ReadFieldBegin()
        {
            var field = new TField();
            if (Peek() == '}') { field.Type = TType.Stop; return field; }
            field.ID = (short)GetInteger();
            GetOpen((byte)'{', true);
            field.Type = TypeOf(GetText());
            return field;
        }

        public override void ReadFieldEnd() { GetClose((byte)'}'); }

        public override TMap ReadMapBegin()
        {
            GetOpen((byte)'[', false);
            var map = new TMap(TypeOf(GetText()), TypeOf(GetText()), GetSize());
            GetOpen((byte)'{', true);
            return map;
        }

        public override void ReadMapEnd() { GetClose((byte)'}'); GetClose((byte)']'); }

        public override TList ReadListBegin()
        {
            GetOpen((byte)'[', false);
            return new TList(TypeOf(GetText()), GetSize());
        }

        public override void ReadListEnd() { GetClose((byte)']'); }

        public override TSet ReadSetBegin()
        {
            GetOpen((byte)'[', false);
            return new TSet(TypeOf(GetText()), GetSize());
        }

        public override void ReadSetEnd() { GetClose((byte)']'); }

        int GetSize()
        {
            long n = GetInteger();
            if (n < 0 || n > int.MaxValue) throw new TProtocolException(TProtocolException.NEGATIVE_SIZE, "Bad size: " + n);
            return (int)n;
        }

        public override bool ReadBool() { return GetInteger() != 0; }
        public override sbyte ReadByte() { return (sbyte)GetInteger(); }
        public override short ReadI16() { return (short)GetInteger(); }
        public override int ReadI32() { return (int)GetInteger(); }
        public override long ReadI64() { return GetInteger(); }

        public override double ReadDouble()
        {
            GetSeparator();
            // In this stub a quoted double is accepted in any position, and an unquoted double is
            // accepted in key position. The library rejects a quoted value outside key position
            // unless it is NaN or an infinity, and it requires quotes in key position.
            string s = Peek() == '"' ? Encoding.ASCII.GetString(GetJsonString(true)) : GetNumeric();
            switch (s)
            {
                case "NaN": return double.NaN;
                case "Infinity": return double.PositiveInfinity;
                case "-Infinity": return double.NegativeInfinity;
            }
            double d;
            if (!double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d))
                throw new TProtocolException(TProtocolException.INVALID_DATA, "Bad double: " + s);
            return d;
        }

        public override string ReadString() { return GetText(); }

        public override byte[] ReadBinary()
        {
            string b64 = Encoding.ASCII.GetString(GetJsonString(false)).TrimEnd('=');
            return Convert.FromBase64String(b64.PadRight(b64.Length + (4 - b64.Length % 4) % 4, '='));
        }
    }
}
