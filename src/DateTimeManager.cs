/*
 * Keeps a game clock in milliseconds since the Unix epoch that advances with the device's elapsed
 * time from a baseline taken at Start, so changing the system clock afterwards does not move Now.
 * Update, called periodically, compares Now with cached day, hour and minute boundaries and fires
 * OnNewDay, OnNewHour and OnNewMin. CheckWebTime fetches a reference time over HTTP and falls back
 * to TCP time hosts, and DiffWebDate records the offset and flags IsDateTimeError when the local
 * clock is too far off. CheckTime compares device, Unity and calendar elapsed times since Start to
 * detect clock jumps. Start must run before Now, Today or Update give meaningful values.
 */
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.UI;
using System.Net.Sockets;
using System.Text;



/// <summary>
/// 校验时间，获得服务器时间
/// </summary>
public class DateTimeManager
{

    /// <summary>
    /// Millisecond timestamps of local midnight for yesterday, today and tomorrow, set by
    /// m_checkTime and rolled forward by Update.
    /// </summary>
    private static long m_yestodayTS = 0;
    private static long m_todayTS = 0;                                  //今天起始
    private static long m_tomorrowTS = 0;
    /// <summary>
    /// The hour and minute boundaries start at long.MaxValue, so Update fires no hour or minute
    /// event until m_checkTime sets them.
    /// </summary>
    private static long m_nextHourTS = long.MaxValue;                   //刷新Hour的时间
    private static long m_nextMinTs = long.MaxValue;               //刷新Min的时间

    //落实到第二天才时候会调用，游戏中需要每天更新数据，可以写在这个委托里
    public static Action OnNewDay = null;

    public static Action OnNewHour = null;

    public static Action OnNewMin = null;

    public static Action OnWebDate = null;

    public static bool IsWebDateTime
    {
        get;
        private set;
    }        //积分赛 -- 是否正在使用网络时间

    /// <summary>
    /// Baselines captured once by Start; Now and CheckTime measure elapsed time against them.
    /// </summary>
    static long _startDeviceTS = 0;      //运行环境底层开始时间
    static long _startDatetimeTS =0;   //Datetime.Now开始时间
    static long _startUnityTS = 0;       //unity时间

    //时间戳起始值
    private const long _BaseTicks = 621355968000000000L;

    public static void Start()
    {
        // Runs only once, because a non-zero device baseline makes later calls return here. It
        // also resets both web-time flags.
        if (_startDeviceTS > 0)
        {
            return;
        }
        IsWebDateTime = false;
        IsDateTimeError = false;
        _startDeviceTS = AppliactionUtils.DeviceElapsedTime();
        _startDatetimeTS = DatetimeNow;
        _startUnityTS = (long)(Time.realtimeSinceStartup * 1000f);

        m_checkTime(Now);
    }

    private static void m_checkTime(long nowTS,bool webTime=false)
    {
        if (webTime)
        {
            Update();
        }
        //确定下一个触发刷新的时间
        long m = nowTS % OneHour;
        m_nextHourTS = nowTS - m + OneHour;

        m = nowTS % OneMin;
        m_nextMinTs = nowTS - m + OneMin;

        DateTime dateTime = new DateTime(DateTime.Now.Year, DateTime.Now.Month, DateTime.Now.Day);

        m_todayTS = DateTime2Ts(dateTime);
        m_yestodayTS = m_todayTS - OneDay;
        m_tomorrowTS = m_todayTS + OneDay;

    }

    public static long ToDayTS(long ts)
    {
        // Rounds down to a multiple of OneDay, which is UTC midnight: 90,000,000 becomes
        // 86,400,000. This can differ from Today, which is local midnight.
        return DateTimeManager.OneDay * (ts / DateTimeManager.OneDay);
    }
    /// <summary>
    /// 当前使用的网络时间与DateTime的偏移时间戳
    /// </summary>
    private static long _webDiffTS;
    public static long WebDiffTS
    {
        get
        {
            return _webDiffTS;
        }
    }

