using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using UnityEngine;
using Xunit;

public class LuaTests
{
    /// <summary>
    /// Shared by all tests; wLua.L.Start returns early once a state exists, so this is the
    /// program's one state.
    /// </summary>
    static readonly IntPtr L;
    static readonly Camera uiCamera;
    /// <summary>
    /// xUnit makes a new instance per test, so each test gets its own kit even if an earlier test
    /// destroyed or unbound its kit.
    /// </summary>
    readonly UIQGameKit kit;

    // The scene of the start: a UI root with its camera, and the main thread's task runner.
    static LuaTests()
    {
        GameObject root = new GameObject("UIRoot");
        uiCamera = root.AddComponent<Camera>();
        // GUIRoot's Awake, run by AddComponent, stores the instance, so GUIRoot.GetUICamera
        // returns uiCamera here.
        root.AddComponent<GUIRoot>();
        new GameObject("MainThreadTask").AddComponent<MainThreadTask>();
        wLua.L.Start();
        L = wLua.L.L;
    }

    public LuaTests()
    {
        kit = NewKit("kit");
    }

    static UIQGameKit NewKit(string global)
    {
        UIQGameKit k = new GameObject("UIQGameKit").AddComponent<UIQGameKit>();
        // Pushes a userdata whose metatable is the global UIQGameKit table; lua_setglobal then
        // pops it into the named global.
        LuaStatic.addGameObject2Lua(L, k, "UIQGameKit");
        LuaDLL.lua_setglobal(L, global);
        return k;
    }

    // Runs a chunk in the program's state; gives what it returns, or its error, as a string.
    static string Lua(string chunk)
    {
        int top = LuaDLL.lua_gettop(L);
        LuaDLL.luaL_dostring(L, chunk);
        // With LUA_MULTRET only the last returned value is read; a chunk that fails leaves its
        // error message there instead, and one that returns nothing gives null.
        string result = LuaDLL.lua_gettop(L) > top ? LuaDLL.lua_tostring(L, -1) : null;
        LuaDLL.lua_settop(L, top);
        return result;
    }

