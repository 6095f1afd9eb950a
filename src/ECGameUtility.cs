/*
 * Builds one text record describing the running device from the platform configuration and Unity's
 * SystemInfo, as key=value pairs joined in a fixed order.
 */
using UnityEngine;

public static class ECGameUtility
{
    // Generate device information string.
    public static string GenerateDeviceInfo()
    {
        string deviceInfo = string.Empty;
        deviceInfo += string.Format("platform={0}:", PlatformConfig.GetPlatForm());
        deviceInfo += string.Format("deviceModel={0}:", SystemInfo.deviceModel);
        deviceInfo += string.Format("deviceName={0}:", SystemInfo.deviceName);
        deviceInfo += string.Format("deviceType={0}:", SystemInfo.deviceType);
        deviceInfo += string.Format("deviceUniqueIdentifier={0}:", SystemInfo.deviceUniqueIdentifier);
        deviceInfo += string.Format("operatingSystem={0}:", SystemInfo.operatingSystem);
        deviceInfo += string.Format("processorCount={0}:", SystemInfo.processorCount);
        deviceInfo += string.Format("systemMemorySize={0}:", SystemInfo.systemMemorySize);
        // Every pair, including the last, is followed by a colon, so the returned string always
        // ends with a separator.
        return deviceInfo;
    }
}
