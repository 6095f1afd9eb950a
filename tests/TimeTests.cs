/*
 * Checks ECTimeManager and ECGameUtility against this machine: the device info string, the server
 * and challenge time offsets, the time zone bias and the cooldown records. A module initializer
 * sets the process zone to GMT+8 before any test runs.
 */
using System;
using System.Runtime.CompilerServices;
using UnityEngine;
using Xunit;

// The tests share the engine's and the Lua state's statics, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class TimeTests
{
    [Fact]
    public void DeviceInfoListsTheFieldsOfThisMachineInOrder()
    {
        string info = ECGameUtility.GenerateDeviceInfo();

        // Fields are colon-separated name=value pairs with a trailing colon; values that vary by
        // machine are matched loosely, and the others against this machine's own name and
        // processor count.
        Assert.Matches("^platform=LinuxPlayer:deviceModel=[^:]+:deviceName=" + Environment.MachineName
            + ":deviceType=Desktop:deviceUniqueIdentifier=[^:]+:operatingSystem=[^:]+:processorCount="
            + Environment.ProcessorCount + ":systemMemorySize=[1-9][0-9]*:$", info);
        // A second call must give the same string.
        Assert.Equal(info, ECGameUtility.GenerateDeviceInfo());
    }

    [Fact]
    public void ServerTimeStampGivesServerTimeAndDelta()
    {
        ECTimeManager tm = new ECTimeManager();
        Assert.Equal(0, tm.GetSeverTimeStampDelta());

        // Server time 5000, received 1.5 s ago: 5001.5 now, rounded by the code to 5002.
        tm.OnCmd_ServerTimeStamp(ECTimeManager.GetMillisecondsFromEpoch() - 1500, 5000, 0);
        // The range leaves room for the clock to move between taking the stamp and reading the
        // time back.
        Assert.InRange(tm.GetServerGMTTime(), 5001, 5003);
        Assert.Equal(5001, tm.GetSeverTimeStampDelta());

        tm.SetServerTime(7000);
        Assert.InRange(tm.GetServerGMTTime(), 7000, 7001);
        Assert.Equal(7000, tm.GetSeverTimeStampDelta());
    }

    [Fact]
    public void ChallengeServerTimeKeepsItsDistanceToLocalTime()
    {
        ECTimeManager.SetChallengeServerTime(ECTimeManager.GetSecondsFromEpochL() - 10);

        long behind = ECTimeManager.GetSecondsFromEpochL() - ECTimeManager.GetChallengeServerTime();
        // 9 is allowed in case the second ticks over between the two reads on the line above.
        Assert.InRange(behind, 9, 10);
    }

    // The device's zone for the whole run, set before anything reads it: GMT+8, no daylight saving.
    [ModuleInitializer]
    internal static void RunInGmtPlus8()
    {
        Environment.SetEnvironmentVariable("TZ", "Asia/Shanghai");
        // Clearing the cache makes TimeZoneInfo.Local pick up the new TZ value instead of a zone
        // it read earlier.
        TimeZoneInfo.ClearCachedData();
    }

    [Fact]
    public void TimeZoneBiasIsTheDevicesZoneUntilTheServerSetsIt()
    {
        ECTimeManager tm = new ECTimeManager();
        // GMT+8 is 480 minutes ahead of UTC, and the bias carries the opposite sign, so it reads
        // -480.
        Assert.Equal(-480, tm.GetTimeZoneBias());

        tm.SetTimeZoneBias(420);
        Assert.Equal(420, tm.GetTimeZoneBias());
    }

    [Fact]
    public void CoolDownsAreClampedUpdatedInPlaceAndTickedDownToZero()
    {
        ECTimeManager tm = new ECTimeManager();
        Assert.Null(tm.GetCoolDownData(1));

        // A current time of 9, above the maximum of 5, is clamped to 5; the later -1 is clamped to
        // 0.
        tm.SetCoolDownData(1, 9, 5);
        CoolDownItem item = tm.GetCoolDownData(1);
        Assert.Equal(5, item.CurTime);
        tm.SetCoolDownData(1, -1, 5);
        Assert.Equal(0, item.CurTime);
        // Setting an id that already exists updates the stored item rather than adding a new one.
        tm.SetCoolDownData(1, 1.5f, 5);
        Assert.Same(item, tm.GetCoolDownData(1));

        // Tick(1) takes one second off 1.5 to leave 0.5; the next tick stops at 0 instead of -0.5,
        // and MaxTime is left alone.
        Assert.True(tm.Tick(1));
        Assert.Equal(0.5f, item.CurTime);
        tm.Tick(1);
        Assert.Equal(0, item.CurTime);
        Assert.Equal(5, item.MaxTime);
    }
}
