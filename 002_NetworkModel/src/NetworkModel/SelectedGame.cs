/*
 * Wraps a started ladder game as a Thrift struct. A signed context (id 1), a start time (id 2) and
 * a context (id 3) are required, and the player record (id 4) is optional. Read tracks the
 * required fields with local flags and throws INVALID_DATA after the struct ends if any is
 * missing. The optional player is tracked by the public __isset struct, which the Player setter
 * marks. Write always emits the required fields and emits the player only when it is both non-null
 * and marked.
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
    /// A ladder game started with the server: signed context, start time and the player record.
    /// </summary>
    [Serializable]
    public class SelectedGame : TBase
    {
        /// <summary>
        /// Backing field for Player, kept private so that any assignment through the property also
        /// records presence in __isset.
        /// </summary>
        private com.cyrevex.dragracing.protocol.ladder.Player _player;

        public com.cyrevex.dragracing.protocol.ladder.RaceContextSigned SignedContext { get; set; }

        /// <summary>
        /// Field id 2, sent as a 64-bit integer; this class does not fix its unit or epoch.
        /// </summary>
        public long StartTime { get; set; }

        public com.cyrevex.dragracing.protocol.ladder.RaceContext Context { get; set; }

        public com.cyrevex.dragracing.protocol.ladder.Player Player
        {
            get
            {
                return _player;
            }
            set
            {
                // Any assignment marks the player as set, even null; Write and ToString also
                // require non-null, so a null assignment still sends nothing.
                __isset.player = true;
                this._player = value;
            }
        }

        /// <summary>
        /// Presence flags for optional fields, of which only player exists here; on a new object
        /// the flag starts false.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool player;
        }

        public SelectedGame() {
        }

        /// <summary>
        /// Sets only the three required fields; the player stays unmarked until it is assigned
        /// through its property.
        /// </summary>
        public SelectedGame(com.cyrevex.dragracing.protocol.ladder.RaceContextSigned signedContext, long startTime, com.cyrevex.dragracing.protocol.ladder.RaceContext context) : this() {
            this.SignedContext = signedContext;
            this.StartTime = startTime;
            this.Context = context;
        }

        public void Read (TProtocol iprot)
        {
            bool isset_signedContext = false;
            bool isset_startTime = false;
            bool isset_context = false;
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
                        // Nested structs are created fresh and read in place; a wrong wire type
                        // skips the value and leaves the required flag false.
                        if (field.Type == TType.Struct) {
                            SignedContext = new com.cyrevex.dragracing.protocol.ladder.RaceContextSigned();
                            SignedContext.Read(iprot);
                            isset_signedContext = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I64) {
                            StartTime = iprot.ReadI64();
                            isset_startTime = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Struct) {
                            Context = new com.cyrevex.dragracing.protocol.ladder.RaceContext();
                            Context.Read(iprot);
                            isset_context = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        // No local flag is needed here: the Player setter records presence in
                        // __isset, and a missing player is allowed.
                        if (field.Type == TType.Struct) {
                            Player = new com.cyrevex.dragracing.protocol.ladder.Player();
                            Player.Read(iprot);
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
            // Only the three required fields are checked, and only after the whole struct, stop
            // marker included, has been consumed.
            if (!isset_signedContext)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_startTime)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_context)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// SignedContext and Context must be non-null, because their Write is called without a
        /// check.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("SelectedGame");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            field.Name = "signedContext";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            SignedContext.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "startTime";
            field.Type = TType.I64;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteI64(StartTime);
            oprot.WriteFieldEnd();
            field.Name = "context";
            field.Type = TType.Struct;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            Context.Write(oprot);
            oprot.WriteFieldEnd();
            // Both tests are needed: __isset excludes a player that was never assigned, and the
            // null test excludes one that was explicitly set to null.
            if (Player != null && __isset.player) {
                field.Name = "player";
                field.Type = TType.Struct;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                Player.Write(oprot);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("SelectedGame(");
            __sb.Append(", SignedContext: ");
            __sb.Append(SignedContext== null ? "<null>" : SignedContext.ToString());
            __sb.Append(", StartTime: ");
            __sb.Append(StartTime);
            __sb.Append(", Context: ");
            __sb.Append(Context== null ? "<null>" : Context.ToString());
            if (Player != null && __isset.player) {
                __sb.Append(", Player: ");
                __sb.Append(Player== null ? "<null>" : Player.ToString());
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
