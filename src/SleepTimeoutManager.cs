using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the screen awake while any controller asks for SleepTimeout.NeverSleep; with none, the
/// screen goes back to the system setting. Each controller releases itself.
/// </summary>
public class SleepTimeoutManager
{
    public static readonly SleepTimeoutManager Instance = new SleepTimeoutManager();

    int m_lastId;
    readonly Dictionary<int, int> m_sleepTimeouts = new Dictionary<int, int>();

    public int addController()
    {
        return ++m_lastId;
    }

    public void setController(int id, int ms, int sleepTimeout)
    {
        m_sleepTimeouts[id] = sleepTimeout;
        Apply();
    }

    // An id already removed is no error.
    public void removeController(int id)
    {
        m_sleepTimeouts.Remove(id);
        Apply();
    }

    void Apply()
    {
        Screen.sleepTimeout = m_sleepTimeouts.ContainsValue(SleepTimeout.NeverSleep) ? SleepTimeout.NeverSleep : SleepTimeout.SystemSetting;
    }
}
