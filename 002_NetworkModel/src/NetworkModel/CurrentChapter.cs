/*
 * Carries a player's current chapter, highest chapter and a list of per-mode progress counts over
 * a Thrift protocol under field IDs 1 to 3. Setters raise __isset flags. Write emits the two
 * integers when they are flagged, and the list when it is flagged and non-null. Read restores all
 * three through the same setters. No code here checks value ranges or that Chapter stays at or
 * below MaxChapter.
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
    /// Current and highest map chapter (1-based) and completed levels per race mode.
    /// </summary>
    [Serializable]
    public class CurrentChapter : TBase
    {
        private int _chapter;
        private int _maxChapter;
        /// <summary>
        /// One integer per mode, identified only by its position; no code here ties a mode to an
        /// index, so writer and reader must agree on the order.
        /// </summary>
        private List<int> _modeProgress;

        public int Chapter
        {
            get
            {
                return _chapter;
            }
            set
            {
                __isset.chapter = true;
                this._chapter = value;
            }
        }

        public int MaxChapter
        {
            get
            {
                return _maxChapter;
            }
            set
            {
                __isset.maxChapter = true;
                this._maxChapter = value;
            }
        }

        public List<int> ModeProgress
        {
            get
            {
                return _modeProgress;
            }
            set
            {
                __isset.modeProgress = true;
                this._modeProgress = value;
            }
        }

        /// <summary>
        /// Flags raised by the setters and never cleared here; Write and ToString consult them to
        /// decide what to include.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool chapter;
            public bool maxChapter;
            public bool modeProgress;
        }

        public CurrentChapter() {
        }

        /// <summary>
        /// Loops until the stop marker and dispatches on field ID. Fields that are missing or have
        /// a mismatched type leave the instance's earlier value and flag in place.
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
                        if (field.Type == TType.I32) {
                            Chapter = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            MaxChapter = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.List) {
                            {
                                // The list is replaced, not appended to, on each read; a header
                                // with count 0 leaves an empty list that is still flagged and will
                                // be written back as empty.
                                ModeProgress = new List<int>();
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    int _elem2;
                                    _elem2 = iprot.ReadI32();
                                    ModeProgress.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown IDs are skipped whole so the stream stays aligned.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Writes flagged fields in ID order, then the stop marker that ends Read's loop.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("CurrentChapter");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Written whenever flagged, so a Chapter explicitly set to 0 still goes out, while a
            // never-set Chapter is omitted.
            if (__isset.chapter) {
                field.Name = "chapter";
                field.Type = TType.I32;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(Chapter);
                oprot.WriteFieldEnd();
            }
            if (__isset.maxChapter) {
                field.Name = "maxChapter";
                field.Type = TType.I32;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(MaxChapter);
                oprot.WriteFieldEnd();
            }
            if (ModeProgress != null && __isset.modeProgress) {
                field.Name = "modeProgress";
                field.Type = TType.List;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                {
                    // The header gives the element type I32 and the count; a list of [4, 0, 2]
                    // goes out as header (I32, 3) followed by 4, 0, 2.
                    oprot.WriteListBegin(new TList(TType.I32, ModeProgress.Count));
                    foreach (int _iter3 in ModeProgress)
                    {
                        oprot.WriteI32(_iter3);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Prints only flagged fields; ModeProgress is appended through List.ToString, which yields
        /// the type name rather than the numbers.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("CurrentChapter(");
            if (__isset.chapter) {
                __sb.Append(", Chapter: ");
                __sb.Append(Chapter);
            }
            if (__isset.maxChapter) {
                __sb.Append(", MaxChapter: ");
                __sb.Append(MaxChapter);
            }
            if (ModeProgress != null && __isset.modeProgress) {
                __sb.Append(", ModeProgress: ");
                __sb.Append(ModeProgress);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