    public static long Now
    {
        get
        {
            long deviceTick = AppliactionUtils.DeviceElapsedTime();

            //计算启动到现在的间隔时间
            long diff = deviceTick - _startDeviceTS;

            // Calendar time at Start plus device time elapsed since then; a start of 1,000,000
            // with 5,000 ms elapsed gives 1,005,000.
            long now = _startDatetimeTS + diff;//当前时同步时间（也就是最终的标准基准时间）

            return now;
        }
    }

    private static long _webNow;
    /// <summary>
    /// 获取网络时间
    /// </summary>
    public static long WebNow
    {
        get
        {
            // Last web time plus the progress of Now since it was received; stays 0 until
            // DiffWebDate has run.
            if (_webNow > 0 && _lastCheckWebTS > 0)
            {
                //计算启动到现在的间隔时间
                long diff = Now - _lastCheckWebTS;

                return _webNow + diff;//当前时同步时间（也就是最终的标准基准时间）
            }
            

            return 0;
        }
    }

    public static DateTime Ts2DateTime(long ts)
    {
        // Inverse of DateTime2Ts: adds the epoch ticks back, then returns local time.
        long ticks = ts * TimeSpan.TicksPerMillisecond + _BaseTicks;

        DateTime time = new DateTime(ticks);
        time = time.ToLocalTime();
        return time;
    }
    //获得Platform DateTime的时间戳
    public static long DateTime2Ts(DateTime date)
    {
        // Unspecified or local dates are converted to UTC first, so a local midnight maps to its
        // UTC instant.
        long ticks = date.ToUniversalTime().Ticks - _BaseTicks;
        ticks /= TimeSpan.TicksPerMillisecond;	//转成Ms的时间戳
        return ticks;
    }

    public static long DatetimeNow
    {
        get
        {
            long now = DateTime.Now.ToUniversalTime().Ticks;
            now -= _BaseTicks;
            now /= TimeSpan.TicksPerMillisecond;    //转成Ms的时间戳

            return now;
        }
    }

    public static long OneDay
    {
        get { return 24 * 60 * 60 * 1000; }
    }

    public static long OneHour
    {
        get { return 60 * 60 * 1000; }
    }

    public static long OneMin
    {
        get { return 60 * 1000; }
    }

    /// <summary>
    /// 0:今天，-1:昨天，1：明天
    /// </summary>
    /// <param name="ts"></param>
    /// <returns></returns>
    public static int ATToday(long ts)
    {
        // A ts equal to Tomorrow still counts as today, and anything before Today, however old,
        // gives -1.
        if (ts < Today) { return -1; }
        if (ts > Tomorrow) { return 1; }
        return 0;
    }

    //获得当天0:0:0的时间戳
    public static long Today
    {
        get
        {
            return m_todayTS;
        }
    }
    public static long Tomorrow
    {
        get
        {
            return m_tomorrowTS;
        }
    }

    public static long Yestoday
    {
        get
        {
            return m_yestodayTS;
        }
    }

    //每1秒更新一次
    public static void Update()
    {
        // Only one day rollover happens per call, so after a gap of several days Today catches up
        // by one day per call.
        long now = Now;
        if (now >= m_tomorrowTS)
        {
            //落实到第二天才时候会调用，游戏中需要每天更新数据，可以写在这个委托里
            m_yestodayTS = m_todayTS;
            m_todayTS = m_tomorrowTS;
            m_tomorrowTS += OneDay;  

            if (OnNewDay!=null) { OnNewDay(); }
        }

        // Minute and hour boundaries advance only while a handler is attached, and by one unit per
        // call. After a long gap or a late subscription, the event fires on successive calls until
        // the boundary passes now. The comparison is strictly greater than.
        if (null!=OnNewMin && now > m_nextMinTs)            
        {
            m_nextMinTs += OneMin;
            OnNewMin();
        }

        if (null != OnNewHour && now > m_nextHourTS)              
        {
            m_nextHourTS += OneHour;
            OnNewHour();
        }
    }

    public static void Clear()
    {
        // OnWebDate stays attached.
        OnNewDay = null;
        OnNewHour = null;
        OnNewMin = null;
    }

