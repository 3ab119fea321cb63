/*
 * Groups a car's custom decals into three optional lists, left, right and top, and moves them
 * through a Thrift protocol. The property setters raise flags in __isset. Write sends a list only
 * when its flag is raised and the list is non-null, so untouched sides stay off the wire. Read
 * fills each list by calling Decal.Read for every entry, so Decal's required-field checks apply to
 * every decal of every layer.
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
    /// Custom decals of a car per side.
    /// </summary>
    [Serializable]
    public class DecalLayers : TBase
    {
        private List<Decal> _leftLayer;
        private List<Decal> _rightLayer;
        private List<Decal> _topLayer;

        public List<Decal> LeftLayer
        {
            get
            {
                return _leftLayer;
            }
            set
            {
                // The flag is raised for any assignment, including an empty list. An empty list is
                // written as zero decals and reads back as an empty, non-null list, whereas an
                // unset layer reads back as null.
                __isset.leftLayer = true;
                this._leftLayer = value;
            }
        }

        public List<Decal> RightLayer
        {
            get
            {
                return _rightLayer;
            }
            set
            {
                __isset.rightLayer = true;
                this._rightLayer = value;
            }
        }

        public List<Decal> TopLayer
        {
            get
            {
                return _topLayer;
            }
            set
            {
                __isset.topLayer = true;
                this._topLayer = value;
            }
        }

        /// <summary>
        /// This field is public and mutable, and all flags start false. Clearing a flag keeps the
        /// stored list but drops it from Write and ToString.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool leftLayer;
            public bool rightLayer;
            public bool topLayer;
        }

        public DecalLayers() {
        }

        /// <summary>
        /// No layer is required. A missing layer leaves the matching property and flag as they
        /// were, since Read clears nothing at its start.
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
                        if (field.Type == TType.List) {
                            {
                                // The list is assigned before its entries are read. If a
                                // Decal.Read throws on an incomplete decal, LeftLayer keeps the
                                // decals read so far, the exception leaves this Read, and later
                                // layers are not read.
                                LeftLayer = new List<Decal>();
                                // The header gives the decal count. A header of 2 makes the loop
                                // call Decal.Read twice, and each call consumes one complete Decal
                                // struct.
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    Decal _elem2;
                                    _elem2 = new Decal();
                                    _elem2.Read(iprot);
                                    LeftLayer.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            // A field 1 of any type other than list is skipped whole, leaving
                            // LeftLayer untouched.
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                RightLayer = new List<Decal>();
                                TList _list3 = iprot.ReadListBegin();
                                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                                {
                                    Decal _elem5;
                                    _elem5 = new Decal();
                                    _elem5.Read(iprot);
                                    RightLayer.Add(_elem5);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.List) {
                            {
                                // A second field 3 in the same stream replaces the earlier top
                                // layer list instead of appending to it.
                                TopLayer = new List<Decal>();
                                TList _list6 = iprot.ReadListBegin();
                                for( int _i7 = 0; _i7 < _list6.Count; ++_i7)
                                {
                                    Decal _elem8;
                                    _elem8 = new Decal();
                                    _elem8.Read(iprot);
                                    TopLayer.Add(_elem8);
                                }
                                iprot.ReadListEnd();
                            }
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
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("DecalLayers");
            oprot.WriteStructBegin(struc);
            // One TField is reused for all layers, and the layers are written in ID order 1, 2, 3.
            TField field = new TField();
            if (LeftLayer != null && __isset.leftLayer) {
                field.Name = "leftLayer";
                field.Type = TType.List;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                {
                    // The element type and count are written first, then each decal through its
                    // own Write, so every entry must be non-null. Each decal always sends all nine
                    // of its fields.
                    oprot.WriteListBegin(new TList(TType.Struct, LeftLayer.Count));
                    foreach (Decal _iter9 in LeftLayer)
                    {
                        _iter9.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (RightLayer != null && __isset.rightLayer) {
                field.Name = "rightLayer";
                field.Type = TType.List;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, RightLayer.Count));
                    foreach (Decal _iter10 in RightLayer)
                    {
                        _iter10.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (TopLayer != null && __isset.topLayer) {
                field.Name = "topLayer";
                field.Type = TType.List;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, TopLayer.Count));
                    foreach (Decal _iter11 in TopLayer)
                    {
                        _iter11.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // The stop marker is written even when no layer is set, which gives an empty struct
            // that Read accepts.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Only set, non-null layers are printed. Each list is appended through List's ToString,
        /// which shows its type name rather than its decals.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("DecalLayers(");
            if (LeftLayer != null && __isset.leftLayer) {
                __sb.Append(", LeftLayer: ");
                __sb.Append(LeftLayer);
            }
            if (RightLayer != null && __isset.rightLayer) {
                __sb.Append(", RightLayer: ");
                __sb.Append(RightLayer);
            }
            if (TopLayer != null && __isset.topLayer) {
                __sb.Append(", TopLayer: ");
                __sb.Append(TopLayer);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
