// The engine's part, which the engine would play from the game's scenes and prefabs: builds the
// scene, starts the Lua state, runs the game's script (args[0], else main.lua) and steps frames.
using System;
using System.Collections.Generic;
using System.IO;
using LuaInterface;
using UnityEngine;

GameObject uiRoot = new GameObject("UIRoot");
uiRoot.AddComponent<Camera>();
uiRoot.AddComponent<GUIRoot>();
new GameObject("MainThreadTask").AddComponent<MainThreadTask>();
UIQGameKit kit = new GameObject("UIQGameKit").AddComponent<UIQGameKit>();
UIPanelUpdateMessageBox box = new GameObject("UIPanelUpdateMessageBox").AddComponent<UIPanelUpdateMessageBox>();
box.MB_OK = new GameObject("MB_OK");
box.MB_YESNO = new GameObject("MB_YESNO");
box.MB_OKCANCEL = new GameObject("MB_OKCANCEL");
foreach (GameObject buttons in new[] { box.MB_OK, box.MB_YESNO, box.MB_OKCANCEL })
    buttons.SetActive(false);
box.Txt_Message = new GameObject("Txt_Message").AddComponent<UILabel>();

wLua.L.Start();
IntPtr L = wLua.L.L;
// Lua prints in step with the C# output, also when it is piped.
LuaDLL.luaL_dostring(L, "io.stdout:setvbuf('no')");
LuaStatic.addGameObject2Lua(L, kit, "UIQGameKit");
LuaDLL.lua_setglobal(L, "kit");
string script = args.Length > 0 ? args[0] : Path.Combine(AppContext.BaseDirectory, "main.lua");
if (LuaDLL.luaL_loadfile(L, script) != 0)
{
    Debug.LogError(LuaDLL.lua_tostring(L, -1));
    return 1;
}
wLua.L.Call(0);

// The SDK's part: comments arrive, and a web view covers the screen.
UIQGameKit.CommentReceiveDelegate(new List<QGameKit.LiveComment>
{
    new QGameKit.LiveComment { type = 0, nick = "ann", content = "hello", timestamp = 1700000000 },
    new QGameKit.LiveComment { type = 1, nick = "bob", content = "gift", timestamp = 1700000001 },
});
UIQGameKit.WebViewStatusChangedDelegate(QGameKit.WebViewStatus.FullScreen);
Console.WriteLine("UI camera enabled: " + GUIRoot.GetUICamera().enabled);

box.EnabelYesNO();
box.SetHint("A new version is ready. Update now?");
box.SetYesHandle(() => Console.WriteLine("Yes: updating"));
ECTimeManager timeManager = new ECTimeManager();
timeManager.OnCmd_ServerTimeStamp(ECTimeManager.GetMillisecondsFromEpoch() - 1500, (int)ECTimeManager.GetSecondsFromEpoch(), 0);
timeManager.SetCoolDownData(1, 2.5f, 5);
for (int frame = 1; frame <= 3; frame++)
{
    Engine.Frame(1);
    timeManager.Tick(Time.deltaTime);
    Console.WriteLine("frame " + frame + ": cool-down " + timeManager.GetCoolDownData(1).CurTime + ", screen sleep timeout " + Screen.sleepTimeout);
}
Console.WriteLine("Message box: " + box.Txt_Message.text + " (YES/NO shown: " + box.MB_YESNO.activeSelf + ")");
box.OnYES();
Console.WriteLine("box closed: " + (box == null) + ", screen sleep timeout " + Screen.sleepTimeout);
Console.WriteLine("server GMT time " + timeManager.GetServerGMTTime() + ", time zone bias " + timeManager.GetTimeZoneBias());
Console.WriteLine("device info: " + ECGameUtility.GenerateDeviceInfo());
return 0;