    /// <summary>
    /// 是否时间设置有误（时区，时间设置等）
    /// </summary>
    public static bool IsDateTimeError
    {
        get;
        private set;
    }

    /// <summary>
    /// 从服务器校验时间
    /// </summary>
    static void DiffWebDate(long webts)
    {
        // The web time is stored with the local Now at which it arrived so WebNow can extrapolate;
        // _webDiffTS is positive when the local clock is ahead.
        _lastCheckWebTS = Now;
        _webNow = webts;
        _webDiffTS = _lastCheckWebTS - webts;         //当前系统时间与标准时间的时间差

        // The threshold is 0.15 hour = 540,000 ms, so a clock 10 minutes ahead gives 600,000 and
        // is flagged. Nothing here clears the flag, so one bad reading keeps IsDateTimeError set.
        if (Mathf.Abs(_webDiffTS) > OneHour * 0.15f)        //如果系统时间的偏移则需要用服务器时间来处理其他时 间
        {
            IsDateTimeError = true;         //标记为时间错误，需要用服务器时间进行处理
        }

        //如果时间正确则不需要使用服务器时间进行计算,这样处理是当前时间系统已经校准后的持续保持稳定的方式 
        if (!IsDateTimeError)
        {
            // Web time is marked as in use only when the local clock agrees with it.
            IsWebDateTime = true;
        }
        else
        {
            IsWebDateTime = false;
        }

        if (OnWebDate != null)
        {
            OnWebDate();
        }
    }

    //获得网络日期失败
    static void GetWebDateFaild()
    {
        IsWebDateTime = false;
    }

    public static string LastWebTimeStr = string.Empty;
    private static long _lastCheckWebTS =0 ;
    //新机新时间
    private static int m_checkWebTimeType = 0;
    /// <summary>
    /// A coroutine that does nothing once IsDateTimeError is set. The first attempt uses HTTP;
    /// after an HTTP failure m_checkWebTimeType becomes 1, and every later call goes straight to
    /// the TCP hosts.
    /// </summary>
    public static IEnumerator CheckWebTime()
    {
        //当前系统时间与标准时间叫正确
        if (!IsDateTimeError)
        {

            if (m_checkWebTimeType == 0)
            {
                float startTime = Time.realtimeSinceStartup;
                WWW www = new WWW(Configs<GameConstConfigs, GameConstConfig>.Instance.Const.Get<string>("web_time_url"));
                yield return www;

                bool bSucceed = false;
                if (string.IsNullOrEmpty(www.error))
                {
                    string str = www.text;
                    Debug.Log(string.Format("CheckWebTime {0}", str));
                    if (!string.IsNullOrEmpty(str) && str.Length > 2)
                    {
                        str = str.Substring(2);//去掉标识“2:”
                        long ts = 0;
                        if (long.TryParse(str, out ts))
                        {
                            // Half the round trip in ms, computed as elapsed seconds × 500: a 0.2
                            // s round trip subtracts 100 ms from the server time.
                            long delayTS = (long)((Time.realtimeSinceStartup - startTime) * 500);//单向延迟
                            DiffWebDate(ts-delayTS);
                            bSucceed = true;
                        }
                        else
                        {
                            Debug.LogWarning(string.Format("CheckWebTime Err:{0}", str));
                        }
                    }
                }

                if (!bSucceed)
                {
                    m_checkWebTimeType = 1;
                    m_checkTimeTcp();
                }
            }
            else
            {
                m_checkTimeTcp();
            }
           
        }  
    }

