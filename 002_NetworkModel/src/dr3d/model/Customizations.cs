/*
 * Groups the customisation choices for a car into four lists, two of CustomizationColor and two of
 * CustomizationAsset, and serialises them as Thrift list fields 1 to 4. Every list is optional.
 * Each property setter records presence in __isset, and Read assigns a fresh list through that
 * setter when the field arrives. Write and ToString emit a list only when it is both flagged and
 * non-null. Each element serialises itself with its own Read and Write, so a required field
 * missing from any element aborts the whole read.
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
    /// Customizations a car offers: stock paints and tints, decal and rim assets.
    /// </summary>
    [Serializable]
    public class Customizations : TBase
    {
        /// <summary>
        /// Backing lists start null; nothing here allocates them until Read or a caller assigns
        /// one.
        /// </summary>
        private List<CustomizationColor> _stockPaints;
        private List<CustomizationColor> _stockTints;
        private List<CustomizationAsset> _decals;
        private List<CustomizationAsset> _rims;

        public List<CustomizationColor> StockPaints
        {
            get
            {
                return _stockPaints;
            }
            set
            {
                // The flag is set even when the value assigned is null; Write still omits the
                // field because it also checks for null.
                __isset.stockPaints = true;
                this._stockPaints = value;
            }
        }

        public List<CustomizationColor> StockTints
        {
            get
            {
                return _stockTints;
            }
            set
            {
                __isset.stockTints = true;
                this._stockTints = value;
            }
        }

        public List<CustomizationAsset> Decals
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

        public List<CustomizationAsset> Rims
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
        /// Presence flags for the four lists, one for each of field ids 1 to 4 in declaration
        /// order.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool stockPaints;
            public bool stockTints;
            public bool decals;
            public bool rims;
        }

        /// <summary>
        /// Leaves all four lists null and unflagged, so a fresh instance writes an empty struct
        /// containing only the Stop marker.
        /// </summary>
        public Customizations() {
        }

        /// <summary>
        /// Unlike the element types, this struct has no required fields, so an empty struct reads
        /// successfully and leaves every list null.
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
                        // A field with the right id but a non-list wire type is skipped, leaving
                        // StockPaints untouched and its flag unchanged.
                        if (field.Type == TType.List) {
                            {
                                // Assigning through the property before filling the list sets the
                                // flag. A repeated field 1 replaces the earlier list rather than
                                // appending to it.
                                StockPaints = new List<CustomizationColor>();
                                TList _list0 = iprot.ReadListBegin();
                                // The element count comes from the list header. For example, a
                                // header of 3 reads exactly three CustomizationColor structs in
                                // sequence; each throws INVALID_DATA if its Id or Color is absent,
                                // which leaves StockPaints partly filled.
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    CustomizationColor _elem2;
                                    _elem2 = new CustomizationColor();
                                    _elem2.Read(iprot);
                                    StockPaints.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                StockTints = new List<CustomizationColor>();
                                TList _list3 = iprot.ReadListBegin();
                                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                                {
                                    CustomizationColor _elem5;
                                    _elem5 = new CustomizationColor();
                                    _elem5.Read(iprot);
                                    StockTints.Add(_elem5);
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
                                // Decals and rims are read as CustomizationAsset, so each element
                                // must carry both its id and its asset name.
                                Decals = new List<CustomizationAsset>();
                                TList _list6 = iprot.ReadListBegin();
                                for( int _i7 = 0; _i7 < _list6.Count; ++_i7)
                                {
                                    CustomizationAsset _elem8;
                                    _elem8 = new CustomizationAsset();
                                    _elem8.Read(iprot);
                                    Decals.Add(_elem8);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.List) {
                            {
                                Rims = new List<CustomizationAsset>();
                                TList _list9 = iprot.ReadListBegin();
                                for( int _i10 = 0; _i10 < _list9.Count; ++_i10)
                                {
                                    CustomizationAsset _elem11;
                                    _elem11 = new CustomizationAsset();
                                    _elem11.Read(iprot);
                                    Rims.Add(_elem11);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown field ids are skipped, so extra fields in the stream do not stop the
                    // read.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Customizations");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // Both conditions matter: without the null test a list assigned null would make
            // StockPaints.Count throw, and a list whose flag has been cleared is treated as absent
            // even if it is non-null.
            if (StockPaints != null && __isset.stockPaints) {
                field.Name = "stockPaints";
                field.Type = TType.List;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                {
                    // The header takes the element type Struct and the count at this moment, so
                    // the list must not change until every element has been written.
                    oprot.WriteListBegin(new TList(TType.Struct, StockPaints.Count));
                    foreach (CustomizationColor _iter12 in StockPaints)
                    {
                        _iter12.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (StockTints != null && __isset.stockTints) {
                field.Name = "stockTints";
                field.Type = TType.List;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, StockTints.Count));
                    foreach (CustomizationColor _iter13 in StockTints)
                    {
                        _iter13.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // Decals and Rims follow the same rule, and each element is written by
            // CustomizationAsset.Write with both of its fields.
            if (Decals != null && __isset.decals) {
                field.Name = "decals";
                field.Type = TType.List;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Decals.Count));
                    foreach (CustomizationAsset _iter14 in Decals)
                    {
                        _iter14.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Rims != null && __isset.rims) {
                field.Name = "rims";
                field.Type = TType.List;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Rims.Count));
                    foreach (CustomizationAsset _iter15 in Rims)
                    {
                        _iter15.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // With all four lists absent, the output is just struct begin, Stop and struct end,
            // which Read accepts as an empty Customizations.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Customizations(");
            // Lists are appended through their own ToString, so this shows the list type name
            // rather than the elements.
            if (StockPaints != null && __isset.stockPaints) {
                __sb.Append(", StockPaints: ");
                __sb.Append(StockPaints);
            }
            if (StockTints != null && __isset.stockTints) {
                __sb.Append(", StockTints: ");
                __sb.Append(StockTints);
            }
            if (Decals != null && __isset.decals) {
                __sb.Append(", Decals: ");
                __sb.Append(Decals);
            }
            if (Rims != null && __isset.rims) {
                __sb.Append(", Rims: ");
                __sb.Append(Rims);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
