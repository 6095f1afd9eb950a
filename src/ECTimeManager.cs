/*
 * Tracks time for the client: static helpers give UTC time since the Unix epoch or since static
 * initialisation, and stored offsets map local time onto the game server's clock and onto a
 * separate challenge server clock. The time zone bias starts from the local UTC offset and can be
 * overridden. Cooldowns are kept by integer index, set and read by callers and counted down by
 * Tick.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One cooldown: CurTime is the time remaining and MaxTime its full length; SetCoolDownData keeps
/// CurTime within 0..MaxTime.
/// </summary>
public class CoolDownItem
{
    public float CurTime;
    public float MaxTime;
}

public class ECTimeManager
{
    public Dictionary<int, CoolDownItem> CoolDownMap = new Dictionary<int, CoolDownItem>();
    private double m_dRecvTime;

    private int m_iServerTime;
    private int m_iTimeError;
    private int m_iTimeZoneBias;
    public static DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
    public static byte MoveStampSn = 0;

    /// <summary>
    /// Captured when the class is statically initialised, so the "from start" helpers measure time
    /// since then.
    /// </summary>
    public static DateTime Start = DateTime.UtcNow;
    private static long ChallengeTimeError = 0;
    public static double ServerDeltaTime = 0;

    public ECTimeManager()
    {
        // Negated local UTC offset in minutes, e.g. UTC+8 gives -480, the same sign convention
        // SetTimeZoneBias describes.
        m_iTimeZoneBias = -(int)TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.Now).TotalSeconds/60;
    }

    public static long GetSecondsFromEpochL()
    {
        return (DateTime.UtcNow.Ticks - Epoch.Ticks) / TimeSpan.TicksPerSecond;
    }
    public static double GetSecondsFromEpoch()
    {
        return (DateTime.UtcNow - Epoch).TotalSeconds;
    }

    public static double GetMillisecondsFromEpoch()
    {
        return (DateTime.UtcNow - Epoch).TotalMilliseconds;
    }

    public static double GetSecondsFromStart()
    {
        return (DateTime.UtcNow - Start).TotalSeconds;
    }

    public static double GetMillisecondsFromStart()
    {
        return (DateTime.UtcNow - Start).TotalMilliseconds;
    }

    public static void SetChallengeServerTime(long nTime)
    {
        // Stores local minus server seconds; e.g. local 1000 and server 990 give 10, so
        // GetChallengeServerTime later returns local time minus 10.
        ChallengeTimeError = GetSecondsFromEpochL() - nTime;
    }

    public static long GetChallengeServerTime()
    {
        return GetSecondsFromEpochL() - ChallengeTimeError;
    }

    public float TimeScale
    {
        get
        {
            return Time.timeScale;
        }
        set
        {
            Time.timeScale = value;
        }
    }

    public void SetServerShutDownTime(int iServerTime, double dRecvTime = 0)
    {
        double fDelta = 0;
        if (dRecvTime != 0)
        {
            fDelta = GetMillisecondsFromEpoch() - dRecvTime;
        }
    }
    public void SetServerTime(int iSeverTime, double dRecvTime = 0)
    {
        double fDelta = 0;
        if (dRecvTime == 0)
        {
            m_dRecvTime = GetMillisecondsFromEpoch();
        }
        else
        {
            m_dRecvTime = dRecvTime;
            fDelta = GetMillisecondsFromEpoch() - dRecvTime;
        }
        m_iServerTime = iSeverTime;
        // Offset that turns local epoch seconds into server seconds, with the seconds already
        // elapsed since receipt added; the whole sum is truncated toward zero by the int cast.
        m_iTimeError = iSeverTime + (int)(fDelta*0.001 + 0.5 - GetSecondsFromEpoch());
    }

    public int GetServerGMTTime()
    {
        return (int)GetSecondsFromEpoch() + m_iTimeError;       
    }

    // biasInMinutes为服务器所在时区相对于世界标准时区的偏移量(单位：分钟)
    // eg. 服务器在北京时区时，为GMT+8，偏移量为-480分钟
    public void SetTimeZoneBias(int biasInMinutes)
    {
        m_iTimeZoneBias = biasInMinutes;
    }

    // 获得本地时区相对于服务器所在时区的偏移量，单位为分钟
    // 注意biasInMinutes为使用某个时间类型（eg. DateTime）获得的相对世界标准时区的
    // 偏移量，不可直接用于换算本地时间和服务器时间。例如服务器使用的时区为GMT+7，
    // 而本地机器设置的时区为GMT-7，这个函数返回值为-14小时对应的分钟数。
    public int GetTimeZoneBias()
    {
        return m_iTimeZoneBias;
    }

    public int GetSeverTimeStampDelta()
    {
        // m_dRecvTime stays 0 until SetServerTime runs, so 0 here means no server time has arrived
        // yet.
        if (m_dRecvTime == 0)
            return 0;
        // Server time at receipt plus whole seconds elapsed since; e.g. 1000 received 3500 ms ago
        // gives 1003.
        return m_iServerTime + (int)((GetMillisecondsFromEpoch() - m_dRecvTime) / 1000);
    }
    public void OnCmd_ServerTimeStamp(double dRecvTime, int time, int shutdown_timestamp)
    {
        SetServerTime(time, dRecvTime);

        if (shutdown_timestamp == 0)
        {
            SetServerShutDownTime(0);
        }
        else
        {
            SetServerShutDownTime(shutdown_timestamp, dRecvTime);
        }
    }

    public void SetCoolDownData(int cdidx, float curtime, float maxtime)
    {
        CoolDownItem item;
        // A missing index leaves item null, so a new entry is created and stored below.
        CoolDownMap.TryGetValue(cdidx,out item);
        if (item != null)
        {
            item.CurTime = Mathf.Clamp(curtime, 0, maxtime);
            item.MaxTime = maxtime;
        }
        else
        {
            item = new CoolDownItem();            
            item.CurTime = Mathf.Clamp(curtime, 0, maxtime);
            item.MaxTime = maxtime;
            CoolDownMap[cdidx] = item;
        }
    }

    public CoolDownItem GetCoolDownData(int idx)
    {
        CoolDownItem cdData;
        CoolDownMap.TryGetValue(idx, out cdData);
        // Null when no cooldown has been set for the index.
        return cdData;
    }
    
    public bool Tick(float fDeltaTime)
    {
        if (CoolDownMap.Count > 0)
        {
            foreach (CoolDownItem item in CoolDownMap.Values)
            {
                if (item.CurTime <= 0)
                {
                    continue;
                }
                // Reduces the remaining time by the frame delta, floored at 0 and never raised
                // above its current value; e.g. 0.2 with a delta of 0.3 becomes 0, and entries
                // already at 0 are skipped above.
                item.CurTime = Mathf.Clamp(item.CurTime - fDeltaTime, 0, item.CurTime);
            }
        }

        return true;
    }
}
