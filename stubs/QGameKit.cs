// Stand-in for QGameKit, the live-streaming SDK: it keeps what it is given and answers from that. It
// reaches no network and has no camera; the live hall is a web view status reported to its handler.
using System;
using System.Collections.Generic;

public static class QGameKit
{
    [Flags]
    public enum CaptureType
    {
        OutSide = 1,
        Share = 2,
    }

    public enum Environment
    {
        Release,
        Idip,
    }

    public enum LoginPlatform
    {
        QQ,
        Wechat,
    }

    public enum LiveStatus
    {
        Unknown,
        Ready,
        Live,
        Stopped,
    }

    public enum WebViewStatus
    {
        Open,
        Partial,
        FullScreen,
        Close,
    }

    public class UserAccount
    {
        public LoginPlatform platform;
        public string appId;
        public string id;
        public string token;
    }

    public class LiveComment
    {
        public int type;
        public string nick;
        public string content;
        public long timestamp;
    }

    public static string GameId;
    public static string WnsAppId;
    public static CaptureType Capture;
    public static Environment CurrentEnvironment;
    public static Func<UserAccount> AccountDelegate;
    public static Action<LiveStatus> LiveStatusDelegate;
    public static Action<List<LiveComment>> CommentReceiveDelegate;
    public static Action<WebViewStatus> WebViewStatusChangedDelegate;
    public static LiveStatus Status;
    public static bool Paused;
    public static bool CameraShown;

    public static void Setup(string gameId, string wnsAppId, CaptureType captureType, Func<UserAccount> accountDelegate, Environment environment)
    {
        if (string.IsNullOrEmpty(gameId) || string.IsNullOrEmpty(wnsAppId))
            throw new ArgumentException("gameId and wnsAppId are required");
        GameId = gameId;
        WnsAppId = wnsAppId;
        Capture = captureType;
        AccountDelegate = accountDelegate;
        CurrentEnvironment = environment;
        Status = LiveStatus.Ready;
    }

    public static void SetLiveStatusDelegate(Action<LiveStatus> handler)
    {
        LiveStatusDelegate = handler;
    }

    public static void SetCommentReceiveDelegate(Action<List<LiveComment>> handler)
    {
        CommentReceiveDelegate = handler;
    }

    public static void SetWebViewStatusChangedDelegate(Action<WebViewStatus> handler)
    {
        WebViewStatusChangedDelegate = handler;
    }

    public static string GetVersionName()
    {
        return "QGameKit stand-in";
    }

    static void ChangeStatus(LiveStatus status)
    {
        Status = status;
        if (LiveStatusDelegate != null)
            LiveStatusDelegate(status);
    }

    static void ShowWebView(WebViewStatus status)
    {
        if (WebViewStatusChangedDelegate != null)
            WebViewStatusChangedDelegate(status);
    }

    public static void EnterLiveHallInGame()
    {
        ShowWebView(WebViewStatus.Partial);
    }

    public static void EnterLiveHall()
    {
        ShowWebView(WebViewStatus.FullScreen);
    }

    public static void StopLiveBroadcast()
    {
        ChangeStatus(LiveStatus.Stopped);
    }

    public static void Reset()
    {
        ChangeStatus(LiveStatus.Ready);
    }

    public static LiveStatus GetLiveBroadcastStatus()
    {
        return Status;
    }

    public static bool IsLiveBroadcastSupported()
    {
        return GameId != null;
    }

    public static bool IsSupportCamera()
    {
        return false;
    }

    public static bool ShowCamera()
    {
        CameraShown = IsSupportCamera();
        return CameraShown;
    }

    public static void HideCamera()
    {
        CameraShown = false;
    }

    public static void DoOnPause()
    {
        Paused = true;
    }

    public static void DoOnResume()
    {
        Paused = false;
    }

    // Quitting and tearing down both drop what Setup was given.
    public static void DoOnDestroy()
    {
        TearDown();
    }

    public static void TearDown()
    {
        GameId = null;
        WnsAppId = null;
        AccountDelegate = null;
        Status = LiveStatus.Unknown;
    }
}
