using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
#if UNITY_EDITOR
using UnityEditor;
#endif
using Object = UnityEngine.Object;

public class Opponents : ScriptableObject
{
	[Serializable]
	public class Car
	{
		[SerializeField]
		private string                    _name;
		[SerializeField]
		private List<RaceCache>           _raceData = new List<RaceCache>();
		[SerializeField]
		private List<bool>                _enabled  = new List<bool>();
		public  List<GearInfo>            GearData  = new List<GearInfo>();

		public Car()
		{
			for( int i = 0; i < Distance.Lengths.Length; ++i )
			{
				_raceData.Add( new RaceCache() );
				_enabled.Add( true );
			}
		}

		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}

		public List<RaceCache> RaceData
		{
			get { return _raceData; }
			set { _raceData = value; }
		}

		public List<bool> Enabled
		{
			get { return _enabled; }
			set { _enabled = value; }
		}
	}

	[Serializable]
	public class GearInfo
	{
		public float gearCoeff;
		public float time;
	}

	[Serializable]
	public class Quota
	{
		public float overallValue;
		public float upgradesValue;
		public bool  forcedTurbo;
		public bool  forcedNitro;

		public Quota Copy()
		{
			return new Quota()
			{
				overallValue = overallValue, upgradesValue = upgradesValue, forcedNitro = forcedNitro, forcedTurbo = forcedTurbo
			};
		}

		public string ToString( string format )
		{
			return string.Format( "t:{0} n:{1} q:{2:f3} u:{3:f3}", forcedTurbo ? "1" : "0", forcedNitro ? "1" : "0", overallValue, upgradesValue );
		}

		public static Quota Lerp( Quota q1, Quota q2, float t )
		{
			return new Quota()
			{
				forcedNitro = q1.forcedNitro, forcedTurbo = q1.forcedTurbo, overallValue = Mathf.Lerp( q1.overallValue, q2.overallValue, t ), upgradesValue = Mathf.Lerp( q1.upgradesValue, q2.upgradesValue, t )
			};
		}

		public static Quota Lerp( QuotaStat q1, QuotaStat q2, float t )
		{
			return new Quota()
			{
				forcedNitro = q1.forcedNitro, forcedTurbo = q1.forcedTurbo, overallValue = Mathf.Lerp( q1.overallValue, q2.overallValue, t ), upgradesValue = Mathf.Lerp( q1.upgradesValue, q2.upgradesValue, t )
			};
		}
	}

	[Serializable]
	public class StatsPair
	{
		public QuotaStat        info;
		public int              nitroGear;
		public AiDrag.SwitchState switchState;

		public StatsPair Copy()
		{
			return new StatsPair
			{
				info = info.Copy(),
				nitroGear = nitroGear,
				switchState = switchState
			};
		}
	}

	[Serializable]
	public class RaceCache
	{
		[SerializeField]
		public List<QuotaStat> raceCache = new List<QuotaStat>();

		public List<StatsPair> playerBaseStats = new List<StatsPair>();

		public bool opponentStatsWithFails = false;
		public bool playerStatsWithFails   = false;

		public List<QuotaStat> RaceStats
		{
			get { return raceCache; }
		}

		public List<QuotaStat> Quotas
		{
			get { return raceCache; }
		}

		public void Reset()
		{
			raceCache.Clear();
			playerBaseStats.Clear();
			opponentStatsWithFails = false;
			playerStatsWithFails = false;
		}

		public RaceCache Copy()
		{
			RaceCache cache = new RaceCache();
			for( int i = 0; i < raceCache.Count; ++i ) cache.raceCache.Add( raceCache[i].Copy() );
			for( int i = 0; i < playerBaseStats.Count; ++i ) cache.playerBaseStats.Add( playerBaseStats[i].Copy() );
			cache.playerStatsWithFails = playerStatsWithFails;
			cache.opponentStatsWithFails = opponentStatsWithFails;
			return cache;
		}
	}

	[Serializable]
	public struct QuotaStat
	{
		public float time;
		public float overallValue;
		public float upgradesValue;
		public bool  forcedTurbo;
		public bool  forcedNitro;

		public QuotaStat(Quota q, Stats s)
		{
			time = s.Time;
			if( q != null )
			{
				overallValue = q.overallValue;
				upgradesValue = q.upgradesValue;
				forcedTurbo = q.forcedTurbo;
				forcedNitro = q.forcedNitro;
			}
			else
			{
				overallValue = 0;
				upgradesValue = 0;
				forcedTurbo = false;
				forcedNitro = false;
			}
		}

		public QuotaStat(float time)
		{
			this.time = time;
			overallValue = 0;
			upgradesValue = 0;
			forcedTurbo = false;
			forcedNitro = false;
		}

		public float Time
		{
			get { return time; }
		}

		public QuotaStat Copy(float normalize = 1.0f)
		{
			return new QuotaStat()
			{
				time = time, overallValue = overallValue * normalize, upgradesValue = upgradesValue, forcedNitro = forcedNitro, forcedTurbo = forcedTurbo
			};
		}

		public static QuotaStat Lerp( QuotaStat q1, QuotaStat q2, float t)
		{
			return new QuotaStat()
			{
				forcedNitro = q1.forcedNitro, forcedTurbo = q1.forcedTurbo, overallValue = Mathf.Lerp( q1.overallValue, q2.overallValue, t ), upgradesValue = Mathf.Lerp( q1.upgradesValue, q2.upgradesValue, t ), time = Mathf.Lerp( q1.time, q2.time, t)
			};
		}

		public string ToString( string format )
		{
			return String.Format( "T:{0:f3} t:{1} n:{2} q:{3:f3} u:{4:f3}", time, forcedTurbo ? "1" : "0", forcedNitro ? "1" : "0", overallValue, upgradesValue );
		}
	}

	[Serializable]
	public class Stats
	{
		[SerializeField]
		private float _time;
		[SerializeField]
		private float _speed;
		[SerializeField]
		private float _accel;
		[SerializeField]
		private float _accel2;

		public bool raceFail;

		[SerializeField]
		private List<KeyValuePair<float, float>> _speedByTime = new List<KeyValuePair<float, float>>();

		public float Time
		{
			get { return _time; }
			set { _time = value; }
		}

		public float Speed
		{
			get { return _speed; }
			set { _speed = value; }
		}

		public float Accel
		{
			get { return _accel; }
			set { _accel = value; }
		}

		public float Accel2
		{
			get { return _accel2; }
			set { _accel2 = value; }
		}

		public List<KeyValuePair<float, float>> SpeedByTime
		{
			get { return _speedByTime; }
			set { _speedByTime = value; }
		}

		public Stats Copy()
		{
			return new Stats()
			{
				Accel = Accel,
				Accel2 = Accel2,
				Time = Time,
				Speed = Speed,
				SpeedByTime = SpeedByTime == null ? null : new List<KeyValuePair<float, float>>( SpeedByTime ),
				raceFail = raceFail
			};
		}
	}

	[Serializable]
	public class CarRaitingData
	{
		[Serializable]
		public class RaitingData
		{
			public int    upgradeGrade;
			public int    upgradeNum;
			public double raiting;
			public bool   forcedTurbo;
			public bool   forcedNitro;
		}

		public string           name;
		public List<RaitingData> raitingByUpgrade = new List<RaitingData>();
		
	}

	public static class Distance
	{
		public const int Mile  = 0;
		public const int Half  = 1;
		public const int Quart = 2;

		public const int Slalom   = 3;

		static private string[] _names = new[]
		{
			"Mile", "Half", "Quart", "Slalom1", "Slalom2", "Slalom3", "Slalom4", "Slalom5", "Slalom2RW","Slalom3_flat", "Slalom3_f_short"
		};

		static private float[] _lengths = new[]
		{
			1609.344f, 804.672f, 402.336f, 1299.174f, 1957.539f, 1632.717f, 2064.508f, 1736.586f, 1613.689f, 1649.736f, 1178.864f
		};

		public static string[] Names
		{
			get { return _names; }
		}

		public static float[] Lengths
		{
			get { return _lengths; }
		}
	}

	public const string GeneratedPath     = "Assets/Generated/Resources/";
	public const string ResourcesPath     = "Opponents/";
	public const string SettingsPath      = GeneratedPath + ResourcesPath;
	public const string FileName          = "Opponents";
	public const string RaceFileName      = "RaceOpponents";
	public const string SettingsFile      = SettingsPath + FileName + ".asset";
	public const string RaceSettingsFile  = SettingsPath + RaceFileName + ".asset";
	public const string CarsPath          = "/Generated/Resources/CarDragRace";
	public const string ScenesPath        = "/Scenes/Build/";
	public const string BuildScenesPath   = "Assets/Scenes/Build/";

	private static Opponents _instance;
	private static Opponents _instanceRace;

	[SerializeField]
	private List<Car> _cars;
	[SerializeField]
	private List<CarRaitingData> _carRaitingData;
	[SerializeField]
	private List<bool> _markers;

	[SerializeField]
	private int _divIndex;

	public List<Car> Cars
	{
		get { return _cars; }
		set { _cars = value; }
	}

	public List<CarRaitingData> CarsRaitingData
	{
		get { return _carRaitingData; }
		set { _carRaitingData = value; }
	}

	public List<bool> Markers
	{
		get { return _markers; }
		set { _markers = value; }
	}

	public int DivIndex
	{
		get { return _divIndex; }
		set { _divIndex = value; }
	}

	public static Opponents Instance
	{
		get
		{
			if( _instance == null )
			{
				_instance = ResourcesLoader.Load<Opponents>( ResourcesPath + FileName );
			}
			return _instance;
		}
	}

	public static Opponents RaceInstance
	{
		get
		{
			if( _instanceRace == null )
			{
				_instanceRace = ResourcesLoader.Load<Opponents>( ResourcesPath + RaceFileName );
			}
			return _instanceRace;
		}
	}

	public static Opponents Create( bool raceCars )
	{
#if UNITY_EDITOR
		Opponents data = ScriptableObject.CreateInstance<Opponents>();
		AssetDatabase.CreateAsset( data, raceCars ? RaceSettingsFile : SettingsFile );
		AssetDatabase.SaveAssets();
		AssetDatabase.Refresh();
		_instance = data;
		_instance.Reload();
		data.Save();
		return data;
#else
		return null;
#endif
	}

	public void Reload()
	{
		if( _cars == null ) _cars = new List<Car>();
		string[] files = Directory.GetFiles( Application.dataPath + CarsPath, "*.prefab", SearchOption.AllDirectories );
		for( int i = 0; i < files.Length; ++i )
		{
			files[i] = Path.GetFileNameWithoutExtension( files[i] );
		}
		for( int i = 0; i < files.Length; ++i )
		{
			if( _cars.Find(x => x.Name == files[i]) == null )
			{
				var car = new Car();
				car.Name = files[i];
				_cars.Add( car );
			}
		}
		for( int i = _cars.Count - 1; i >= 0; --i )
		{
			if( Array.Find( files, x => x == _cars[i].Name ) == null )
			{
				_cars.RemoveAt( i );
				continue;
			}
			for( int j = 0, len = Distance.Lengths.Length - _cars[i].RaceData.Count; j < len; ++j )
			{
				_cars[i].RaceData.Add( new RaceCache() );
			}
		}

		if( _markers == null || _markers.Count != _cars.Count )
		{
			_markers = new List<bool>();
			for( int i = 0; i < _cars.Count; ++i ) _markers.Add( false );
		}

		foreach( var car in _cars )
		{
			while( car.RaceData.Count < Distance.Lengths.Length )
			{
				car.RaceData.Add( new RaceCache() );
			}
			while( car.Enabled.Count < Distance.Lengths.Length )
			{
				car.Enabled.Add( true );
			}
		}
	}

	public void Save()
	{
	}

	public Car GetCar( string name )
	{
		return _cars.Find( x => x.Name == name );
	}

	public RaceCache GetRaceCache( string name, int distance )
	{
		Car car = GetCar( name );
		return car.RaceData[distance];
	}

	public Quota GetQuota( string name, int distance, float time )
	{
		RaceCache cache = GetRaceCache( name, distance );
		int       index1 = -1;
		int       index2 = -1;
		for( int i = 0; i < cache.RaceStats.Count; ++i )
		{
			if( Mathf.Approximately( cache.RaceStats[i].Time, time ) )
			{
				index2 = i;
				index1 = i;
				break;
			}
			else if( cache.RaceStats[i].Time < time )
			{
				index2 = i;
				index1 = i - 1;
				break;
			}
		}
		if( index2 == -1 || index1 == -1 )
		{
			if( cache.RaceStats.Count > 0 )
			{
				Debug.LogError( string.Format( "Can't find quota for {0}, TimeRange = {1} - {2}, Time = {3}", name, cache.RaceStats[0].Time,
											   cache.RaceStats.Last().Time, time
											 ) );

				if( cache.RaceStats[0].Time < time )
				{
					index2 = 0;
					index1 = 0;
				}
				else
				{
					index1 = cache.RaceStats.Count - 1;
					index2 = index1;
				}
			}
			else
			{
				Debug.LogError( string.Format( "Can't find quota for {0}, RaceCache is empty.", name ) );
				return null;
			}
		}
		float dTime = cache.RaceStats[index1].Time - cache.RaceStats[index2].Time;
		float t     = 0;
		if( dTime > 0.001f )
		{
			t = ( time - cache.RaceStats[index2].Time ) / dTime;
		}
		Quota quota = Quota.Lerp( cache.Quotas[index2], cache.Quotas[index1], t );
		return quota;
	}

	public float GetTime( string name, int distance, float overallQuotaValue )
	{
		RaceCache cache = GetRaceCache( name, distance );
		int       index1 = 0;
		int       index2 = -1;
		for( int i = 0; i < cache.Quotas.Count; ++i )
		{
			if( cache.Quotas[i].overallValue >= overallQuotaValue )
			{
				index2 = i;
				if( index2 > 0 )
				{
					index1 = i - 1;
				}
				break;
			}
		}
		if( index2 == -1 )
		{
			if( cache.Quotas.Count > 0 )
			{
				Debug.LogError( string.Format( "Can't find time for {0}, QuotaRange = {1} - {2}, Time = {3}", name,
				                               cache.Quotas[0].overallValue,
				                               cache.Quotas.Last().overallValue, overallQuotaValue
				                             ) );
			}
			else
			{
				Debug.LogError( string.Format( "Can't find time for {0}, RaceCache is empty. distance = {1}", name, distance ) );
			}
			return 0;
		}
		float dQuota = cache.Quotas[index2].overallValue - cache.Quotas[index1].overallValue;
		float t      = 0;
		if( dQuota > 0.001f )
		{
			t = ( overallQuotaValue - cache.Quotas[index1].overallValue ) / dQuota;
		}
		float time = Mathf.Lerp( cache.RaceStats[index1].Time, cache.RaceStats[index2].Time, t );
		return time;
	}

	public float GetPlayerTime( string name, int distance, float quota, bool hasNitro, bool hasTurbo )
	{
		RaceCache cache = GetRaceCache( name, distance );
		for( int i = 0; i < cache.playerBaseStats.Count; ++i )
		{
			var stat = cache.playerBaseStats[i];
			if( Mathf.Abs( stat.info.upgradesValue - quota ) < 1e-3f && stat.info.forcedNitro == hasNitro && stat.info.forcedTurbo == hasTurbo )
			{
				return stat.info.Time;
			}
		}
		Debug.LogError( "Unable get player stats for " + name );
		return 0;
	}

	private static float maxTimeQuartFixed = 17.7f;
	private static float minTimeQuartFixed = 6.5f;
	private static float maxTimeHalfFixed  = 27.2f;
	private static float minTimeHalfFixed  = 10.5f;

	public float GetRating( string name, int distance, float time)
	{
		Quota quota = GetQuota(name, distance, time);
		if( quota == null ) return 0;
		return GetRatingByQuota(name, quota.overallValue);
	}
	
	public float GetRatingByQuota(string name, float quota)
	{
		float quartTime = GetTime( name, Distance.Quart, quota );
		float halfTime = GetTime( name, Distance.Half, quota );
		return GetRating(quartTime, halfTime);
	}

	public static float GetRating( float quartTime, float halfTime)
	{
		float maxTimeHalf = maxTimeHalfFixed;
		float minTimeHalf = minTimeHalfFixed;
		float maxTimeQuart = maxTimeQuartFixed;
		float minTimeQuart = minTimeQuartFixed;
		float halfRating = (maxTimeHalf - halfTime)/(maxTimeHalf - minTimeHalf);
		float quartRating = (maxTimeQuart  - quartTime)/(maxTimeQuart - minTimeQuart);
		float scoreAll = halfRating + quartRating;
		float score = 100 + 500 * scoreAll;
		score = Mathf.Round(score*10)/10f;
		return score;
	}	

	public float GetPlayerRating( string name, float quota, bool hasNitro, bool hasTurbo)
	{
		float quartTime = GetPlayerTime( name, Distance.Quart, quota, hasNitro, hasTurbo );
		float halfTime = GetPlayerTime( name, Distance.Half, quota, hasNitro, hasTurbo );
		return GetRating(quartTime, halfTime);
	}

	public float GetBaseRating( string name, bool raceCar)
	{
		return GetPlayerRating(name, 0f, raceCar, raceCar || GameAssetLoader.Instance.CarXInfo(name).isTC);
	}

	public float GetTurboRating( string name)
	{
		return GetPlayerRating(name, 0f, false, true);
	}

	public float GetNitroRating( string name)
	{
		return GetPlayerRating(name, 0f, true, GameAssetLoader.Instance.CarXInfo(name).isTC);
	}

	public float GetMaxRating( string name)
	{
		return GetPlayerRating(name, 1f, true, true);
	}

	public void GetMaxMinTime( string name, int distance, out float maxTime, out float minTime)
	{
		maxTime = 0;
		minTime = float.PositiveInfinity;
		RaceCache cache = GetRaceCache( name, distance);
		foreach(var raceStat in cache.RaceStats)
		{
			maxTime = raceStat.Time > maxTime ? raceStat.Time : maxTime;
			minTime = raceStat.Time < minTime ? raceStat.Time : minTime;
		}
	}

	public void GetMaxMinTime( int distance, out float maxTime, out float minTime)
	{
		maxTime = 0;
		minTime = float.PositiveInfinity;
		foreach(var car in _cars)
		{
			foreach(var raceStat in car.RaceData[distance].RaceStats)
			{
				maxTime = raceStat.Time > maxTime ? raceStat.Time : maxTime;
				minTime = raceStat.Time < minTime ? raceStat.Time : minTime;
			}
		}
	}

	public List<Tuple<Car, Quota, int>> GetCarsForTime( float desiredTime, int distance, int minClass = 0, int maxClass = 17, float minQuota = -1f, float maxQuota = 1.1f, bool checkNotLocked = false )
	{
		var cars = new List<Tuple<Car, Quota, int>>();
		var carInfoDict = InfoCarData.instance.carInfoDict;

		bool filterClass = minClass > 0 || maxClass < 17;
		bool filterQuota = minQuota - float.Epsilon > -1.0f || maxQuota + float.Epsilon < 1.0f;

		foreach( var car in _cars )
		{
			if ( car.Name == "ford_mustang_boss_302" || car.Name.ToLower().Contains("fetty") || car.Name.ToLower().Contains("monty") ) continue;
			if ( checkNotLocked && InfoCarData.IsLocked(car.Name) ) continue;
			var carData = car.RaceData[distance].RaceStats;
			if( carData.Count == 0 || desiredTime < carData[carData.Count - 1].Time || carData[0].Time < desiredTime )
				continue;
			InfoCarData.CarInfo carInfo;
			if( !carInfoDict.TryGetValue( car.Name, out carInfo ) ) continue;
			if ( filterClass && ((int)carInfo.carClass < minClass || maxClass < (int)carInfo.carClass) ) continue;
			Quota quota = null;
			if ( filterQuota )
			{
				quota = GetQuota( car.Name, distance, desiredTime );
				if ( quota.overallValue < minQuota || maxQuota < quota.overallValue ) continue;
			}

			cars.Add( Tuple.Create( car, quota, (int)carInfo.carClass ) );
		}

		return cars;
	}
}
