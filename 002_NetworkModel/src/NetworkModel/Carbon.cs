/*
 * Holds four Thrift-serialized data classes: BlackMarketInfo, Blueprint, BoosterInfo and Car.
 * Every Read method walks field headers from a TProtocol until a Stop marker, picks the field by
 * its numeric ID, accepts it only when the wire type matches, and skips anything else. After the
 * struct ends, it throws INVALID_DATA if any required field was not seen. Every Write method emits
 * fields in ID order followed by a Stop marker. BoosterInfo and Car keep their optional fields in
 * a public Isset struct whose flags are raised by the property setters and consulted by Write and
 * ToString, and Car hands its nested values to their own Read and Write methods.
 */
using System;
using System.Text;
using System.Collections.Generic;
using Thrift;
using Thrift.Collections;
using Thrift.Protocol;
using Thrift.Transport;

namespace NetworkModel
{
  /// <summary>
  /// Every field here is required, so there is no Isset tracking: Write emits all four and Read
  /// demands all four.
  /// </summary>
  [Serializable]
	public class BlackMarketInfo : TBase
	{

    /// <summary>
    /// DropItemIndex is not assigned here and so keeps the int default of 0.
    /// </summary>
    public BlackMarketInfo()
    {
      this.IronDoneTime = 0;
      this.IronChances = 0;
      this.PlatinumDoneTime = 0;
    }
		/// <summary>
		/// Chains to the default constructor first, so its zero defaults are set and then
		/// overwritten by the arguments.
		/// </summary>
		public BlackMarketInfo(long ironDoneTime, int ironChances, long platinumDoneTime, int dropItemIndex) : this()
		{
			this.IronDoneTime = ironDoneTime;
			this.IronChances = ironChances;
			this.PlatinumDoneTime = platinumDoneTime;
			this.DropItemIndex = dropItemIndex;
		}

		public long IronDoneTime { get; set; }

		public int IronChances { get; set; }

		public long PlatinumDoneTime { get; set; }

		public int DropItemIndex { get; set; }

