/*
 * Carries one opponent's race data over Thrift: car and name strings, played and defeated flags, a
 * time, a fake rating with a list of integer boosters, a paint id, a minimum and maximum reaction,
 * a car class number and an optional RaceCar flag. The first eleven fields are required: Read
 * tracks them in local flags and throws after the struct ends if any is absent, and Write always
 * emits them. Only RaceCar has an __isset flag, raised by its setter and checked by Write and
 * ToString. TournamentInfo reads and writes a list of these, one struct per opponent.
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
    /// One tournament opponent: car, paint preset, fake rating and boosters, reaction range.
    /// </summary>
    [Serializable]
    public class TournamentOpponent : TBase
    {
        /// <summary>
        /// Backing field for the single optional member; all other fields are auto-properties with
        /// no presence tracking.
        /// </summary>
        private bool _raceCar;

        public string Car { get; set; }

        public string Name { get; set; }

        public bool IsPlayed { get; set; }

        public bool Defeated { get; set; }

        /// <summary>
        /// Time, FakeRating, MinReaction and MaxReaction travel as Thrift doubles; this class
        /// checks no relation between MinReaction and MaxReaction.
        /// </summary>
        public double Time { get; set; }

        public double FakeRating { get; set; }

        /// <summary>
        /// Carried as a Thrift list of I32. Write reads its Count, so it must be non-null before
        /// writing; an empty list is written as a zero-length list.
        /// </summary>
        public List<int> FakeBoosters { get; set; }

        public int PaintId { get; set; }

        public double MinReaction { get; set; }

        public double MaxReaction { get; set; }

        /// <summary>
        /// This CarClass is an int sent as field 11, unlike the string CarClass of TimeStat.
        /// </summary>
        public int CarClass { get; set; }

        /// <summary>
        /// Assigning false still raises the flag, so Write then emits field 12 as false. If RaceCar
        /// is never assigned, field 12 is omitted, and a fresh instance reading that data keeps the
        /// default false.
        /// </summary>
        public bool RaceCar
        {
            get
            {
                return _raceCar;
            }
            set
            {
                __isset.raceCar = true;
                this._raceCar = value;
            }
        }

        /// <summary>
        /// Only RaceCar has a presence flag; the struct is marked [Serializable] so the flag
        /// travels with the instance under .NET serialization.
        /// </summary>
        public Isset __isset;
        [Serializable]
        public struct Isset {
            public bool raceCar;
        }

        public TournamentOpponent() {
        }

        /// <summary>
        /// Sets all eleven required fields but not RaceCar, so an instance built here writes no
        /// field 12 until RaceCar is assigned. The fakeBoosters list is stored by reference, as
        /// passed.
        /// </summary>
        public TournamentOpponent(string car, string name, bool isPlayed, bool defeated, double time, double fakeRating, List<int> fakeBoosters, int paintId, double minReaction, double maxReaction, int carClass) : this() {
            this.Car = car;
            this.Name = name;
            this.IsPlayed = isPlayed;
            this.Defeated = defeated;
            this.Time = time;
            this.FakeRating = fakeRating;
            this.FakeBoosters = fakeBoosters;
            this.PaintId = paintId;
            this.MinReaction = minReaction;
            this.MaxReaction = maxReaction;
            this.CarClass = carClass;
        }

        public void Read (TProtocol iprot)
        {
            // One local flag per required field; they exist only for this call and are checked
            // after the loop ends.
            bool isset_car = false;
            bool isset_name = false;
            bool isset_isPlayed = false;
            bool isset_defeated = false;
            bool isset_time = false;
            bool isset_fakeRating = false;
            bool isset_fakeBoosters = false;
            bool isset_paintId = false;
            bool isset_minReaction = false;
            bool isset_maxReaction = false;
            bool isset_carClass = false;
            TField field;
            iprot.ReadStructBegin();
            while (true)
            {
                // Each iteration reads one field header; the Stop type ends the loop, and fields
                // may arrive in any order.
                field = iprot.ReadFieldBegin();
                if (field.Type == TType.Stop) { 
                    break;
                }
                switch (field.ID)
                {
                    // Each case accepts its ID only with the expected wire type. A mismatch is
                    // skipped and leaves that field's flag false, which later fails the required
                    // check.
                    case 1:
                        if (field.Type == TType.String) {
                            Car = iprot.ReadString();
                            isset_car = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 2:
                        if (field.Type == TType.String) {
                            Name = iprot.ReadString();
                            isset_name = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 3:
                        if (field.Type == TType.Bool) {
                            IsPlayed = iprot.ReadBool();
                            isset_isPlayed = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 4:
                        if (field.Type == TType.Bool) {
                            Defeated = iprot.ReadBool();
                            isset_defeated = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 5:
                        if (field.Type == TType.Double) {
                            Time = iprot.ReadDouble();
                            isset_time = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 6:
                        if (field.Type == TType.Double) {
                            FakeRating = iprot.ReadDouble();
                            isset_fakeRating = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 7:
                        if (field.Type == TType.List) {
                            {
                                // A fresh list is created for each occurrence of field 7, so a
                                // repeated field keeps only the last list rather than merging.
                                FakeBoosters = new List<int>();
                                TList _list0 = iprot.ReadListBegin();
                                // The header's Count drives the loop and each element is read as
                                // an I32. A header count of 2 gives exactly two boosters, and a
                                // count of 0 gives an empty but present list that satisfies the
                                // required check.
                                for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
                                {
                                    int _elem2;
                                    _elem2 = iprot.ReadI32();
                                    FakeBoosters.Add(_elem2);
                                }
                                iprot.ReadListEnd();
                            }
                            isset_fakeBoosters = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 8:
                        if (field.Type == TType.I32) {
                            PaintId = iprot.ReadI32();
                            isset_paintId = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 9:
                        if (field.Type == TType.Double) {
                            MinReaction = iprot.ReadDouble();
                            isset_minReaction = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 10:
                        if (field.Type == TType.Double) {
                            MaxReaction = iprot.ReadDouble();
                            isset_maxReaction = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 11:
                        if (field.Type == TType.I32) {
                            CarClass = iprot.ReadI32();
                            isset_carClass = true;
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    case 12:
                        // Field 12 is optional: it sets RaceCar and its __isset flag through the
                        // setter and has no local flag.
                        if (field.Type == TType.Bool) {
                            RaceCar = iprot.ReadBool();
                        } else { 
                            TProtocolUtil.Skip(iprot, field.Type);
                        }
                        break;
                    default: 
                        // Any ID not listed above is skipped whole with TProtocolUtil.Skip, so
                        // parsing resumes at the next field header.
                        TProtocolUtil.Skip(iprot, field.Type);
                        break;
                }
                // Called after every field, including skipped ones, to close that field before the
                // next header.
                iprot.ReadFieldEnd();
            }
            iprot.ReadStructEnd();
            // Checks run in field ID order once the whole struct is consumed. Only the first
            // missing field is reported, as a TProtocolException with INVALID_DATA, and values
            // already read remain on the instance.
            if (!isset_car)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_name)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_isPlayed)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_defeated)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_time)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_fakeRating)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_fakeBoosters)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_paintId)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_minReaction)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_maxReaction)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
            if (!isset_carClass)
                throw new TProtocolException(TProtocolException.INVALID_DATA);
        }

        public void Write(TProtocol oprot) {
            TStruct struc = new TStruct("TournamentOpponent");
            oprot.WriteStructBegin(struc);
            // A single TField is reused: Name, Type and ID are overwritten before each header, so
            // each group of three assignments must stay together with its WriteFieldBegin.
            TField field = new TField();
            field.Name = "car";
            field.Type = TType.String;
            field.ID = 1;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Car);
            oprot.WriteFieldEnd();
            field.Name = "name";
            field.Type = TType.String;
            field.ID = 2;
            oprot.WriteFieldBegin(field);
            oprot.WriteString(Name);
            oprot.WriteFieldEnd();
            field.Name = "isPlayed";
            field.Type = TType.Bool;
            field.ID = 3;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(IsPlayed);
            oprot.WriteFieldEnd();
            field.Name = "defeated";
            field.Type = TType.Bool;
            field.ID = 4;
            oprot.WriteFieldBegin(field);
            oprot.WriteBool(Defeated);
            oprot.WriteFieldEnd();
            field.Name = "time";
            field.Type = TType.Double;
            field.ID = 5;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(Time);
            oprot.WriteFieldEnd();
            field.Name = "fakeRating";
            field.Type = TType.Double;
            field.ID = 6;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(FakeRating);
            oprot.WriteFieldEnd();
            field.Name = "fakeBoosters";
            field.Type = TType.List;
            field.ID = 7;
            oprot.WriteFieldBegin(field);
            {
                // Declares I32 elements and the list length before the values; a booster list of 3
                // and 7 writes a header of I32 with count 2, then 3 and 7.
                oprot.WriteListBegin(new TList(TType.I32, FakeBoosters.Count));
                foreach (int _iter3 in FakeBoosters)
                {
                    oprot.WriteI32(_iter3);
                }
                oprot.WriteListEnd();
            }
            oprot.WriteFieldEnd();
            field.Name = "paintId";
            field.Type = TType.I32;
            field.ID = 8;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(PaintId);
            oprot.WriteFieldEnd();
            field.Name = "minReaction";
            field.Type = TType.Double;
            field.ID = 9;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(MinReaction);
            oprot.WriteFieldEnd();
            field.Name = "maxReaction";
            field.Type = TType.Double;
            field.ID = 10;
            oprot.WriteFieldBegin(field);
            oprot.WriteDouble(MaxReaction);
            oprot.WriteFieldEnd();
            field.Name = "carClass";
            field.Type = TType.I32;
            field.ID = 11;
            oprot.WriteFieldBegin(field);
            oprot.WriteI32(CarClass);
            oprot.WriteFieldEnd();
            // RaceCar is written last, after the eleven required fields, and only when flagged,
            // keeping IDs ascending.
            if (__isset.raceCar) {
                field.Name = "raceCar";
                field.Type = TType.Bool;
                field.ID = 12;
                oprot.WriteFieldBegin(field);
                oprot.WriteBool(RaceCar);
                oprot.WriteFieldEnd();
            }
            // The Stop marker closes this opponent's struct, which TournamentInfo's list read
            // depends on to move to the next element.
            oprot.WriteFieldStop();
            oprot.WriteStructEnd();
        }

        public override string ToString() {
            // Prints every required field unconditionally in ID order, appending FakeBoosters as
            // the list object itself, and adds RaceCar only when its flag is set.
            StringBuilder __sb = new StringBuilder("TournamentOpponent(");
            __sb.Append(", Car: ");
            __sb.Append(Car);
            __sb.Append(", Name: ");
            __sb.Append(Name);
            __sb.Append(", IsPlayed: ");
            __sb.Append(IsPlayed);
            __sb.Append(", Defeated: ");
            __sb.Append(Defeated);
            __sb.Append(", Time: ");
            __sb.Append(Time);
            __sb.Append(", FakeRating: ");
            __sb.Append(FakeRating);
            __sb.Append(", FakeBoosters: ");
            __sb.Append(FakeBoosters);
            __sb.Append(", PaintId: ");
            __sb.Append(PaintId);
            __sb.Append(", MinReaction: ");
            __sb.Append(MinReaction);
            __sb.Append(", MaxReaction: ");
            __sb.Append(MaxReaction);
            __sb.Append(", CarClass: ");
            __sb.Append(CarClass);
            if (__isset.raceCar) {
                __sb.Append(", RaceCar: ");
                __sb.Append(RaceCar);
            }
            __sb.Append(")");
            return __sb.ToString();
        }

    }

}
