/*
 * Carries two on/off settings across a Thrift protocol with per-field presence flags, so a setting
 * that was never sent stays distinct from one sent as false. Setters raise the flags, Write emits
 * only flagged values, and Read assigns through the setters so decoded fields are flagged too.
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
    /// Sound and music switches.
    /// </summary>
    [Serializable]
    public class Options : TBase
    {
        /// <summary>
        /// Both default to false, and only __isset tells whether a false was actually set or
        /// received.
        /// </summary>
        private bool _soundEnabled;
        private bool _musicEnabled;

        public bool SoundEnabled
        {
            get
            {
                return _soundEnabled;
            }
            set
            {
                // Raising the flag on every assignment means that setting false still causes field
                // 1 to be written.
                __isset.soundEnabled = true;
                this._soundEnabled = value;
            }
        }

        public bool MusicEnabled
        {
            get
            {
                return _musicEnabled;
            }
            set
            {
                __isset.musicEnabled = true;
                this._musicEnabled = value;
            }
        }

        /// <summary>
        /// Clearing a flag drops that setting from Write and ToString while keeping its stored
        /// value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool soundEnabled;
            public bool musicEnabled;
        }

        public Options() {
        }

        /// <summary>
        /// A setting missing from the stream, or sent with a type other than Bool, is skipped and
        /// keeps its current value and flag; on a new object that means false and unset.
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
                        if (field.Type == TType.Bool) {
                            SoundEnabled = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Bool) {
                            MusicEnabled = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown field IDs are skipped whole, so extra fields in the stream do not
                    // disturb the two settings.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Options");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // A flagged false is written as an explicit false, so the receiver can tell it apart
            // from an omitted field.
            if (__isset.soundEnabled) {
                field.Name = "soundEnabled";
                field.Type = TType.Bool;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(SoundEnabled);
                oprot.WriteFieldEnd();
            }
            if (__isset.musicEnabled) {
                field.Name = "musicEnabled";
                field.Type = TType.Bool;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(MusicEnabled);
                oprot.WriteFieldEnd();
            }
            // The stop marker ends the field loop in Read on the receiving side.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Lists only the flagged settings, so a fresh object prints with neither value.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Options(");
            if (__isset.soundEnabled) {
                __sb.Append(", SoundEnabled: ");
                __sb.Append(SoundEnabled);
            }
            if (__isset.musicEnabled) {
                __sb.Append(", MusicEnabled: ");
                __sb.Append(MusicEnabled);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