		/// <summary>
		/// Reads in place on this instance; the local flags only record which required field IDs
		/// arrived with the right type during this call. The checks run after ReadStructEnd, so the
		/// whole struct is consumed before any exception is thrown.
		/// </summary>
		public void Read (TProtocol iprot)
		{
			bool isset_ironDoneTime = false;
			bool isset_ironChances = false;
			bool isset_platinumDoneTime = false;
			bool isset_dropItemIndex = false;
			TField field;
			iprot.ReadStructBegin();
			while (true)
			{
				field = iprot.ReadFieldBegin();
				// Stop is the only normal way out of the loop; it is the marker Write emits after
				// the last field.
				if (field.Type == TType.Stop) { 
					break;
				}
				switch (field.ID)
				{
					case 1:
						// A field with a matching ID but the wrong wire type is skipped and leaves
						// its flag false. For example, ID 1 sent as I32 is skipped, and Read then
						// throws even though an ID 1 field was present.
						if (field.Type == TType.I64) {
							IronDoneTime = iprot.ReadI64();
							isset_ironDoneTime = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I32) {
							IronChances = iprot.ReadI32();
							isset_ironChances = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.I64) {
							PlatinumDoneTime = iprot.ReadI64();
							isset_platinumDoneTime = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == TType.I32) {
							DropItemIndex = iprot.ReadI32();
							isset_dropItemIndex = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					// Unknown IDs are consumed by Skip so the stream stays aligned on the next
					// field header.
					default: 
						TProtocolUtil.Skip(iprot, field.Type);
						break;
				}
				// Must pair with every ReadFieldBegin, including those for skipped fields.
				iprot.ReadFieldEnd();
			}
			iprot.ReadStructEnd();
			// Properties already assigned during the loop keep their new values, so an instance
			// that throws here can be partly updated.
			if (!isset_ironDoneTime)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_ironChances)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_platinumDoneTime)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_dropItemIndex)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// A single TField is reused: each WriteFieldBegin takes the current Name, Type and ID
		/// before they are overwritten for the next field. Values are written as they are, with no
		/// range checks.
		/// </summary>
		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("BlackMarketInfo");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "ironDoneTime";
			field.Type = TType.I64;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(IronDoneTime);
			oprot.WriteFieldEnd();
			field.Name = "ironChances";
			field.Type = TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(IronChances);
			oprot.WriteFieldEnd();
			field.Name = "platinumDoneTime";
			field.Type = TType.I64;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(PlatinumDoneTime);
			oprot.WriteFieldEnd();
			field.Name = "dropItemIndex";
			field.Type = TType.I32;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(DropItemIndex);
			oprot.WriteFieldEnd();
			// This Stop marker is what ends the reader's field loop; without it the reader would
			// parse the following bytes as more fields.
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Lists the fields in ID order; it has no effect on Read or Write.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("BlackMarketInfo(");
			__sb.Append(", IronDoneTime: ");
			__sb.Append(this.IronDoneTime);
			__sb.Append(", IronChances: ");
			__sb.Append(this.IronChances);
			__sb.Append(", PlatinumDoneTime: ");
			__sb.Append(this.PlatinumDoneTime);
			__sb.Append(", DropItemIndex: ");
			__sb.Append(this.DropItemIndex);
			__sb.Append(")");
			return __sb.ToString();
		}

	}

  /// <summary>
  /// Three required fields, including the Car string; Read and Write follow the same pattern as
  /// BlackMarketInfo.
  /// </summary>
  [Serializable]
	public class Blueprint : TBase
	{

    public Blueprint()
    {
      this.StreetParts = 0;
      this.RaceParts = 0;
    }
		public Blueprint(string car, int streetParts, int raceParts) : this()
		{
			this.Car = car;
			this.StreetParts = streetParts;
			this.RaceParts = raceParts;
		}

		public string Car { get; set; }

		public int StreetParts { get; set; }

		public int RaceParts { get; set; }

		/// <summary>
		/// Car must arrive as a String field and the part counts as I32 fields, or they are skipped
		/// and Read throws after the struct ends.
		/// </summary>
		public void Read (TProtocol iprot)
		{
			bool isset_car = false;
			bool isset_streetParts = false;
			bool isset_raceParts = false;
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
						if (field.Type == TType.String) {
							Car = iprot.ReadString();
							isset_car = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I32) {
							StreetParts = iprot.ReadI32();
							isset_streetParts = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.I32) {
							RaceParts = iprot.ReadI32();
							isset_raceParts = true;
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
			// A missing field leaves earlier assignments in place before the throw, as in the
			// other Read methods.
			if (!isset_car)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_streetParts)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_raceParts)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// Car is passed to WriteString as it stands, so the caller must have assigned it.
		/// </summary>
		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("Blueprint");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "car";
			field.Type = TType.String;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteString(Car);
			oprot.WriteFieldEnd();
			field.Name = "streetParts";
			field.Type = TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(StreetParts);
			oprot.WriteFieldEnd();
			field.Name = "raceParts";
			field.Type = TType.I32;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(RaceParts);
			oprot.WriteFieldEnd();
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		public override string ToString() {
			StringBuilder __sb = new StringBuilder("Blueprint(");
			__sb.Append(", Car: ");
			__sb.Append(this.Car);
			__sb.Append(", StreetParts: ");
			__sb.Append(this.StreetParts);
			__sb.Append(", RaceParts: ");
			__sb.Append(this.RaceParts);
			__sb.Append(")");
			return __sb.ToString();
		}

	}

  /// <summary>
  /// Five required fields (IDs 1 to 5) and three optional ones (IDs 6 to 8) whose presence is
  /// tracked by flags in __isset.
  /// </summary>
  [Serializable]
	public class BoosterInfo : TBase
	{

    /// <summary>
    /// The three optional fields are given values and marked as set, so a fresh instance writes
    /// fields 6 to 8 as false, 0 and 0 unless a caller clears those flags.
    /// </summary>
    public BoosterInfo()
    {
      this._owned = false;
      this.__isset.owned = true;
      this._racesNum = 0;
      this.__isset.racesNum = true;
      this._usagesNum = 0;
      this.__isset.usagesNum = true;
    }
		/// <summary>
		/// The optional fields keep the defaults set by this() because this constructor does not
		/// take them.
		/// </summary>
		public BoosterInfo(int id, int items, double timeLeft, long startTime, double duration) : this()
		{
			this.Id = id;
			this.Items = items;
			this.TimeLeft = timeLeft;
			this.StartTime = startTime;
			this.Duration = duration;
		}

    private bool _owned;

    private int _racesNum;

    private int _usagesNum;

    /// <summary>
    /// A public mutable struct field: the setters raise its flags, and Write and ToString read
    /// them. Clearing a flag drops that field from the output without changing the stored value.
    /// </summary>
    public Isset __isset;

		public int Id { get; set; }

		public int Items { get; set; }

		public double TimeLeft { get; set; }

		public long StartTime { get; set; }

		public double Duration { get; set; }

		public bool Owned
		{
			get
			{
				return _owned;
			}
			// Assigning marks the field as set even when the value equals the default.
			set
			{
				__isset.owned = true;
				this._owned = value;
			}
		}

		public int RacesNum
		{
			get
			{
				return _racesNum;
			}
			set
			{
				__isset.racesNum = true;
				this._racesNum = value;
			}
		}

		public int UsagesNum
		{
			get
			{
				return _usagesNum;
			}
			set
			{
				__isset.usagesNum = true;
				this._usagesNum = value;
			}
		}

		/// <summary>
		/// Fields 6 to 8 have no local flags, so leaving them out never throws. Read does not reset
		/// anything, so absent optional fields keep their earlier values and flags. For example,
		/// after the default constructor, a stream without field 7 leaves RacesNum at 0 with its
		/// flag still true.
		/// </summary>
		public void Read (TProtocol iprot)
		{
			bool isset_id = false;
			bool isset_items = false;
			bool isset_timeLeft = false;
			bool isset_startTime = false;
			bool isset_duration = false;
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
							Id = iprot.ReadI32();
							isset_id = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I32) {
							Items = iprot.ReadI32();
							isset_items = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						if (field.Type == TType.Double) {
							TimeLeft = iprot.ReadDouble();
							isset_timeLeft = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == TType.I64) {
							StartTime = iprot.ReadI64();
							isset_startTime = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 5:
						if (field.Type == TType.Double) {
							Duration = iprot.ReadDouble();
							isset_duration = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 6:
						if (field.Type == TType.Bool) {
							// Assigning through the property rather than the backing field also
							// raises __isset.owned.
							Owned = iprot.ReadBool();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 7:
						if (field.Type == TType.I32) {
							RacesNum = iprot.ReadI32();
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 8:
						if (field.Type == TType.I32) {
							UsagesNum = iprot.ReadI32();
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
			// Only IDs 1 to 5 are enforced here; the optional IDs are never checked.
			if (!isset_id)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_items)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_timeLeft)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_startTime)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_duration)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// Fields 1 to 5 are written unconditionally. Fields 6 to 8 are written only when their
		/// flags are set, still in ID order before the Stop marker.
		/// </summary>
		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("BoosterInfo");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "id";
			field.Type = TType.I32;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(Id);
			oprot.WriteFieldEnd();
			field.Name = "items";
			field.Type = TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(Items);
			oprot.WriteFieldEnd();
			field.Name = "timeLeft";
			field.Type = TType.Double;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			oprot.WriteDouble(TimeLeft);
			oprot.WriteFieldEnd();
			field.Name = "startTime";
			field.Type = TType.I64;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			oprot.WriteI64(StartTime);
			oprot.WriteFieldEnd();
			field.Name = "duration";
			field.Type = TType.Double;
			field.ID = 5;
			oprot.WriteFieldBegin(field);
			oprot.WriteDouble(Duration);
			oprot.WriteFieldEnd();
			// With the constructor defaults this flag is true, so owned is written unless a caller
			// has cleared it.
			if (__isset.owned) {
			  field.Name = "owned";
			  field.Type = TType.Bool;
			  field.ID = 6;
			  oprot.WriteFieldBegin(field);
				oprot.WriteBool(Owned);
				oprot.WriteFieldEnd();
			}
			if (__isset.racesNum) {
			  field.Name = "racesNum";
			  field.Type = TType.I32;
			  field.ID = 7;
			  oprot.WriteFieldBegin(field);
				oprot.WriteI32(RacesNum);
				oprot.WriteFieldEnd();
			}
			if (__isset.usagesNum) {
			  field.Name = "usagesNum";
			  field.Type = TType.I32;
			  field.ID = 8;
			  oprot.WriteFieldBegin(field);
				oprot.WriteI32(UsagesNum);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Optional fields appear only when their flags are set, so the output mirrors what Write
		/// would emit.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("BoosterInfo(");
			__sb.Append(", Id: ");
			__sb.Append(this.Id);
			__sb.Append(", Items: ");
			__sb.Append(this.Items);
			__sb.Append(", TimeLeft: ");
			__sb.Append(this.TimeLeft);
			__sb.Append(", StartTime: ");
			__sb.Append(this.StartTime);
			__sb.Append(", Duration: ");
			__sb.Append(this.Duration);
			if (__isset.owned) {
				__sb.Append(", Owned: ");
				__sb.Append(this.Owned);
			}
			if (__isset.racesNum) {
				__sb.Append(", RacesNum: ");
				__sb.Append(this.RacesNum);
			}
			if (__isset.usagesNum) {
				__sb.Append(", UsagesNum: ");
				__sb.Append(this.UsagesNum);
			}
			__sb.Append(")");
			return __sb.ToString();
		}

    /// <summary>
    /// As a value type embedded in the object, this struct is copied when read into a local
    /// variable, so flag changes must be made through the object's own __isset field to take
    /// effect.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool owned;
      public bool racesNum;
      public bool usagesNum;
    }
	}

  /// <summary>
  /// Five required fields: a model string, a paint id, a nested Upgrades struct, a list of DragTime
  /// structs and a rating. It also has four optional nested structs whose presence is tracked in
  /// __isset.
  /// </summary>
  [Serializable]
	public class Car : TBase
	{

    /// <summary>
    /// Leaves every reference null. Upgrades and DragTimes must be assigned before Write, which
    /// dereferences both without checking.
    /// </summary>
    public Car()
    {
    }
		public Car(string model, int paintId, Upgrades upgrades, List<DragTime> dragTimes, double rating) : this()
		{
			this.Model = model;
			this.PaintId = paintId;
			this.Upgrades = upgrades;
			this.DragTimes = dragTimes;
			this.Rating = rating;
		}

    /// <summary>
    /// The optional backing fields start null with their flags false, so a fresh instance writes
    /// none of fields 6 to 9.
    /// </summary>
    private Paint _customPaint;

    private WheelPaint _customWheelPaint;

    private CustomPaintInfo _customPresetInfo;

    private DecalLayers _customDecals;

    /// <summary>
    /// Flags are raised by the optional property setters; Write and ToString require both the flag
    /// and a non-null value.
    /// </summary>
    public Isset __isset;

		public string Model { get; set; }

		public int PaintId { get; set; }

		public Upgrades Upgrades { get; set; }

		public List<DragTime> DragTimes { get; set; }

		public double Rating { get; set; }

		public Paint CustomPaint
		{
			get
			{
				return _customPaint;
			}
			// Setting null still raises the flag; the null check in Write then keeps the field out
			// of the output.
			set
			{
				__isset.customPaint = true;
				this._customPaint = value;
			}
		}

		public WheelPaint CustomWheelPaint
		{
			get
			{
				return _customWheelPaint;
			}
			set
			{
				__isset.customWheelPaint = true;
				this._customWheelPaint = value;
			}
		}

		public CustomPaintInfo CustomPresetInfo
		{
			get
			{
				return _customPresetInfo;
			}
			set
			{
				__isset.customPresetInfo = true;
				this._customPresetInfo = value;
			}
		}

		public DecalLayers CustomDecals
		{
			get
			{
				return _customDecals;
			}
			set
			{
				__isset.customDecals = true;
				this._customDecals = value;
			}
		}

		/// <summary>
		/// Nested structs and list elements are read by their own Read methods on the same
		/// protocol. Any exception they throw propagates out of this method with the earlier fields
		/// already assigned.
		/// </summary>
		public void Read (TProtocol iprot)
		{
			bool isset_model = false;
			bool isset_paintId = false;
			bool isset_upgrades = false;
			bool isset_dragTimes = false;
			bool isset_rating = false;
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
						if (field.Type == TType.String) {
							Model = iprot.ReadString();
							isset_model = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 2:
						if (field.Type == TType.I32) {
							PaintId = iprot.ReadI32();
							isset_paintId = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 3:
						// A new Upgrades is created before each read, so a repeated ID 3 field
						// replaces rather than merges the earlier value.
						if (field.Type == TType.Struct) {
							Upgrades = new Upgrades();
							Upgrades.Read(iprot);
							isset_upgrades = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 4:
						if (field.Type == TType.List) {
							{
								// The list is replaced, not appended to. The header's count drives
								// the loop, so a count of 3 means three DragTime reads in a row,
								// and the element type in the header is not checked.
								DragTimes = new List<DragTime>();
								TList _list0 = iprot.ReadListBegin();
								for( int _i1 = 0; _i1 < _list0.Count; ++_i1)
								{
									DragTime _elem2;
									_elem2 = new DragTime();
									_elem2.Read(iprot);
									DragTimes.Add(_elem2);
								}
								// Closes the list after the last element so the next field header
								// is read from the correct position.
								iprot.ReadListEnd();
							}
							isset_dragTimes = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 5:
						if (field.Type == TType.Double) {
							Rating = iprot.ReadDouble();
							isset_rating = true;
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 6:
						// The new object is attached through the property, which raises the flag,
						// before its Read runs. A nested failure therefore leaves the partly read
						// object attached and marked as set.
						if (field.Type == TType.Struct) {
							CustomPaint = new Paint();
							CustomPaint.Read(iprot);
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 7:
						if (field.Type == TType.Struct) {
							CustomWheelPaint = new WheelPaint();
							CustomWheelPaint.Read(iprot);
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 8:
						if (field.Type == TType.Struct) {
							CustomPresetInfo = new CustomPaintInfo();
							CustomPresetInfo.Read(iprot);
						} else { 
							TProtocolUtil.Skip(iprot, field.Type);
						}
						break;
					case 9:
						if (field.Type == TType.Struct) {
							CustomDecals = new DecalLayers();
							CustomDecals.Read(iprot);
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
			// Only IDs 1 to 5 are enforced; fields 6 to 9 may be absent.
			if (!isset_model)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_paintId)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_upgrades)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_dragTimes)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
			if (!isset_rating)
				throw new TProtocolException(TProtocolException.INVALID_DATA);
		}

		/// <summary>
		/// Calls Upgrades.Write and DragTimes.Count directly, so a null in either throws
		/// NullReferenceException partway through, after earlier fields have already been written.
		/// </summary>
		public void Write(TProtocol oprot) {
			TStruct struc = new TStruct("Car");
			oprot.WriteStructBegin(struc);
			TField field = new TField();
			field.Name = "model";
			field.Type = TType.String;
			field.ID = 1;
			oprot.WriteFieldBegin(field);
			oprot.WriteString(Model);
			oprot.WriteFieldEnd();
			field.Name = "paintId";
			field.Type = TType.I32;
			field.ID = 2;
			oprot.WriteFieldBegin(field);
			oprot.WriteI32(PaintId);
			oprot.WriteFieldEnd();
			field.Name = "upgrades";
			field.Type = TType.Struct;
			field.ID = 3;
			oprot.WriteFieldBegin(field);
			Upgrades.Write(oprot);
			oprot.WriteFieldEnd();
			field.Name = "dragTimes";
			field.Type = TType.List;
			field.ID = 4;
			oprot.WriteFieldBegin(field);
			{
				// The header declares Struct elements and DragTimes.Count items, which is what
				// Read's loop relies on; elements are written in list order.
				oprot.WriteListBegin(new TList(TType.Struct, DragTimes.Count));
				foreach (DragTime _iter3 in DragTimes)
				{
					_iter3.Write(oprot);
				}
				oprot.WriteListEnd();
			}
			oprot.WriteFieldEnd();
			field.Name = "rating";
			field.Type = TType.Double;
			field.ID = 5;
			oprot.WriteFieldBegin(field);
			oprot.WriteDouble(Rating);
			oprot.WriteFieldEnd();
			// An optional field is written only if its flag is set and its value is non-null, so a
			// flag raised by assigning null produces no output.
			if (CustomPaint != null && __isset.customPaint) {
				field.Name = "customPaint";
				field.Type = TType.Struct;
				field.ID = 6;
				oprot.WriteFieldBegin(field);
				CustomPaint.Write(oprot);
				oprot.WriteFieldEnd();
			}
			if (CustomWheelPaint != null && __isset.customWheelPaint) {
				field.Name = "customWheelPaint";
				field.Type = TType.Struct;
				field.ID = 7;
				oprot.WriteFieldBegin(field);
				CustomWheelPaint.Write(oprot);
				oprot.WriteFieldEnd();
			}
			if (CustomPresetInfo != null && __isset.customPresetInfo) {
				field.Name = "customPresetInfo";
				field.Type = TType.Struct;
				field.ID = 8;
				oprot.WriteFieldBegin(field);
				CustomPresetInfo.Write(oprot);
				oprot.WriteFieldEnd();
			}
			if (CustomDecals != null && __isset.customDecals) {
				field.Name = "customDecals";
				field.Type = TType.Struct;
				field.ID = 9;
				oprot.WriteFieldBegin(field);
				CustomDecals.Write(oprot);
				oprot.WriteFieldEnd();
			}
			oprot.WriteFieldStop();
			oprot.WriteStructEnd();
		}

		/// <summary>
		/// Upgrades is null-guarded, but DragTimes is passed to StringBuilder.Append as an object,
		/// so its own ToString is used and the elements are not expanded.
		/// </summary>
		public override string ToString() {
			StringBuilder __sb = new StringBuilder("Car(");
			__sb.Append(", Model: ");
			__sb.Append(this.Model);
			__sb.Append(", PaintId: ");
			__sb.Append(this.PaintId);
			__sb.Append(", Upgrades: ");
			__sb.Append(this.Upgrades == null ? "<null>" : this.Upgrades.ToString());
			__sb.Append(", DragTimes: ");
			__sb.Append(this.DragTimes);
			__sb.Append(", Rating: ");
			__sb.Append(this.Rating);
			// Uses the same two conditions as Write, so the text lists exactly the optional fields
			// that would be serialized.
			if (CustomPaint != null && __isset.customPaint) {
				__sb.Append(", CustomPaint: ");
				__sb.Append(this.CustomPaint== null ? "<null>" : CustomPaint.ToString());
			}
			if (CustomWheelPaint != null && __isset.customWheelPaint) {
				__sb.Append(", CustomWheelPaint: ");
				__sb.Append(this.CustomWheelPaint== null ? "<null>" : CustomWheelPaint.ToString());
			}
			if (CustomPresetInfo != null && __isset.customPresetInfo) {
				__sb.Append(", CustomPresetInfo: ");
				__sb.Append(this.CustomPresetInfo== null ? "<null>" : CustomPresetInfo.ToString());
			}
			if (CustomDecals != null && __isset.customDecals) {
				__sb.Append(", CustomDecals: ");
				__sb.Append(this.CustomDecals== null ? "<null>" : CustomDecals.ToString());
			}
			__sb.Append(")");
			return __sb.ToString();
		}

    /// <summary>
    /// One flag per optional nested struct (IDs 6 to 9); all start false and are set only by the
    /// property setters.
    /// </summary>
    [Serializable]
    public struct Isset {
      public bool customPaint;
      public bool customWheelPaint;
      public bool customPresetInfo;
      public bool customDecals;
    }
	}
}