    private static void m_checkTimeTcp()
    {
        DateTime datetime = new DateTime();
        
        // web_time_hosts is a ';'-separated list of host:port entries, tried in order.
        string[] hosts = Configs<GameConstConfigs, GameConstConfig>.Instance.Const.Get<string>("web_time_hosts").Split(';');
        try
        {
            int port = 13;
            string hostname;
            byte[] data = new byte[1024];
            int bytes = 0;
            datetime = new DateTime();
            String rawdata;
            for (int ii = 0; ii < hosts.Length; ii++)
            {
                hostname = hosts[ii].Split(':')[0];
                // An entry without a port throws outside the per-host try; the outer catch then
                // ends the whole loop and failure is reported.
                port = int.Parse(hosts[ii].Split(':')[1]);
                TcpClient info = new TcpClient();
                // Connect, send and read are each bounded by a timeout.
                info.SendTimeout = 3 * 1000;
                info.ReceiveTimeout = 3 * 1000;
                try
                {
                    IAsyncResult connectResult = info.BeginConnect(hostname, port, null, null);
                    if (!connectResult.AsyncWaitHandle.WaitOne(3 * 1000, false))
                    {
                        throw new TimeoutException();
                    }
                    info.EndConnect(connectResult);
                    NetworkStream stream = info.GetStream();
                    // A single Read is taken as the whole reply; the text is split on spaces, and
                    // fields 1 and 2 are joined as the date and time.
                    bytes = stream.Read(data, 0, data.Length);
                    info.Close();
                    rawdata = Encoding.ASCII.GetString(data, 0, bytes);
                    String[] rawtimelist = rawdata.Split(' ');
                    if (rawtimelist.Length >= 3)
                    {
                        datetime = DateTime.Parse(rawtimelist[1] + " " + rawtimelist[2]);
                        // The parsed time is UTC and is marked as such before conversion to a
                        // timestamp.
                        datetime = DateTime.SpecifyKind(datetime, DateTimeKind.Utc);//服务器返回UTC时间
                        long ts = DateTime2Ts(datetime);
                        DiffWebDate(ts);
                        // The first host that yields a parsable time wins; a per-host error closes
                        // that client and moves on to the next host.
                        return;
                    }
                }
                catch (System.Exception)
                {
                    info.Close();
                }
            }
        }
        catch (Exception)
        {
        }

        // Reached when no host succeeded or the host list could not be read.
        GetWebDateFaild();
    }

    /// <summary>
    /// 定时检查时间
    /// </summary>
    /// <returns></returns>
    public static bool CheckTime()
    {
        // Logs the three baselines, the current readings and the elapsed times before comparing
        // them.
        Debug.Log(string.Format("-----------------------------------------------\n{0}\n{1}\n{2}", string.Format("设备起始时间：{0}", _startDeviceTS), string.Format("unity起始时间：{0}", _startUnityTS), string.Format("日历起始时间：{0}", _startDatetimeTS)));
          
        long deviceTick = AppliactionUtils.DeviceElapsedTime();
        long datatimeTick = DateTimeManager.DatetimeNow;
        long unityTick = (long)(Time.realtimeSinceStartup * 1000);
        Debug.Log(string.Format("-----------------------------------------------\n{0}\n{1}\n{2}", string.Format("设备当前时间：{0}", deviceTick), string.Format("unity当前时间：{0}", unityTick), string.Format("日历当前时间：{0}", datatimeTick)));

        long d_unity = unityTick - _startUnityTS;
        long d_device = deviceTick - _startDeviceTS;
        long d_dateTime = datatimeTick - _startDatetimeTS;

        Debug.Log(string.Format("-----------------------------------------------\n{0}\n{1}\n{2}", string.Format("设备运行时间：{0}", d_device), string.Format("unity运行时间：{0}", d_unity), string.Format("日历运行时间：{0}", d_dateTime)));

        // If the elapsed times of any two clocks differ by more than 60,000 ms, a clock jumped.
        // For example, device 300,000 against calendar 400,000 gives d2 = 100,000, which sets
        // IsDateTimeError.
        long d1 = (long)Mathf.Abs(d_device - d_unity);
        long d2 = (long)Mathf.Abs(d_device - d_dateTime);
        long d3 = (long)Mathf.Abs(d_unity - d_dateTime);

        Debug.Log(string.Format("-----------------------------------------------\n{0}\n{1}\n{2}", string.Format("unity-日历时间差：{0}", d3), string.Format("unity时间差：{0}", d1), string.Format("日历时间差：{0}", d2)));
    
        if (d1 > 60000 || d2 > 60000 || d3 > 60000)
        {
            IsDateTimeError = true;
            return false;
        }

        return !IsDateTimeError; // a far-off web time (DiffWebDate) stays an error; clearing it here let the save through
    }

}
