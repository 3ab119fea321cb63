/*
 * Holds one player's championship result state and moves it to and from a Thrift protocol stream.
 * Each property setter raises its own flag in __isset. Write and ToString check those flags, so
 * only assigned fields are emitted. Read fills properties through the same setters, so a round
 * trip keeps track of which fields were present. Field IDs 1 to 7 tie each Read case to its Write
 * block, and both sides must use the same ID and wire type or the reader skips the value. Nothing
 * in the class clears a flag once it is raised.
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
    /// Championship rewards and announcements already handled.
    /// </summary>
    [Serializable]
    public class ChampionshipResultInfo : TBase
    {
        /// <summary>
        /// Raw bytes carried as Thrift binary under field 1; the setter stores the array reference
        /// exactly as passed.
        /// </summary>
        private byte[] _champID;
        /// <summary>
        /// Percent ranks as 32-bit integers under field 2; Write omits the field when the list is
        /// null or was never assigned.
        /// </summary>
        private List<int> _rankInPercentList;
        private int _currentAnnounceDay;
        private bool _isShowedAnnounceBeforeChampionship;
        private int _ironCrates;
        private int _platinumCrates;
        /// <summary>
        /// Tournament identifiers as strings under field 7; element order is kept on the wire and
        /// restored in the same order.
        /// </summary>
        private List<string> _takeRewardsFromTournaments;

        public byte[] ChampID
        {
            get
            {
                return _champID;
            }
            set
            {
                // The flag is raised even when null is assigned, but Write still omits a null
                // field because it tests for null as well.
                __isset.champID = true;
                this._champID = value;
            }
        }

        public List<int> RankInPercentList
        {
            get
            {
                return _rankInPercentList;
            }
            set
            {
                __isset.rankInPercentList = true;
                this._rankInPercentList = value;
            }
        }

        public int CurrentAnnounceDay
        {
            get
            {
                return _currentAnnounceDay;
            }
            set
            {
                __isset.currentAnnounceDay = true;
                this._currentAnnounceDay = value;
            }
        }

        public bool IsShowedAnnounceBeforeChampionship
        {
            get
            {
                return _isShowedAnnounceBeforeChampionship;
            }
            set
            {
                __isset.isShowedAnnounceBeforeChampionship = true;
                this._isShowedAnnounceBeforeChampionship = value;
            }
        }

        public int IronCrates
        {
            get
            {
                return _ironCrates;
            }
            set
            {
                __isset.ironCrates = true;
                this._ironCrates = value;
            }
        }

        public int PlatinumCrates
        {
            get
            {
                return _platinumCrates;
            }
            set
            {
                __isset.platinumCrates = true;
                this._platinumCrates = value;
            }
        }

        public List<string> TakeRewardsFromTournaments
        {
            get
            {
                return _takeRewardsFromTournaments;
            }
            set
            {
                __isset.takeRewardsFromTournaments = true;
                this._takeRewardsFromTournaments = value;
            }
        }

        /// <summary>
        /// One flag per field, raised by the setters and never cleared here; a fresh instance has
        /// every flag false, so writing it emits only the stop marker.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool champID;
            public bool rankInPercentList;
            public bool currentAnnounceDay;
            public bool isShowedAnnounceBeforeChampionship;
            public bool ironCrates;
            public bool platinumCrates;
            public bool takeRewardsFromTournaments;
        }

        public ChampionshipResultInfo() {
        }

        /// <summary>
        /// Reads fields in any order until the stop marker and assigns them through the setters,
        /// which raises each read field's flag. Fields absent from the stream keep the value and
        /// flag the instance already had, because nothing is reset first.
        /// </summary>
        public void Read (TProtocol iprot)
        {
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                field = iprot.ReadFieldBegin();
                // A Stop field ends the struct; it carries no ID, so the loop exits before the
                // switch and before ReadFieldEnd.
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    case 1:
                        // A known ID with an unexpected wire type is skipped rather than failing,
                        // so the property keeps its earlier value and flag.
                        if (field.Type == TType.String) {
                            ChampID = iprot.ReadBinary();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.List) {
                            {
                                // A new list replaces any earlier one, so repeated reads do not
                                // accumulate. Example: a header of (I32, 3) followed by 10, 50, 90
                                // produces a three-item list [10, 50, 90].
                                RankInPercentList = new List<int>();
                                TList _list0 = iprot.ReadListBegin();
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    int _elem2;
                                    _elem2 = iprot.ReadI32();
                                    RankInPercentList.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.I32) {
                            CurrentAnnounceDay = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Bool) {
                            IsShowedAnnounceBeforeChampionship = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.I32) {
                            IronCrates = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.I32) {
                            PlatinumCrates = iprot.ReadI32();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.List) {
                            {
                                // Same replace-then-fill pattern as field 2, reading one string
                                // per element for the count given in the list header.
                                TakeRewardsFromTournaments = new List<string>();
                                TList _list3 = iprot.ReadListBegin();
                                for( int _i4 = 0; _i4 < _list3.Count; ++_i4)
                                {
                                    string _elem5;
                                    _elem5 = iprot.ReadString();
                                    TakeRewardsFromTournaments.Add(_elem5);
                                }
                                iprot.ReadListEnd();
                            }
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    // IDs not listed here are skipped whole, nested containers included, so the
                    // reader stays aligned with the rest of the stream.
                    default: 
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
        }

        /// <summary>
        /// Emits a field only when its flag is raised and, for reference types, the value is
        /// non-null. Value-type fields are written whenever flagged, even when they are 0 or false.
        /// The struct ends with the stop marker that Read's loop waits for.
        /// </summary>
        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("ChampionshipResultInfo");
            oprot.WriteStructBegin(struc);
            // One TField instance is reused for every field; its name, type and ID are overwritten
            // before each WriteFieldBegin.
            TField field = new TField();
            if (ChampID != null && __isset.champID) {
                field.Name = "champID";
                field.Type = TType.String;
                field.ID = 1;
                oprot.WriteFieldBegin(field);
                oprot.WriteBinary(ChampID);
                oprot.WriteFieldEnd();
            }
            if (RankInPercentList != null && __isset.rankInPercentList) {
                field.Name = "rankInPercentList";
                field.Type = TType.List;
                field.ID = 2;
                oprot.WriteFieldBegin(field);
                {
                    // The list header carries the element type and count ahead of the elements;
                    // Read uses that count to know how many I32 values follow.
                    oprot.WriteListBegin(new TList(TType.I32, RankInPercentList.Count));
                    foreach (int _iter6 in RankInPercentList)
                    {
                        oprot.WriteI32(_iter6);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // An int cannot be null, so the flag alone decides; an assigned value of 0 is still
            // written.
            if (__isset.currentAnnounceDay) {
                field.Name = "currentAnnounceDay";
                field.Type = TType.I32;
                field.ID = 3;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(CurrentAnnounceDay);
                oprot.WriteFieldEnd();
            }
            if (__isset.isShowedAnnounceBeforeChampionship) {
                field.Name = "isShowedAnnounceBeforeChampionship";
                field.Type = TType.Bool;
                field.ID = 4;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(IsShowedAnnounceBeforeChampionship);
                oprot.WriteFieldEnd();
            }
            if (__isset.ironCrates) {
                field.Name = "ironCrates";
                field.Type = TType.I32;
                field.ID = 5;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(IronCrates);
                oprot.WriteFieldEnd();
            }
            if (__isset.platinumCrates) {
                field.Name = "platinumCrates";
                field.Type = TType.I32;
                field.ID = 6;
                oprot.WriteFieldBegin(field);
                oprot.WriteI32(PlatinumCrates);
                oprot.WriteFieldEnd();
            }
            if (TakeRewardsFromTournaments != null && __isset.takeRewardsFromTournaments) {
                field.Name = "takeRewardsFromTournaments";
                field.Type = TType.List;
                field.ID = 7;
                oprot.WriteFieldBegin(field);
                {
                    oprot.WriteListBegin(new TList(TType.String, TakeRewardsFromTournaments.Count));
                    foreach (string _iter7 in TakeRewardsFromTournaments)
                    {
                        oprot.WriteString(_iter7);
                    }
                    oprot.WriteListEnd();
                }
                oprot.WriteFieldEnd();
            }
            // The stop marker must come last; without it Read would keep consuming fields past the
            // end of this struct.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        /// <summary>
        /// Lists only flagged, non-null fields, and each item begins with a comma. A struct with
        /// only IronCrates 3 and PlatinumCrates 1 set prints ChampionshipResultInfo(, IronCrates:
        /// 3, PlatinumCrates: 1).
        /// </summary>
        public override string ToString() {
            StringBuilder __sb = new StringBuilder("ChampionshipResultInfo(");
            if (ChampID != null && __isset.champID) {
                __sb.Append(", ChampID: ");
                // StringBuilder.Append on an array or List uses its ToString, which gives the type
                // name, such as System.Byte[], rather than the contents.
                __sb.Append(ChampID);
            }
            if (RankInPercentList != null && __isset.rankInPercentList) {
                __sb.Append(", RankInPercentList: ");
                __sb.Append(RankInPercentList);
            }
            if (__isset.currentAnnounceDay) {
                __sb.Append(", CurrentAnnounceDay: ");
                __sb.Append(CurrentAnnounceDay);
            }
            if (__isset.isShowedAnnounceBeforeChampionship) {
                __sb.Append(", IsShowedAnnounceBeforeChampionship: ");
                __sb.Append(IsShowedAnnounceBeforeChampionship);
            }
            if (__isset.ironCrates) {
                __sb.Append(", IronCrates: ");
                __sb.Append(IronCrates);
            }
            if (__isset.platinumCrates) {
                __sb.Append(", PlatinumCrates: ");
                __sb.Append(PlatinumCrates);
            }
            if (TakeRewardsFromTournaments != null && __isset.takeRewardsFromTournaments) {
                __sb.Append(", TakeRewardsFromTournaments: ");
                __sb.Append(TakeRewardsFromTournaments);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
