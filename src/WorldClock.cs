/*
* WourldClock 实现系统时间管理
*
*/
using System;

/// <summary>
/// Wraps a tick count. The Hour, Day, Month and similar properties give the 1-based position inside
/// the next larger unit; the Count properties give the whole units elapsed. Unit lengths come from
/// WorldClock's configuration.
/// </summary>
public class WorldTime {
    private long timeVale;

    public WorldTime () {
        timeVale = 0;
    }

    public WorldTime ( int t )
    {
        timeVale = t;
    }

    public WorldTime ( long t )
    {
        timeVale = t;
    }

	public long Value {
        get { return timeVale; }
	}

	/// <summary>
	/// With OneHour 60 and OneDay 1440, a value of 1500 gives 1500 % 1440 = 60, then 60 / 60 + 1 =
	/// 2, while HourCount gives 25.
	/// </summary>
	public long Hour {
		get { 
			long hourCount = timeVale % WorldClock.OneDay;
			return hourCount / WorldClock.OneHour + 1;
		}
	}
	public long Day {
		get {
			long dayCount = timeVale % WorldClock.OneMonth;
			return dayCount / WorldClock.OneDay + 1;
		}
	}
	public long Month {
		get {
			long monthCount = timeVale % WorldClock.OneYear;
			return monthCount / WorldClock.OneMonth + 1;
		}
	}
	public long Year {
		get {
			long yearCount = timeVale % WorldClock.OneCentury;
			return yearCount / WorldClock.OneYear + 1;
		}
	}
	public long Century {
		get {
			long centuryCount = timeVale % WorldClock.OneKalpaYin;
			return centuryCount / WorldClock.OneCentury + 1;
		}
	}

	public long KalpaYin {
		get {
			long kalpaYinCount = timeVale % WorldClock.OneKalpaYang;
			return kalpaYinCount / WorldClock.OneKalpaYin + 1;
		}
	}

	/// <summary>
	/// The largest unit is not wrapped by any modulus, so it keeps growing with the value.
	/// </summary>
	public long KalpaYang {
		get {
			long kalpaYangCount = timeVale / WorldClock.OneKalpaYang;
			return kalpaYangCount + 1;
		}
	}

	public long HourCount {
		get {
			return timeVale / WorldClock.OneHour;
		}
	}
	public long DayCount {
		get {
			return timeVale / WorldClock.OneDay;
		}
	}
	public long MonthCount {
		get {
			return timeVale / WorldClock.OneMonth;
		}
	}
	public long YearCount {
		get {
			return timeVale / WorldClock.OneYear;
		}
	}

	public long CenturyCount {
		get {
            return timeVale / WorldClock.OneCentury;
		}
	}
	public long KalpaYinCount {
		get {
            return timeVale / WorldClock.OneKalpaYin;
		}
	}
	public long KalpaYangCount {
		get {
            return timeVale / WorldClock.OneKalpaYang;
		}
	}

    /// <summary>
    /// The int conversion is a plain cast, so values outside the int range lose their high bits
    /// unless the code is compiled as checked.
    /// </summary>
    public static implicit operator long(WorldTime wt) {
        return wt.Value;
    }
    public static implicit operator WorldTime(long wt) {
        return new WorldTime(wt);
    }
    public static implicit operator int(WorldTime wt) {
        return (int)wt.Value;
    }
    public static implicit operator WorldTime(int wt) {
        return new WorldTime(wt);
    }
}

/// <summary>
/// Keeps the static unit lengths, loaded lazily from TimeValueConfigs, and a single instance that
/// advances the current time and raises OnClock at hour boundaries.
/// </summary>
public class WorldClock {
	#region member var
	private long _nowTime;
	static private WorldClock _instance = null;

	/// <summary>
	/// Each length stays -1 until initOne loads it.
	/// </summary>
	private static long _oneHour = -1;
	private static long _oneDay = -1;
	private static long _oneMonth = -1;
	private static long _oneYear = -1;
	private static long _oneCentury = -1;
	private static long _oneKalpaYin = -1;
	private static long _oneKalpaYang = -1;

	/// <summary>
	/// Set only after all seven lengths have loaded, so a failed load is retried on the next
	/// access.
	/// </summary>
	private static bool bInitedOne = false;

    public Action<WorldTime> OnClock;
	/// <summary>
	/// The hour boundary most recently passed, set by Begin and advanced by Pass.
	/// </summary>
	private long m_lastClockValue = 0l;
	#endregion //member var

	#region Property
	public static long OneHour {
		get {
			initOne();
			return _oneHour;
		}
	}
	public static long OneDay {
		get {
			initOne ();
			return _oneDay;
		}
	}
	public static long OneMonth {
		get {
            initOne();
			return _oneMonth;
		}
	}

	public static long OneYear {
		get {
            initOne ();
			return _oneYear;
		}
	}

