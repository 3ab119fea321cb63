/*
 * Bundles the player's progress record into one Thrift struct of nineteen optional fields:
 * scalars, int and double lists, two string-keyed maps and five nested structs, including
 * OnlineLadder. Every setter raises its flag in __isset. Write emits a field only when it is
 * flagged and, for reference types, non-null, and Read assigns through the setters so whatever it
 * decodes is flagged. Nested structs and map values are decoded by calling their own Read on the
 * same protocol, so field IDs 1 to 19 and their wire types must stay matched between Read and
 * Write here.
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
    /// Game progress counters and the state of the map activities.
    /// </summary>
    [Serializable]
    public class ProgressEvents : TBase
    {
        /// <summary>
        /// Collections are held by reference: a getter returns the stored list or map itself, so
        /// adding to it changes what Write sends without calling the setter. Such in-place changes
        /// reach the stream only if the field was already flagged.
        /// </summary>
        private List<int> _tutorial;
        private int _sessions;
        /// <summary>
        /// This is the only double scalar; Read accepts field 3 only when it is typed TType.Double.
        /// </summary>
        private double _ingameTime;
        private int _lastTutorEvent;
        private int _purchaseNumber;
        private List<int> _delayedEvents;
        private bool _kristiCarOwned;
        private bool _isRecieveGSBonus;
        /// <summary>
        /// This is the only list of doubles; both its list header and its elements use
        /// TType.Double, unlike the int lists.
        /// </summary>
        private List<double> _launchPlayerReactions;
        private List<int> _addedGiftsHashList;
        private List<int> _purchasedReceptHashList;
        /// <summary>
        /// In both map fields, keys travel as strings. Read assigns entries by key, so a repeated
        /// key keeps the last value received.
        /// </summary>
        private Dictionary<string, bool> _careerProCollectedRewards;
        private Dictionary<string, VirtualGood> _virtualGoods;
        /// <summary>
        /// Nested structs serialize themselves; this class only frames them as fields 14 to 18.
        /// </summary>
        private WorkshopInfo _workshop;
        private BlackMarketInfo _blackmarket;
        private DailyRace _dailyRace;
        private OnlineLadder _onlineLadder;
        private ChampionshipResultInfo _champResult;
        private bool _userAgreement;

        public List<int> Tutorial
        {
            get
            {
                return _tutorial;
            }
            set
            {
                // As with every setter here, the flag is raised even for null; Write then still
                // omits the list, because it also checks for null.
                __isset.tutorial = true;
                this._tutorial = value;
            }
        }

        public int Sessions
        {
            get
            {
                return _sessions;
            }
            set
            {
                // Scalar setters flag the field for any value, including 0, so Write will send it
                // from then on.
                __isset.sessions = true;
                this._sessions = value;
            }
        }

        public double IngameTime
        {
            get
            {
                return _ingameTime;
            }
            set
            {
                __isset.ingameTime = true;
                this._ingameTime = value;
            }
        }

        public int LastTutorEvent
        {
            get
            {
                return _lastTutorEvent;
            }
            set
            {
                __isset.lastTutorEvent = true;
                this._lastTutorEvent = value;
            }
        }

        public int PurchaseNumber
        {
            get
            {
                return _purchaseNumber;
            }
            set
            {
                __isset.purchaseNumber = true;
                this._purchaseNumber = value;
            }
        }

        public List<int> DelayedEvents
        {
            get
            {
                return _delayedEvents;
            }
            set
            {
                __isset.delayedEvents = true;
                this._delayedEvents = value;
            }
        }

        public bool KristiCarOwned
        {
            get
            {
                return _kristiCarOwned;
            }
            set
            {
                __isset.kristiCarOwned = true;
                this._kristiCarOwned = value;
            }
        }

        public bool IsRecieveGSBonus
        {
            get
            {
                return _isRecieveGSBonus;
            }
            set
            {
                __isset.isRecieveGSBonus = true;
                this._isRecieveGSBonus = value;
            }
        }

        public List<double> LaunchPlayerReactions
        {
            get
            {
                return _launchPlayerReactions;
            }
            set
            {
                __isset.launchPlayerReactions = true;
                this._launchPlayerReactions = value;
            }
        }

        public List<int> AddedGiftsHashList
        {
            get
            {
                return _addedGiftsHashList;
            }
            set
            {
                __isset.addedGiftsHashList = true;
                this._addedGiftsHashList = value;
            }
        }

        public List<int> PurchasedReceptHashList
        {
            get
            {
                return _purchasedReceptHashList;
            }
            set
            {
                __isset.purchasedReceptHashList = true;
                this._purchasedReceptHashList = value;
            }
        }

        public Dictionary<string, bool> CareerProCollectedRewards
        {
            get
            {
                return _careerProCollectedRewards;
            }
            set
            {
                __isset.careerProCollectedRewards = true;
                this._careerProCollectedRewards = value;
            }
        }

        public Dictionary<string, VirtualGood> VirtualGoods
        {
            get
            {
                return _virtualGoods;
            }
            set
            {
                __isset.virtualGoods = true;
                this._virtualGoods = value;
            }
        }

        public WorkshopInfo Workshop
        {
            get
            {
                return _workshop;
            }
            set
            {
                __isset.workshop = true;
                this._workshop = value;
            }
        }

        public BlackMarketInfo Blackmarket
        {
            get
            {
                return _blackmarket;
            }
            set
            {
                __isset.blackmarket = true;
                this._blackmarket = value;
            }
        }

        public DailyRace DailyRace
        {
            get
            {
                return _dailyRace;
            }
            set
            {
                __isset.dailyRace = true;
                this._dailyRace = value;
            }
        }

        public OnlineLadder OnlineLadder
        {
            get
            {
                return _onlineLadder;
            }
            set
            {
                __isset.onlineLadder = true;
                this._onlineLadder = value;
            }
        }

        public ChampionshipResultInfo ChampResult
        {
            get
            {
                return _champResult;
            }
            set
            {
                __isset.champResult = true;
                this._champResult = value;
            }
        }

        public bool UserAgreement
        {
            get
            {
                return _userAgreement;
            }
            set
            {
                __isset.userAgreement = true;
                this._userAgreement = value;
            }
        }

        /// <summary>
        /// Holds one flag per field, in ID order 1 to 19. Write, ToString and the setters all rely
        /// on these flags, while Read reaches them only through the setters.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool tutorial;
            public bool sessions;
            public bool ingameTime;
            public bool lastTutorEvent;
            public bool purchaseNumber;
            public bool delayedEvents;
            public bool kristiCarOwned;
            public bool isRecieveGSBonus;
            public bool launchPlayerReactions;
            public bool addedGiftsHashList;
            public bool purchasedReceptHashList;
            public bool careerProCollectedRewards;
            public bool virtualGoods;
            public bool workshop;
            public bool blackmarket;
            public bool dailyRace;
            public bool onlineLadder;
            public bool champResult;
            public bool userAgreement;
        }

        public ProgressEvents() {
        }

        /// <summary>
        /// Loops over fields until Stop and routes each one by ID. A known ID with an unexpected
        /// wire type, or an unknown ID, is skipped through TProtocolUtil.Skip, so the rest of the
        /// struct still decodes. Fields absent from the stream keep whatever the object already
        /// held.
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
                                // A new list replaces any earlier one before elements are added,
                                // so reading twice into the same object does not append to old
                                // contents.
                                Tutorial = new List<int>();
                                // The list header gives the element count, and the loop reads
                                // exactly that many I32 values. For example, a header of count 3
                                // followed by 4, 7 and 9 yields Tutorial = [4, 7, 9], while a
                                // count of 0 yields an empty but flagged list.
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    int _elem2;
                                    _elem2 = iprot.ReadI32();
                                    Tutorial.Add(_elem2);
                                }
                                // ReadListEnd closes the list before ReadFieldEnd closes the
                                // field; this nesting mirrors WriteListEnd followed by
                                // WriteFieldEnd in Write.
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.I32) {
                            Sessions = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Double) {
                            IngameTime = iprot.ReadDouble();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.I32) {
                            LastTutorEvent = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I32) {
                            PurchaseNumber = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.List) {
                            {
                                // Field 6 uses the same int-list pattern as field 1, with a fresh
                                // list that replaces the old one.
                                DelayedEvents = new List<int>();
                                TList _list3 = iprot.ReadListBegin();
                                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                                {
                                    int _elem5;
                                    _elem5 = iprot.ReadI32();
                                    DelayedEvents.Add(_elem5);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.Bool) {
                            KristiCarOwned = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.Bool) {
                            IsRecieveGSBonus = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 9:
                        if (field.Type == TType.List) {
                            {
                                // Elements are read as doubles, matching the TType.Double element
                                // type that Write puts in this list's header.
                                LaunchPlayerReactions = new List<double>();
                                TList _list6 = iprot.ReadListBegin();
                                for( int _i7 = 0; _i7 < _list6.Count; ++_i7)
                                {
                                    double _elem8;
                                    _elem8 = iprot.ReadDouble();
                                    LaunchPlayerReactions.Add(_elem8);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 10:
                        if (field.Type == TType.List) {
                            {
                                // Fields 10 and 11 follow the int-list pattern of field 1: a fresh
                                // list, a count from the header, and one I32 per element.
                                AddedGiftsHashList = new List<int>();
                                TList _list9 = iprot.ReadListBegin();
                                for( int _i10 = 0; _i10 < _list9.Count; ++_i10)
                                {
                                    int _elem11;
                                    _elem11 = iprot.ReadI32();
                                    AddedGiftsHashList.Add(_elem11);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 11:
                        if (field.Type == TType.List) {
                            {
                                PurchasedReceptHashList = new List<int>();
                                TList _list12 = iprot.ReadListBegin();
                                for( int _i13 = 0; _i13 < _list12.Count; ++_i13)
                                {
                                    int _elem14;
                                    _elem14 = iprot.ReadI32();
                                    PurchasedReceptHashList.Add(_elem14);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 12:
                        if (field.Type == TType.Map) {
                            {
                                // Map entries arrive as a key then a value, repeated for the count
                                // in the header. Because the indexer assigns rather than adds, a
                                // repeated key overwrites instead of throwing: the entries ("a",
                                // true) and ("a", false) leave a single key "a" mapped to false.
                                CareerProCollectedRewards = new Dictionary<string, bool>();
                                TMap _map15 = iprot.ReadMapBegin();
                                for( int _i16 = 0; _i16 < _map15.Count; ++_i16)
                                {
                                    string _key17;
                                    bool _val18;
                                    _key17 = iprot.ReadString();
                                    _val18 = iprot.ReadBool();
                                    CareerProCollectedRewards[_key17] = _val18;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 13:
                        if (field.Type == TType.Map) {
                            {
                                // Each value is a new VirtualGood filled by its own Read, which
                                // consumes exactly one nested struct before the next key is read.
                                VirtualGoods = new Dictionary<string, VirtualGood>();
                                TMap _map19 = iprot.ReadMapBegin();
                                for( int _i20 = 0; _i20 < _map19.Count; ++_i20)
                                {
                                    string _key21;
                                    VirtualGood _val22;
                                    _key21 = iprot.ReadString();
                                    _val22 = new VirtualGood();
                                    _val22.Read(iprot);
                                    VirtualGoods[_key21] = _val22;
                                }
                                iprot.ReadMapEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 14:
                        if (field.Type == TType.Struct) {
                            // Nested structs are always created fresh, so a decoded Workshop never
                            // shares state with one the object held before the read.
                            Workshop = new WorkshopInfo();
                            Workshop.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 15:
                        if (field.Type == TType.Struct) {
                            Blackmarket = new BlackMarketInfo();
                            Blackmarket.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 16:
                        if (field.Type == TType.Struct) {
                            DailyRace = new DailyRace();
                            DailyRace.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 17:
                        if (field.Type == TType.Struct) {
                            // OnlineLadder's own Read applies the same skip rules to its fields 1
                            // to 5 and flags only what it finds.
                            OnlineLadder = new OnlineLadder();
                            OnlineLadder.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 18:
                        if (field.Type == TType.Struct) {
                            ChampResult = new ChampionshipResultInfo();
                            ChampResult.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 19:
                        if (field.Type == TType.Bool) {
                            // Field 19 is the last known ID; any higher ID falls to the default
                            // case.
                            UserAgreement = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unknown field IDs are skipped whole, including any nested lists, maps or
                    // structs, so they never reach a property.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Writes flagged fields in ID order 1 to 19, each framed by WriteFieldBegin and
        /// WriteFieldEnd, and ends with the stop marker that Read looks for. Flagged collections
        /// and nested structs are still left out when they are null.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("ProgressEvents");
            oprot.WriteStructBegin(struc);
            TField field = new TField();
            // A flagged null list is left out entirely, while a flagged empty list is written with
            // count 0. The reader then sees no field in the first case and an empty, flagged list
            // in the second.
            if (Tutorial != null && __isset.tutorial) {
                field.Name = "tutorial";
                field.Type = TType.List;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                {
                    // The header declares I32 elements and the current Count before the elements
                    // follow. The list must not be modified during this loop, because List
                    // enumeration throws on changes and the count would no longer match.
                    oprot.WriteListBegin(new TList(TType.I32, Tutorial.Count));
                    foreach (int _iter23 in Tutorial)
                    {
                        oprot.WriteI32(_iter23);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // Scalars have no null case, so the flag alone decides; a flagged 0 is sent as 0.
            if (__isset.sessions) {
                field.Name = "sessions";
                field.Type = TType.I32;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(Sessions);
                oprot.WriteFieldEnd();
            }
            if (__isset.ingameTime) {
                field.Name = "ingameTime";
                field.Type = TType.Double;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteDouble(IngameTime);
                oprot.WriteFieldEnd();
            }
            if (__isset.lastTutorEvent) {
                field.Name = "lastTutorEvent";
                field.Type = TType.I32;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(LastTutorEvent);
                oprot.WriteFieldEnd();
            }
            if (__isset.purchaseNumber) {
                field.Name = "purchaseNumber";
                field.Type = TType.I32;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(PurchaseNumber);
                oprot.WriteFieldEnd();
            }
            // Same rule as field 1: the list needs both its flag and a non-null value to be
            // written.
            if (DelayedEvents != null && __isset.delayedEvents) {
                field.Name = "delayedEvents";
                field.Type = TType.List;
                field.ID = 6;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.I32, DelayedEvents.Count));
                    foreach (int _iter24 in DelayedEvents)
                    {
                        oprot.WriteI32(_iter24);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (__isset.kristiCarOwned) {
                field.Name = "kristiCarOwned";
                field.Type = TType.Bool;
                field.ID = 7;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(KristiCarOwned);
                oprot.WriteFieldEnd();
            }
            if (__isset.isRecieveGSBonus) {
                field.Name = "isRecieveGSBonus";
                field.Type = TType.Bool;
                field.ID = 8;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(IsRecieveGSBonus);
                oprot.WriteFieldEnd();
            }
            if (LaunchPlayerReactions != null && __isset.launchPlayerReactions) {
                field.Name = "launchPlayerReactions";
                field.Type = TType.List;
                field.ID = 9;
                oprot.WriteFieldBegin(field);
                {
                    // The element type here is Double, unlike the other lists, and Read relies on
                    // this to decode the values as doubles.
                    oprot.WriteListBegin(new TList(TType.Double, LaunchPlayerReactions.Count));
                    foreach (double _iter25 in LaunchPlayerReactions)
                    {
                        oprot.WriteDouble(_iter25);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (AddedGiftsHashList != null && __isset.addedGiftsHashList) {
                field.Name = "addedGiftsHashList";
                field.Type = TType.List;
                field.ID = 10;
                oprot.WriteFieldBegin(field);
                {
                    // Fields 10 and 11 are written exactly like field 1, with an I32 header and
                    // one I32 per element.
                    oprot.WriteListBegin(new TList(TType.I32, AddedGiftsHashList.Count));
                    foreach (int _iter26 in AddedGiftsHashList)
                    {
                        oprot.WriteI32(_iter26);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (PurchasedReceptHashList != null && __isset.purchasedReceptHashList) {
                field.Name = "purchasedReceptHashList";
                field.Type = TType.List;
                field.ID = 11;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.I32, PurchasedReceptHashList.Count));
                    foreach (int _iter27 in PurchasedReceptHashList)
                    {
                        oprot.WriteI32(_iter27);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (CareerProCollectedRewards != null && __isset.careerProCollectedRewards) {
                field.Name = "careerProCollectedRewards";
                field.Type = TType.Map;
                field.ID = 12;
                oprot.WriteFieldBegin(field);
                {
                    // The map header records the key type, value type and count before any
                    // entries. Each key is then written, and its value is looked up by that key.
                    oprot.WriteMapBegin(new TMap(TType.String, TType.Bool, CareerProCollectedRewards.Count));
                    // Entries go out in Dictionary enumeration order. The reader rebuilds a
                    // dictionary, so the order carries no meaning.
                    foreach (string _iter28 in CareerProCollectedRewards.Keys)
                    {
                        oprot.WriteString(_iter28);
                        oprot.WriteBool(CareerProCollectedRewards[_iter28]);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (VirtualGoods != null && __isset.virtualGoods) {
                field.Name = "virtualGoods";
                field.Type = TType.Map;
                field.ID = 13;
                oprot.WriteFieldBegin(field);
                {
                    // Values are nested structs, so each entry writes a string key followed by the
                    // VirtualGood's own struct encoding. Every value must be non-null, since Write
                    // is called on each one directly.
                    oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, VirtualGoods.Count));
                    foreach (string _iter29 in VirtualGoods.Keys)
                    {
                        oprot.WriteString(_iter29);
                        VirtualGoods[_iter29].Write(oprot);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            // Nested struct fields are emitted only when flagged and non-null. Each nested Write
            // produces its own fields and stop marker inside this field frame.
            if (Workshop != null && __isset.workshop) {
                field.Name = "workshop";
                field.Type = TType.Struct;
                field.ID = 14;
                oprot.WriteFieldBegin(field);
                Workshop.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (Blackmarket != null && __isset.blackmarket) {
                field.Name = "blackmarket";
                field.Type = TType.Struct;
                field.ID = 15;
                oprot.WriteFieldBegin(field);
                Blackmarket.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (DailyRace != null && __isset.dailyRace) {
                field.Name = "dailyRace";
                field.Type = TType.Struct;
                field.ID = 16;
                oprot.WriteFieldBegin(field);
                DailyRace.Write(oprot);
                oprot.WriteFieldEnd();
            }
            // OnlineLadder writes only its own flagged fields, so a ladder with no flags set still
            // appears here as an empty struct, and the reader gets a flagged OnlineLadder with
            // nothing set.
            if (OnlineLadder != null && __isset.onlineLadder) {
                field.Name = "onlineLadder";
                field.Type = TType.Struct;
                field.ID = 17;
                oprot.WriteFieldBegin(field);
                OnlineLadder.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (ChampResult != null && __isset.champResult) {
                field.Name = "champResult";
                field.Type = TType.Struct;
                field.ID = 18;
                oprot.WriteFieldBegin(field);
                ChampResult.Write(oprot);
                oprot.WriteFieldEnd();
            }
            // Field 19 is a plain bool, so only its flag decides; a flagged false is written
            // explicitly.
            if (__isset.userAgreement) {
                field.Name = "userAgreement";
                field.Type = TType.Bool;
                field.ID = 19;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(UserAgreement);
                oprot.WriteFieldEnd();
            }
            // The stop marker is written even when no field was, giving an empty struct that Read
            // decodes without setting any flag.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Builds a debug string under the same per-field conditions as Write, so unset or null
        /// fields are left out. Nested structs are rendered by their own ToString.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("ProgressEvents(");
            if (Tutorial != null && __isset.tutorial) {
                __sb.Append(", Tutorial: ");
                __sb.Append(Tutorial);
            }
            if (__isset.sessions) {
                __sb.Append(", Sessions: ");
                __sb.Append(Sessions);
            }
            if (__isset.ingameTime) {
                __sb.Append(", IngameTime: ");
                __sb.Append(IngameTime);
            }
            if (__isset.lastTutorEvent) {
                __sb.Append(", LastTutorEvent: ");
                __sb.Append(LastTutorEvent);
            }
            if (__isset.purchaseNumber) {
                __sb.Append(", PurchaseNumber: ");
                __sb.Append(PurchaseNumber);
            }
            if (DelayedEvents != null && __isset.delayedEvents) {
                __sb.Append(", DelayedEvents: ");
                __sb.Append(DelayedEvents);
            }
            if (__isset.kristiCarOwned) {
                __sb.Append(", KristiCarOwned: ");
                __sb.Append(KristiCarOwned);
            }
            if (__isset.isRecieveGSBonus) {
                __sb.Append(", IsRecieveGSBonus: ");
                __sb.Append(IsRecieveGSBonus);
            }
            if (LaunchPlayerReactions != null && __isset.launchPlayerReactions) {
                __sb.Append(", LaunchPlayerReactions: ");
                __sb.Append(LaunchPlayerReactions);
            }
            if (AddedGiftsHashList != null && __isset.addedGiftsHashList) {
                __sb.Append(", AddedGiftsHashList: ");
                __sb.Append(AddedGiftsHashList);
            }
            if (PurchasedReceptHashList != null && __isset.purchasedReceptHashList) {
                __sb.Append(", PurchasedReceptHashList: ");
                __sb.Append(PurchasedReceptHashList);
            }
            if (CareerProCollectedRewards != null && __isset.careerProCollectedRewards) {
                __sb.Append(", CareerProCollectedRewards: ");
                // Maps and lists are appended as objects, so the text comes from their own
                // ToString.
                __sb.Append(CareerProCollectedRewards);
            }
            if (VirtualGoods != null && __isset.virtualGoods) {
                __sb.Append(", VirtualGoods: ");
                __sb.Append(VirtualGoods);
            }
            if (Workshop != null && __isset.workshop) {
                __sb.Append(", Workshop: ");
                __sb.Append(Workshop== null ? "<null>" : Workshop.ToString());
            }
            if (Blackmarket != null && __isset.blackmarket) {
                __sb.Append(", Blackmarket: ");
                __sb.Append(Blackmarket== null ? "<null>" : Blackmarket.ToString());
            }
            if (DailyRace != null && __isset.dailyRace) {
                __sb.Append(", DailyRace: ");
                __sb.Append(DailyRace== null ? "<null>" : DailyRace.ToString());
            }
            if (OnlineLadder != null && __isset.onlineLadder) {
                __sb.Append(", OnlineLadder: ");
                __sb.Append(OnlineLadder== null ? "<null>" : OnlineLadder.ToString());
            }
            if (ChampResult != null && __isset.champResult) {
                __sb.Append(", ChampResult: ");
                __sb.Append(ChampResult== null ? "<null>" : ChampResult.ToString());
            }
            if (__isset.userAgreement) {
                __sb.Append(", UserAgreement: ");
                __sb.Append(UserAgreement);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
