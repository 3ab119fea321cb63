/*
 * Struct for a car's look, read and written field by field by id. It holds two maps keyed by enum
 * values (a PaintInfo per PaintDetail and a list of DecalLayer per DecalView), two int ids and a
 * nested Rims struct. Every field is optional and flagged in __isset by its setter, and Read
 * assigns through the properties, so a struct that is read and then written sends the same fields
 * back. The nested PaintInfo, DecalLayer and Rims objects read and write themselves on the same
 * protocol, so their calls must stay between the map, list and field begin and end calls around
 * them.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace dr3d.model
{
    /// <summary>
    /// Customization of a car: paint per part, decal layers per side, stock paint and tint ids, rims.
    /// </summary>
    [Serializable]
    public class Customization : TBase
    {
        /// <summary>
        /// Keyed by the PaintDetail enum; on the wire each key is its i32 value.
        /// </summary>
        private Dictionary<PaintDetail, PaintInfo> _paint;
        /// <summary>
        /// Each DecalView maps to an ordered list, and the list order is kept on the wire.
        /// </summary>
        private Dictionary<DecalView, List<DecalLayer>> _decals;
        private int _stockPaintId;
        private int _stockTintId;
        private Rims _rims;

        public Dictionary<PaintDetail, PaintInfo> Paint
        {
            get
            {
                return _paint;
            }
            set
            {
                // The flag is set even when the value is null. Write also checks for null, so a
                // null map is omitted.
                __isset.paint = true;
                this._paint = value;
            }
        }

        public Dictionary<DecalView, List<DecalLayer>> Decals
        {
            get
            {
                return _decals;
            }
            set
            {
                __isset.decals = true;
                this._decals = value;
            }
        }

        /// <summary>
        /// An int defaults to 0 and cannot mark absence, so the flag decides whether the id is
        /// sent.
        /// </summary>
        public int StockPaintId
        {
            get
            {
                return _stockPaintId;
            }
            set
            {
                __isset.stockPaintId = true;
                this._stockPaintId = value;
            }
        }

        public int StockTintId
        {
            get
            {
                return _stockTintId;
            }
            set
            {
                __isset.stockTintId = true;
                this._stockTintId = value;
            }
        }

        public Rims Rims
        {
            get
            {
                return _rims;
            }
            set
            {
                __isset.rims = true;
                this._rims = value;
            }
        }

        /// <summary>
        /// One flag per property, set only by the setters. Clearing a field means resetting its
        /// flag, not only its value.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool paint;
            public bool decals;
            public bool stockPaintId;
            public bool stockTintId;
            public bool rims;
        }

        public Customization() {
        }

        /// <summary>
        /// Reads fields until Stop and dispatches on their id. Each case checks the wire type and
        /// skips a mismatch, which leaves that property unset.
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
                        if (field.Type == TType.Map) {
                            {
                                // A new dictionary replaces any earlier one, so a repeated field 1
                                // keeps only the last map. Within one map a repeated key
                                // overwrites: two entries for the same PaintDetail leave only the
                                // second.
                                Paint = new Dictionary<PaintDetail, PaintInfo>();
                                TMap _map0 = iprot.ReadMapBegin();
                                for( int _i1 = 0; _i1 < _map0.Count; ++_i1)
                                {
                                    PaintDetail _key2;
                                    PaintInfo _val3;
                                    // The i32 is cast to the enum with no range check, so an
                                    // unknown number becomes an unnamed PaintDetail key.
                                    _key2 = (PaintDetail)iprot.ReadI32();
                                    _val3 = new PaintInfo();
                                    // Each PaintInfo reads its own struct in full before the next
                                    // key is read.
                                    _val3.Read(iprot);
                                    Paint[_key2] = _val3;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Map) {
                            {
                                // Same replace-on-repeat rule as Paint. Each map value is itself a
                                // list with its own header.
                                Decals = new Dictionary<DecalView, List<DecalLayer>>();
                                TMap _map4 = iprot.ReadMapBegin();
                                for( int _i5 = 0; _i5 < _map4.Count; ++_i5)
                                {
                                    DecalView _key6;
                                    List<DecalLayer> _val7;
                                    _key6 = (DecalView)iprot.ReadI32();
                                    {
                                        // A fresh list for each key, filled with elements in wire
                                        // order.
                                        _val7 = new List<DecalLayer>();
                                        TList _list8 = iprot.ReadListBegin();
                                        for( int _i9 = 0; _i9 < _list8.Count; ++_i9)
                                        {
                                            DecalLayer _elem10;
                                            _elem10 = new DecalLayer();
                                            _elem10.Read(iprot);
                                            _val7.Add(_elem10);
                                        }
                                        iprot.ReadListEnd();
                                    }
                                    // A repeated DecalView key replaces the earlier list rather
                                    // than merging with it.
                                    Decals[_key6] = _val7;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I32) {
                            StockPaintId = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            StockTintId = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.Struct) {
                            // The new Rims is assigned, and flagged, before its Read runs, so an
                            // exception inside Rims.Read leaves a partly filled Rims on this
                            // object.
                            Rims = new Rims();
                            Rims.Read(iprot);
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

        /// <summary>
        /// Writes fields in id order 1 to 5. Reference fields need both the flag and a non-null
        /// value; the int fields need only the flag.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Customization");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            if (Paint != null && __isset.paint) {
                field.Name = "paint";
                field.Type = TType.Map;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                {
                    // The map header gives the key type i32, the value type struct and the entry
                    // count up front. The count comes from Paint.Count, so the dictionary must not
                    // change while it is being written.
                    oprot.WriteMapBegin(new TMap(TType.I32, TType.Struct, Paint.Count));
                    foreach (PaintDetail _iter11 in Paint.Keys)
                    {
                        // The enum key is written as its underlying int, the reverse of the cast
                        // in Read.
                        oprot.WriteI32((int)_iter11);
                        // Every value in Paint must be non-null, because each one writes itself
                        // here.
                        Paint[_iter11].Write(oprot);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Decals != null && __isset.decals) {
                field.Name = "decals";
                field.Type = TType.Map;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                {
                    // The value type is List, and each value then writes its own list header with
                    // its element count.
                    oprot.WriteMapBegin(new TMap(TType.I32, TType.List, Decals.Count));
                    foreach (DecalView _iter12 in Decals.Keys)
                    {
                        oprot.WriteI32((int)_iter12);
                        {
                            // Every list stored in Decals must be non-null, because its Count is
                            // read for the list header.
                            oprot.WriteListBegin(new TList(TType.Struct, Decals[_iter12].Count));
                            foreach (DecalLayer _iter13 in Decals[_iter12])
                            {
                                _iter13.Write(oprot);
                            }
                            oprot.WriteListEnd();
                        }
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            // Assigning 0 still sends the field, because only the flag is tested.
            if (__isset.stockPaintId) {
                field.Name = "stockPaintId";
                field.Type = TType.I32;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(StockPaintId);
                oprot.WriteFieldEnd();
            }
            if (__isset.stockTintId) {
                field.Name = "stockTintId";
                field.Type = TType.I32;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(StockTintId);
                oprot.WriteFieldEnd();
            }
            // Rims is written as a nested struct inside field 5, bracketed by this field's begin
            // and end calls.
            if (Rims != null && __isset.rims) {
                field.Name = "rims";
                field.Type = TType.Struct;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                Rims.Write(oprot);
                oprot.WriteFieldEnd();
            }
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Only flagged, non-null fields appear, each preceded by ", ". The maps are appended
        /// through the dictionary's own ToString, which gives the collection type rather than the
        /// entries.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Customization(");
            if (Paint != null && __isset.paint) {
                __sb.Append(", Paint: ");
                __sb.Append(Paint);
            }
            if (Decals != null && __isset.decals) {
                __sb.Append(", Decals: ");
                __sb.Append(Decals);
            }
            if (__isset.stockPaintId) {
                __sb.Append(", StockPaintId: ");
                __sb.Append(StockPaintId);
            }
            if (__isset.stockTintId) {
                __sb.Append(", StockTintId: ");
                __sb.Append(StockTintId);
            }
            if (Rims != null && __isset.rims) {
                __sb.Append(", Rims: ");
                __sb.Append(Rims== null ? "<null>" : Rims.ToString());
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