	public static long OneCentury {
		get {
            initOne();
			return _oneCentury; 
		}
	}

	public static long OneKalpaYin {
		get {
            initOne();
			return _oneKalpaYin;
		}
	}
	public static long OneKalpaYang {
		get {
            initOne();
			return _oneKalpaYang;
		}
	}
	#endregion //Property

	#region global method
	/// <summary>
	/// Turns a 1-based ordinal into an offset: Hour(1) is 0 and Hour(3) is 2 × OneHour. Sums such
	/// as Day(2) + Hour(3) give a value whose Day reads 2 and whose Hour reads 3.
	/// </summary>
	public static long Hour ( int t )
	{
		return OneHour*(t-1);
	}
	public static long Day ( int t )
	{
		return OneDay*(t-1);
	}
	public static long Month ( int t )
	{
		return OneMonth*(t-1);
	}
	public static long Year ( int t )
	{
		return OneYear*(t-1);
	}
	public static long Century ( int t )
	{
		return OneCentury*(t-1);
	}
	public static long KalpaYin ( int t )
	{
		return OneKalpaYin*(t-1);
	}
	public static long KalpaYang ( int t )
	{
		return OneKalpaYang*(t-1);
	}

	/// <summary>
	/// Any unmatched measurement falls back to OneHour.
	/// </summary>
	public static long GetOne ( TimeMeasurement tm ) {
		if ( tm ==	TimeMeasurement.Hour ) return OneHour;
		else if ( tm == TimeMeasurement.Day ) return OneDay;
		else if ( tm == TimeMeasurement.Month ) return OneMonth;
		else if ( tm == TimeMeasurement.Year ) return OneYear;
		else if ( tm == TimeMeasurement.Century ) return OneCentury;
		else if ( tm == TimeMeasurement.KalpaYin ) return OneKalpaYin;
		else if ( tm == TimeMeasurement.KalpaYang ) return OneKalpaYang;
		return OneHour;
	}
    /// <summary>
    /// Stays null while the configuration cannot be loaded, and tries again on each access.
    /// </summary>
    public static WorldClock Instance
    {
        get
        {
            if ( _instance == null && initOne() )
            {
                _instance = new WorldClock();
            }
            return _instance;
        }
    }
	#endregion //global method

	#region view method
    /// <summary>
    /// Reads configuration ids 1 to 7 in order. On the first missing entry it returns false and
    /// leaves the flag unset, so the lengths read so far are loaded again on the next call.
    /// </summary>
    static private bool initOne()
	{
        if ( bInitedOne ) return true;
        TimeValueConfig config = TimeValueConfigs.Instance.Get(1L);
        if (config != null)
        {
            _oneHour = config.Get<long>("value",1);
        }
        else
            return false;
        config = TimeValueConfigs.Instance.Get(2L);
        if (config != null)
        {
            _oneDay = config.Get<long>("value",1);
        }
        else
            return false;
        config = TimeValueConfigs.Instance.Get(3L);
        if (config != null)
        {
            _oneMonth = config.Get<long>("value",1);
        }
        else
            return false;
        config = TimeValueConfigs.Instance.Get(4L);
        if (config != null)
        {
            _oneYear = config.Get<long>("value",1);
        }
        else
            return false;
        config = TimeValueConfigs.Instance.Get(5L);
        if (config != null)
        {
            _oneCentury = config.Get<long>("value",1);
        }
        else
            return false;
        config = TimeValueConfigs.Instance.Get(6L);
        if (config != null)
        {
            _oneKalpaYin = config.Get<long>("value",1);
        }
        else
            return false;
        config = TimeValueConfigs.Instance.Get(7L);
        if (config != null)
        {
            _oneKalpaYang = config.Get<long>("value",1);
            bInitedOne = true;

        } else
            return false;
        return true;
        
    }


    /// <summary>
    /// Rounds the start down to an hour boundary: with OneHour 60, Begin(130) sets the boundary to
    /// 120.
    /// </summary>
    public void Begin(long timevalue) {
        _nowTime = timevalue;
        m_lastClockValue = _nowTime / OneHour * OneHour;
    }

    public WorldTime Now
    {
        get
        {
            return (WorldTime)(_nowTime);
        }
    }

	#endregion//view method

	/// <summary>
	/// Ignores amounts that are zero or negative. With OneHour 60, after Begin(130) a Pass(50)
	/// brings the time to 180, which reaches 120 + 60, so the boundary moves to 180 and OnClock
	/// receives the 50 just passed.
	/// </summary>
	public void Pass(long wt)
	{
		if ( wt <= 0 ) return;
		_nowTime += wt;
        if ( _nowTime >= m_lastClockValue + OneHour )
        {
            m_lastClockValue += OneHour;
            if ( OnClock != null )
            {
                OnClock ( (WorldTime)wt );
            }
        }
	}
}
