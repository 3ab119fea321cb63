/*
 * Groups fifteen required and seven optional values, most of them nested structs, lists or
 * string-keyed maps, into one record, and converts it to and from a Thrift protocol stream. Write
 * sends required fields unconditionally. Optional fields go out only when their setter has run, as
 * tracked in the public __isset struct, and their value is non-null. Read recreates each nested
 * object and delegates to that object's own Read on the same protocol. After the struct ends, it
 * throws INVALID_DATA if any required field is absent. Field IDs and wire types must agree between
 * both methods and any peer.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

using com.selsario.analytics;

namespace NetworkModel
{
    /// <summary>
    /// Profile object
    /// </summary>
    [Serializable]
    public class Profile : TBase
    {
        /// <summary>
        /// Records which optional fields (IDs 11 and 17 to 22) have been assigned through their
        /// setters. Write and ToString include an optional field only when its flag is true and its
        /// value is non-null. The class itself never clears a flag, so to drop an optional field
        /// from output, either reset the flag here or leave the property null.
        /// </summary>
        public Isset __isset;
        /// <summary>
        /// Holds one flag per optional property. As a value-type field of the profile it starts
        /// with every flag false, and it is changed in place through __isset.
        /// </summary>
        [Serializable]
        public struct Isset {
            public bool currentTournament;
            public bool blueprints;
            public bool unlockedCars;
            public bool offerData;
            public bool analytics;
            public bool serviceData;
            public bool dailyPrize;
        }

        /// <summary>
        /// Sets LangSelected to 0. Every other reference property starts null, including the
        /// required ones, so Write fails on a profile built this way until those are assigned.
        /// </summary>
        public Profile() {
            this.LangSelected = 0;

        }

        /// <summary>
        /// Assigns all fifteen required fields. Optional properties are left untouched, so their
        /// __isset flags stay false and Write omits them until their setters are called.
        /// </summary>
        public Profile(ProfileVersion version, Account account, List<Car> cars, string currentCar, Inventory inventory, Options options, Dictionary<string, LevelStats> stats, CareerData careerData, string timeStamp, Dictionary<string, TournamentStats> tournaments, ProgressEvents progressEvents, List<BoosterInfo> boosters, Dictionary<string, string> info, string deviceId, int langSelected) : this() {
            this.Version = version;
            this.Account = account;
            this.Cars = cars;
            this.CurrentCar = currentCar;
            this.Inventory = inventory;
            this.Options = options;
            this.Stats = stats;
            this.CareerData = careerData;
            this.TimeStamp = timeStamp;
            this.Tournaments = tournaments;
            this.ProgressEvents = progressEvents;
            this.Boosters = boosters;
            this.Info = info;
            this.DeviceId = deviceId;
            this.LangSelected = langSelected;
        }

        /// <summary>
        /// Each optional field has an explicit backing field so its setter can raise the matching
        /// __isset flag. Required fields are plain auto-properties with no tracking.
        /// </summary>
        private TournamentInfo __currentTournament;
        
        public ProfileVersion Version { get; set; }

        public Account Account { get; set; }

        public List<Car> Cars { get; set; }

        public string CurrentCar { get; set; }

        public Inventory Inventory { get; set; }

        public Options Options { get; set; }

        public Dictionary<string, LevelStats> Stats { get; set; }

        public CareerData CareerData { get; set; }

        public string TimeStamp { get; set; }

        public Dictionary<string, TournamentStats> Tournaments { get; set; }

        /// <summary>
        /// Assigning any value, including null, sets __isset.currentTournament. A null assignment
        /// still produces no output, because Write also checks for null.
        /// </summary>
        public TournamentInfo CurrentTournament {
            get {
                return __currentTournament;
            }
            set {
                __isset.currentTournament = true;
                this.__currentTournament = value;
            }
        }

        public ProgressEvents ProgressEvents { get; set; }

        public List<BoosterInfo> Boosters { get; set; }

        public Dictionary<string, string> Info { get; set; }

        public string DeviceId { get; set; }

        /// <summary>
        /// Sent as field 16 with I32 type and required by Read, even though the parameterless
        /// constructor already gives it 0.
        /// </summary>
        public int LangSelected { get; set; }

        private List<Blueprint> __blueprints;

        public List<Blueprint> Blueprints {
            get {
                return __blueprints;
            }
            set {
                __isset.blueprints = true;
                this.__blueprints = value;
            }
        }

        private List<string> __unlockedCars;

        public List<string> UnlockedCars {
            get {
                return __unlockedCars;
            }
            set {
                __isset.unlockedCars = true;
                this.__unlockedCars = value;
            }
        }

        private Dictionary<string, OfferData> __offerData;

        public Dictionary<string, OfferData> OfferData {
            get {
                return __offerData;
            }
            set {
                __isset.offerData = true;
                this.__offerData = value;
            }
        }

        private AnalyticsStorage __analytics;

        public AnalyticsStorage Analytics {
            get {
                return __analytics;
            }
            set {
                __isset.analytics = true;
                this.__analytics = value;
            }
        }

        private ServiceData __serviceData;

        public ServiceData ServiceData {
            get {
                return __serviceData;
            }
            set {
                __isset.serviceData = true;
                this.__serviceData = value;
            }
        }

        private DailyPrize __dailyPrize;

        public DailyPrize DailyPrize {
            get {
                return __dailyPrize;
            }
            set {
                __isset.dailyPrize = true;
                this.__dailyPrize = value;
            }
        }

        /// <summary>
        /// Reads one Profile struct from iprot. Each header is matched by ID, and nested values are
        /// created fresh and then read from the same protocol, so the stream advances through them
        /// in order. Unknown IDs, and known IDs carrying an unexpected wire type, are skipped to
        /// keep the stream aligned.
        /// </summary>
        public void Read (TProtocol iprot)
        {
            // Flags for the fifteen required fields (IDs 1 to 16 except 11). Optional fields have
            // no local flag: their presence is recorded in __isset by their setters, and their
            // absence is never an error.
            bool isset_version = false;
            bool isset_account = false;
            bool isset_cars = false;
            bool isset_currentCar = false;
            bool isset_inventory = false;
            bool isset_options = false;
            bool isset_stats = false;
            bool isset_careerData = false;
            bool isset_timeStamp = false;
            bool isset_tournaments = false;
            bool isset_progressEvents = false;
            bool isset_boosters = false;
            bool isset_info = false;
            bool isset_deviceId = false;
            bool isset_langSelected = false;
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
                        if (field.Type == TType.Struct) {
                            // A new instance replaces whatever Version held before. Calling Read
                            // on an existing profile therefore overwrites its members rather than
                            // merging into them.
                            Version = new ProfileVersion();
                            Version.Read(iprot);
                            isset_version = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.Struct) {
                            Account = new Account();
                            Account.Read(iprot);
                            isset_account = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.List) {
                            // The list is recreated before reading, so a repeated field 3 replaces
                            // the earlier cars instead of appending to them. The element count
                            // comes from the list header, and that many Car structs are read in
                            // sequence.
                            Cars = new List<Car>();
                            TList _list0 = iprot.ReadListBegin();
                            for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                            {
                                Car _elem2;
                                _elem2 = new Car();
                                _elem2.Read(iprot);
                                Cars.Add(_elem2);
                            }
                            iprot.ReadListEnd();
                            isset_cars = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.String) {
                            // Strings are taken as the protocol returns them; no format or
                            // emptiness check is made on CurrentCar.
                            CurrentCar = iprot.ReadString();
                            isset_currentCar = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.Struct) {
                            Inventory = new Inventory();
                            Inventory.Read(iprot);
                            isset_inventory = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Struct) {
                            Options = new Options();
                            Options.Read(iprot);
                            isset_options = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.Map) {
                            Stats = new Dictionary<string, LevelStats>();
                            TMap _map3 = iprot.ReadMapBegin();
                            for( int _i4 = 0; _i4 < _map3.Count; ++_i4)
                            {
                                string _key5;
                                LevelStats _val6;
                                _key5 = iprot.ReadString();
                                _val6 = new LevelStats();
                                _val6.Read(iprot);
                                // The indexer is used rather than Add, so a duplicate key in the
                                // stream keeps the last value instead of throwing. For example,
                                // entries "a", "b", "a" yield two keys, and "a" holds the third
                                // value.
                                Stats[_key5] = _val6;
                            }
                            iprot.ReadMapEnd();
                            isset_stats = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.Struct) {
                            CareerData = new CareerData();
                            CareerData.Read(iprot);
                            isset_careerData = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 9:
                        if (field.Type == TType.String) {
                            // TimeStamp is kept as a plain string; Read does not parse or validate
                            // it.
                            TimeStamp = iprot.ReadString();
                            isset_timeStamp = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 10:
                        if (field.Type == TType.Map) {
                            Tournaments = new Dictionary<string, TournamentStats>();
                            TMap _map7 = iprot.ReadMapBegin();
                            for( int _i8 = 0; _i8 < _map7.Count; ++_i8)
                            {
                                string _key9;
                                TournamentStats _val10;
                                _key9 = iprot.ReadString();
                                _val10 = new TournamentStats();
                                _val10.Read(iprot);
                                Tournaments[_key9] = _val10;
                            }
                            iprot.ReadMapEnd();
                            isset_tournaments = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 11:
                        if (field.Type == TType.Struct) {
                            // Assigning through the property raises __isset.currentTournament. A
                            // profile that was read with field 11 present will therefore write it
                            // back out, whereas a profile read without it leaves the flag false.
                            CurrentTournament = new TournamentInfo();
                            CurrentTournament.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 12:
                        if (field.Type == TType.Struct) {
                            ProgressEvents = new ProgressEvents();
                            ProgressEvents.Read(iprot);
                            isset_progressEvents = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 13:
                        if (field.Type == TType.List) {
                            // Same pattern as the cars list: the list is rebuilt, and its count
                            // comes from the header, with each BoosterInfo reading itself.
                            Boosters = new List<BoosterInfo>();
                            TList _list11 = iprot.ReadListBegin();
                            for( int _i12 = 0; _i12 < _list11.Count; ++_i12)
                            {
                                BoosterInfo _elem13;
                                _elem13 = new BoosterInfo();
                                _elem13.Read(iprot);
                                Boosters.Add(_elem13);
                            }
                            iprot.ReadListEnd();
                            isset_boosters = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 14:
                        if (field.Type == TType.Map) {
                            Info = new Dictionary<string, string>();
                            // Both keys and values are plain strings, and duplicate keys resolve
                            // to the last value, as in the other maps.
                            TMap _map14 = iprot.ReadMapBegin();
                            for( int _i15 = 0; _i15 < _map14.Count; ++_i15)
                            {
                                string _key16;
                                string _val17;
                                _key16 = iprot.ReadString();
                                _val17 = iprot.ReadString();
                                Info[_key16] = _val17;
                            }
                            iprot.ReadMapEnd();
                            isset_info = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 15:
                        if (field.Type == TType.String) {
                            DeviceId = iprot.ReadString();
                            isset_deviceId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 16:
                        if (field.Type == TType.I32) {
                            LangSelected = iprot.ReadI32();
                            isset_langSelected = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 17:
                        if (field.Type == TType.List) {
                            // Assigning the fresh list through the property sets
                            // __isset.blueprints before any element is read. An empty list on the
                            // wire therefore still leaves the flag true and the list non-null, so
                            // Write emits an empty list back.
                            Blueprints = new List<Blueprint>();
                            TList _list18 = iprot.ReadListBegin();
                            for( int _i19 = 0; _i19 < _list18.Count; ++_i19)
                            {
                                Blueprint _elem20;
                                _elem20 = new Blueprint();
                                _elem20.Read(iprot);
                                Blueprints.Add(_elem20);
                            }
                            iprot.ReadListEnd();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 18:
                        if (field.Type == TType.List) {
                            // Elements are bare strings read one after another, with the count
                            // fixed by the list header; duplicates are kept as separate entries.
                            UnlockedCars = new List<string>();
                            TList _list21 = iprot.ReadListBegin();
                            for( int _i22 = 0; _i22 < _list21.Count; ++_i22)
                            {
                                string _elem23;
                                _elem23 = iprot.ReadString();
                                UnlockedCars.Add(_elem23);
                            }
                            iprot.ReadListEnd();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 19:
                        if (field.Type == TType.Map) {
                            // Here OfferData names both the property and its value type. The
                            // dictionary type argument and the element constructed in the loop
                            // refer to the type, while the Add-by-indexer refers to the property.
                            OfferData = new Dictionary<string, OfferData>();
                            TMap _map24 = iprot.ReadMapBegin();
                            for( int _i25 = 0; _i25 < _map24.Count; ++_i25)
                            {
                                string _key26;
                                OfferData _val27;
                                _key26 = iprot.ReadString();
                                _val27 = new OfferData();
                                _val27.Read(iprot);
                                OfferData[_key26] = _val27;
                            }
                            iprot.ReadMapEnd();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 20:
                        if (field.Type == TType.Struct) {
                            // Analytics, ServiceData and DailyPrize follow the same
                            // optional-struct pattern. The setter raises the flag, then the nested
                            // Read fills the new object in place.
                            Analytics = new AnalyticsStorage();
                            Analytics.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 21:
                        if (field.Type == TType.Struct) {
                            ServiceData = new ServiceData();
                            ServiceData.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 22:
                        if (field.Type == TType.Struct) {
                            DailyPrize = new DailyPrize();
                            DailyPrize.Read(iprot);
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // Unrecognised IDs are skipped. This lets a stream carry fields this class
                    // does not define without breaking the read.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // These checks run only once the struct, including any optional fields, has been
            // consumed. The first missing required field throws INVALID_DATA, and properties
            // assigned earlier stay set. For example, a stream lacking only field 11 passes, but
            // one lacking field 15 throws at the DeviceId check.
            if (!isset_version)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_account)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_cars)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_currentCar)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_inventory)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_options)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_stats)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_careerData)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_timeStamp)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_tournaments)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_progressEvents)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_boosters)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_info)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_deviceId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_langSelected)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        /// <summary>
        /// Writes the required fields in ID order, puts optional field 11 between 10 and 12, and
        /// adds 17 to 22 at the end, followed by a stop marker. Required members are dereferenced
        /// without null checks. Version, Account, Cars, Inventory, Options, Stats, CareerData,
        /// Tournaments, ProgressEvents, Boosters and Info must therefore be non-null before
        /// calling.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("Profile");
            oprot.WriteStructBegin(struc);
            // One TField serves every header. Each block overwrites its name, type and ID before
            // WriteFieldBegin, so a new block must set all three.
            TField field = new TField();
            field.Name = "version";
            field.Type = TType.Struct;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            Version.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "account";
            field.Type = TType.Struct;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            Account.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "cars";
            field.Type = TType.List;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            {
                // The header states the element type and the count up front, taken from
                // Cars.Count, and Read relies on that count to know how many structs follow.
                // Modifying Cars during the write makes the foreach throw.
                oprot.WriteListBegin(new TList(TType.Struct, Cars.Count));
                foreach (Car _iter28 in Cars)
                {
                    _iter28.Write(oprot);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "currentCar";
            field.Type = TType.String;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(CurrentCar);
            oprot.WriteFieldEnd();
            field.Name = "inventory";
            field.Type = TType.Struct;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            Inventory.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "options";
            field.Type = TType.Struct;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            Options.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "stats";
            field.Type = TType.Map;
            field.ID = 7;
            oprot.WriteFieldBegin(field);
            {
                // Map headers declare string keys and struct values, and each entry is written as
                // key then value. Entries follow the dictionary's enumeration order, which is
                // unspecified, so byte output can differ between equal maps.
                oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Stats.Count));
                foreach (string _iter29 in Stats.Keys)
                {
                    oprot.WriteString(_iter29);
                    // The value is fetched by a second lookup per key; its Write must not be
                    // null-dereferenced, so every stored value has to be non-null.
                    Stats[_iter29].Write(oprot);
                }
                oprot.WriteMapEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "careerData";
            field.Type = TType.Struct;
            field.ID = 8;
            oprot.WriteFieldBegin(field);
            CareerData.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "timeStamp";
            field.Type = TType.String;
            field.ID = 9;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(TimeStamp);
            oprot.WriteFieldEnd();
            field.Name = "tournaments";
            field.Type = TType.Map;
            field.ID = 10;
            oprot.WriteFieldBegin(field);
            {
                oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, Tournaments.Count));
                foreach (string _iter30 in Tournaments.Keys)
                {
                    oprot.WriteString(_iter30);
                    Tournaments[_iter30].Write(oprot);
                }
                oprot.WriteMapEnd();
            }
            oprot.WriteFieldEnd();
            // Optional field 11 is emitted only when it was set through its property and is
            // non-null. Otherwise the stream simply lacks ID 11, which Read accepts.
            if (CurrentTournament != null && __isset.currentTournament) {
                field.Name = "currentTournament";
                field.Type = TType.Struct;
                field.ID = 11;
                oprot.WriteFieldBegin(field);
                CurrentTournament.Write(oprot);
                oprot.WriteFieldEnd();
            }
            field.Name = "progressEvents";
            field.Type = TType.Struct;
            field.ID = 12;
            oprot.WriteFieldBegin(field);
            ProgressEvents.Write(oprot);
            oprot.WriteFieldEnd();
            field.Name = "boosters";
            field.Type = TType.List;
            field.ID = 13;
            oprot.WriteFieldBegin(field);
            {
                // The boosters list follows the same header-then-elements layout as cars, with the
                // count taken before iteration.
                oprot.WriteListBegin(new TList(TType.Struct, Boosters.Count));
                foreach (BoosterInfo _iter31 in Boosters)
                {
                    _iter31.Write(oprot);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "info";
            field.Type = TType.Map;
            field.ID = 14;
            oprot.WriteFieldBegin(field);
            {
                // Both key and value types in this header are strings, so each entry is two
                // consecutive WriteString calls.
                oprot.WriteMapBegin(new TMap(TType.String, TType.String, Info.Count));
                foreach (string _iter32 in Info.Keys)
                {
                    oprot.WriteString(_iter32);
                    oprot.WriteString(Info[_iter32]);
                }
                oprot.WriteMapEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "deviceId";
            field.Type = TType.String;
            field.ID = 15;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(DeviceId);
            oprot.WriteFieldEnd();
            field.Name = "langSelected";
            field.Type = TType.I32;
            field.ID = 16;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(LangSelected);
            oprot.WriteFieldEnd();
            // Optional fields 17 to 22 use the same flag-and-non-null rule as field 11. Their
            // position after the required fields affects only the output layout, since Read
            // dispatches by ID.
            if (Blueprints != null && __isset.blueprints) {
                field.Name = "blueprints";
                field.Type = TType.List;
                field.ID = 17;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.Struct, Blueprints.Count));
                    foreach (Blueprint _iter33 in Blueprints)
                    {
                        _iter33.Write(oprot);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (UnlockedCars != null && __isset.unlockedCars) {
                field.Name = "unlockedCars";
                field.Type = TType.List;
                field.ID = 18;
                oprot.WriteFieldBegin(field);
                {
                    // The element type is declared as String, matching the ReadString loop in Read
                    // for field 18.
                    oprot.WriteListBegin(new TList(TType.String, UnlockedCars.Count));
                    foreach (string _iter34 in UnlockedCars)
                    {
                        oprot.WriteString(_iter34);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (OfferData != null && __isset.offerData) {
                field.Name = "offerData";
                field.Type = TType.Map;
                field.ID = 19;
                oprot.WriteFieldBegin(field);
                {
                    // This follows the same map layout as Stats and Tournaments, so each OfferData
                    // value must be non-null when written.
                    oprot.WriteMapBegin(new TMap(TType.String, TType.Struct, OfferData.Count));
                    foreach (string _iter35 in OfferData.Keys)
                    {
                        oprot.WriteString(_iter35);
                        OfferData[_iter35].Write(oprot);
                    }
                    oprot.WriteMapEnd();
                }
                oprot.WriteFieldEnd();
            }
            if (Analytics != null && __isset.analytics) {
                field.Name = "analytics";
                field.Type = TType.Struct;
                field.ID = 20;
                oprot.WriteFieldBegin(field);
                Analytics.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (ServiceData != null && __isset.serviceData) {
                field.Name = "serviceData";
                field.Type = TType.Struct;
                field.ID = 21;
                oprot.WriteFieldBegin(field);
                ServiceData.Write(oprot);
                oprot.WriteFieldEnd();
            }
            if (DailyPrize != null && __isset.dailyPrize) {
                field.Name = "dailyPrize";
                field.Type = TType.Struct;
                field.ID = 22;
                oprot.WriteFieldBegin(field);
                DailyPrize.Write(oprot);
                oprot.WriteFieldEnd();
            }
            // The stop marker ends Read's field loop on the receiving side. Nested structs write
            // their own, so only the outermost loop ends here.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Produces a one-line debug summary. Struct members print through their own ToString, or
        /// "&lt;null&gt;" when they are null. Collections and strings are appended as objects, so a
        /// List or Dictionary shows its type name rather than its contents, and a null string adds
        /// nothing. Optional members appear only under the same flag-and-non-null condition that
        /// Write uses.
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("Profile(");
            __sb.Append(", Version: ");
            __sb.Append(Version== null ? "<null>" : Version.ToString());
            __sb.Append(", Account: ");
            __sb.Append(Account== null ? "<null>" : Account.ToString());
            __sb.Append(", Cars: ");
            __sb.Append(Cars);
            __sb.Append(", CurrentCar: ");
            __sb.Append(CurrentCar);
            __sb.Append(", Inventory: ");
            __sb.Append(Inventory== null ? "<null>" : Inventory.ToString());
            __sb.Append(", Options: ");
            __sb.Append(Options== null ? "<null>" : Options.ToString());
            __sb.Append(", Stats: ");
            __sb.Append(Stats);
            __sb.Append(", CareerData: ");
            __sb.Append(CareerData== null ? "<null>" : CareerData.ToString());
            __sb.Append(", TimeStamp: ");
            __sb.Append(TimeStamp);
            __sb.Append(", Tournaments: ");
            __sb.Append(Tournaments);
            if (CurrentTournament != null && __isset.currentTournament) {
                __sb.Append(", CurrentTournament: ");
                __sb.Append(CurrentTournament== null ? "<null>" : CurrentTournament.ToString());
            }
            __sb.Append(", ProgressEvents: ");
            __sb.Append(ProgressEvents== null ? "<null>" : ProgressEvents.ToString());
            __sb.Append(", Boosters: ");
            __sb.Append(Boosters);
            __sb.Append(", Info: ");
            __sb.Append(Info);
            __sb.Append(", DeviceId: ");
            __sb.Append(DeviceId);
            __sb.Append(", LangSelected: ");
            __sb.Append(LangSelected);
            if (Blueprints != null && __isset.blueprints) {
                __sb.Append(", Blueprints: ");
                __sb.Append(Blueprints);
            }
            if (UnlockedCars != null && __isset.unlockedCars) {
                __sb.Append(", UnlockedCars: ");
                __sb.Append(UnlockedCars);
            }
            if (OfferData != null && __isset.offerData) {
                __sb.Append(", OfferData: ");
                __sb.Append(OfferData);
            }
            if (Analytics != null && __isset.analytics) {
                __sb.Append(", Analytics: ");
                __sb.Append(Analytics== null ? "<null>" : Analytics.ToString());
            }
            if (ServiceData != null && __isset.serviceData) {
                __sb.Append(", ServiceData: ");
                __sb.Append(ServiceData== null ? "<null>" : ServiceData.ToString());
            }
            if (DailyPrize != null && __isset.dailyPrize) {
                __sb.Append(", DailyPrize: ");
                __sb.Append(DailyPrize== null ? "<null>" : DailyPrize.ToString());
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
