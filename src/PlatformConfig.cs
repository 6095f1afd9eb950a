using UnityEngine;

public static class PlatformConfig
{
    // The platform the game runs on.
    public static RuntimePlatform GetPlatForm()
    {
        return Application.platform;
    }
}