    static string Logged(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            // Restored in finally so a failing action does not leave later output captured.
            Console.SetOut(console);
        }
        return log.ToString();
    }

    [Fact]
    public void SetupSdkFromLuaHandsTheAccountToTheSdk()
    {
        // SetupSDK('qq', ..., true) is expected to choose QQ and Idip; the second call, with 'wx'
        // and false, expects Wechat and Release.
        Assert.Equal("true", Lua("return tostring(kit:SetupSDK('qq','g1','w1','a1','o1','t1',true))"));
        Assert.Equal(("g1", "w1", QGameKit.Environment.Idip), (QGameKit.GameId, QGameKit.WnsAppId, QGameKit.CurrentEnvironment));
        QGameKit.UserAccount account = QGameKit.AccountDelegate();
        Assert.Equal((QGameKit.LoginPlatform.QQ, "a1", "o1", "t1"), (account.platform, account.appId, account.id, account.token));

        Lua("kit:SetupSDK('wx','g2','w2','a2','o2','t2',false)");
        Assert.Equal(QGameKit.Environment.Release, QGameKit.CurrentEnvironment);
        Assert.Equal(QGameKit.LoginPlatform.Wechat, QGameKit.AccountDelegate().platform);

        Lua("account = UIQGameKit.UserAccountDelegate()");
        LuaDLL.lua_getglobal(L, "account");
        Assert.Equal("o2", ((QGameKit.UserAccount)Funcs.GetObj(L, -1)).id);
        // Pops the value lua_getglobal pushed, keeping the shared stack balanced.
        LuaDLL.lua_pop(L, 1);

        string result = null;
        // With only the platform given, the call is expected to return false and log the failure
        // rather than raise.
        string log = Logged(() => result = Lua("return tostring(kit:SetupSDK('qq'))"));
        Assert.Equal("false", result);
        Assert.Contains("QGameKit Setup Failed", log);
    }

    [Fact]
    public void LiveStatusReachesLuaOnTheNextFrame()
    {
        Lua("kit:SetupSDK('qq','g1','w1','a1','o1','t1',true) function LiveBroadcastStatusChanged(n) status = n end");
        Lua("status = nil kit:StopLiveBroadcast()");
        Assert.Equal("nil", Lua("return tostring(status)"));
        // The status is expected only after a frame, whose Update calls include MainThreadTask's;
        // Stopped is the enum's fourth value, so 3.
        Engine.Frame(0.1f);
        Assert.Equal(((int)QGameKit.LiveStatus.Stopped).ToString(), Lua("return tostring(status)"));
        // Checks that Lua gets an integral number, not a fractional one.
        Assert.Equal("true", Lua("return tostring(status == math.floor(status))"));

        Lua("UIQGameKit.LiveStatusChangedDelegate(3)");
        Lua("status = nil");
        Engine.Frame(0.1f);
        Assert.Equal("3", Lua("return tostring(status)"));
    }

    [Fact]
    public void CommentsReachLuaAsTablesAndAnEmptyListIsOnlyLogged()
    {
        Lua("got = nil function LiveBroadcastComments(list) got = list end");
        UIQGameKit.CommentReceiveDelegate(new List<QGameKit.LiveComment>
        {
            new QGameKit.LiveComment { type = 1, nick = "ann", content = "hi", timestamp = 100 },
            new QGameKit.LiveComment { type = 2, nick = "bob", content = "yo", timestamp = 200 },
        });
        Engine.Frame(0.1f);
        // #got is 2, followed by each comment's four fields in order.
        Assert.Equal("2 1 ann hi 100 2 bob yo 200", Lua("local a, b = got[1], got[2] return table.concat({#got, a.type, a.nick, a.content, a.timestamp, b.type, b.nick, b.content, b.timestamp}, ' ')"));

        Lua("got = nil");
        string log = Logged(() =>
        {
            // An empty list is expected to log its size of 0 and never call LiveBroadcastComments.
            Lua("UIQGameKit.CommentReceiveDelegate({})");
            Engine.Frame(0.1f);
        });
        Assert.Contains("comment size 0", log);
        Assert.Equal("nil", Lua("return tostring(got)"));
    }

    [Fact]
    public void AWebViewOverTheScreenTurnsTheUiCameraOff()
    {
        // Partial as well as FullScreen turns the camera off; from Lua, 2 is FullScreen and 3 is
        // Close by enum order.
        UIQGameKit.WebViewStatusChangedDelegate(QGameKit.WebViewStatus.Partial);
        Assert.False(uiCamera.enabled);
        UIQGameKit.WebViewStatusChangedDelegate(QGameKit.WebViewStatus.Open);
        Assert.True(uiCamera.enabled);
        Lua("UIQGameKit.WebViewStatusChangedDelegate(2)");
        Assert.False(uiCamera.enabled);
        Lua("UIQGameKit.WebViewStatusChangedDelegate(3)");
        Assert.True(uiCamera.enabled);
    }

    [Fact]
    public void LiveControlsFromLuaReachTheSdk()
    {
        Lua("kit:SetupSDK('qq','g1','w1','a1','o1','t1',true)");
        Lua("kit:EnterLiveHall()");
        Assert.False(uiCamera.enabled);
        Lua("UIQGameKit.WebViewStatusChangedDelegate(0) kit:EnterLiveHall2()");
        Assert.False(uiCamera.enabled);
        Assert.Equal("1 true false false", Lua("return table.concat({kit:GetLiveBroadcastStatus(), tostring(kit:IsLiveBroadcastSupported()), tostring(kit:IsSupportCamera()), tostring(kit:ShowCamera())}, ' ')"));
        Lua("kit:StopLiveBroadcast()");
        Assert.Equal("3", Lua("return kit:GetLiveBroadcastStatus()"));
        Lua("kit:Reset()");
        Assert.Equal("1", Lua("return kit:GetLiveBroadcastStatus()"));
        Lua("kit:HideCamera() kit:DoOnPause()");
        Assert.True(QGameKit.Paused);
        Lua("kit:DoOnResume()");
        Assert.False(QGameKit.Paused);

        Lua("kit:TearDown()");
        Assert.Null(QGameKit.GameId);
        Lua("kit:SetupSDK('qq','g1','w1','a1','o1','t1',true) kit:OnApplicationQuit()");
        Assert.Null(QGameKit.GameId);
        Lua("kit:SetupSDK('qq','g1','w1','a1','o1','t1',true)");
        // Destroy calls the component's OnDestroy, which the test expects to tear the SDK down as
        // well.
        UnityEngine.Object.Destroy(kit.gameObject);
        Assert.Null(QGameKit.GameId);
    }

    [Fact]
    public void RegistrationMakesTheTablesAndAKitLivesUntilUnboundDestroyedOrCollected()
    {
        Assert.Equal("table table table UIQGameKit true", Lua("return table.concat({type(UIQGameKit), type(mtUIQGameKit), type(mtpUIQGameKit), UIQGameKit.name, tostring(mtpUIQGameKit.__index == mtUIQGameKit)}, ' ')"));
        // The class table itself counts as nil, while a bound kit does not.
        Assert.Equal("false true", Lua("return tostring(kit:get_isnil()) .. ' ' .. tostring(UIQGameKit.get_isnil())"));

        Lua("kit:unbind()");
        Assert.Equal("true", Lua("return tostring(kit:get_isnil())"));
        Assert.Contains("nullobj call", Lua("return select(2, pcall(kit.Reset, kit))"));

        UIQGameKit other = NewKit("other");
        UnityEngine.Object.Destroy(other.gameObject);
        Assert.Equal("true", Lua("return tostring(other:get_isnil())"));
        // A destroyed object compares equal to null, so its userdata is treated like an unbound
        // one.
        Assert.Contains("nullobj call", Lua("return select(2, pcall(other.TearDown, other))"));

        UIQGameKit dropped = NewKit("dropped");
        // The userdata's only reference was the global, so collection runs its __gc, which is
        // expected to drop the object from LuaStatic.objs.
        Lua("dropped = nil collectgarbage()");
        Assert.DoesNotContain(dropped, LuaStatic.objs.Values);
    }

    [Fact]
    public void ACallWithoutALiveKitRaisesNullobjWithATracebackAndTheStateGoesOn()
    {
        // luaL_dostring runs the chunk with no message handler, so the traceback in this message
        // has to come with the error raised by the binding.
        string error = Lua("UIQGameKit.Reset(nil)");
        Assert.Contains("nullobj call", error);
        Assert.Contains("stack traceback:", error);
        Assert.Equal("0", Lua("return tostring(select('#', kit:Reset()))"));

        // A call from C# to a Lua function that fails is logged, and the stack stays as it was.
        int top = LuaDLL.lua_gettop(L);
        // With the handler removed, delivering a status from C# calls nil; wLua.L.Call logs the
        // failure with debug.traceback and resets the stack.
        Lua("LiveBroadcastStatusChanged = nil");
        string log = Logged(() =>
        {
            UIQGameKit.LiveStatusChangedDelegate(QGameKit.LiveStatus.Live);
            Engine.Frame(0.1f);
        });
        Assert.Contains("attempt to call a nil value", log);
        Assert.Contains("stack traceback:", log);
        Assert.Equal(top, LuaDLL.lua_gettop(L));
    }
}
