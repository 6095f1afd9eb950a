/*
 * Bridges the game to the QGameKit live-broadcast SDK. SetupSDK stores the login credentials in
 * static fields and registers callbacks, and the SDK later pulls the account through
 * UserAccountDelegate. Live status changes and comment batches are handed to Lua global functions
 * on the main thread, and web view state toggles the UI camera. The remaining public methods pass
 * calls straight through to the SDK, and destroying the component tears the SDK down.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LuaInterface;
using wLua;

public class UIQGameKit : MonoBehaviour
{
    public static string m_platform;
    public static string m_token;
    public static string m_openid;
    public static string m_appid;
    public static string m_wnsAppId;
    
    public UIQGameKit()
    {
    }

    #region MonoBehaviour
    void OnDestroy()
    {
        TearDown();
    }

    #endregion

    #region 接口
    public bool SetupSDK(string platform, string gameId, string wnsAppId, string appid, string openId, string token, bool isDebug)
    {
        try
        {
            // Credentials are stored before setup, so they stay set even if setup throws.
            m_platform = platform;
            m_openid = openId;
            m_token = token;
            m_appid = appid;
            m_wnsAppId = wnsAppId;

            QGameKit.CaptureType captureType = QGameKit.CaptureType.OutSide | QGameKit.CaptureType.Share;
            // isDebug selects the Idip environment, otherwise Release.
            QGameKit.Setup(gameId, wnsAppId, captureType, UserAccountDelegate, isDebug ? QGameKit.Environment.Idip : QGameKit.Environment.Release);
            QGameKit.SetLiveStatusDelegate(LiveStatusChangedDelegate);
            QGameKit.SetCommentReceiveDelegate(CommentReceiveDelegate);
            QGameKit.SetWebViewStatusChangedDelegate(WebViewStatusChangedDelegate);
            Debug.Log("QGameKit Version: " + QGameKit.GetVersionName());
            return true;
        }
        catch (Exception ex)
        {
            // Any exception in setup or callback registration is logged and reported as false
            // instead of propagating.
            Debug.Log("QGameKit Setup Failed: " + ex);
            return false;
        }
    }
    public static QGameKit.UserAccount UserAccountDelegate()
    {
        QGameKit.UserAccount account = new QGameKit.UserAccount();
        // Only the exact string "qq" maps to QQ; every other value, including null, maps to
        // Wechat.
        account.platform = (m_platform == "qq") ? QGameKit.LoginPlatform.QQ : QGameKit.LoginPlatform.Wechat;
        account.appId = m_appid;
        account.id = m_openid;
        account.token = m_token;
        return account;
    }

	public static void LiveStatusChangedDelegate (QGameKit.LiveStatus newState)
	{
		// The Lua call is queued onto the main thread through MainThreadTask rather than made
		// inside the SDK callback.
		MainThreadTask.RunAsync (()=>
			{
				LuaDLL.lua_getglobal(wLua.L.L, "LiveBroadcastStatusChanged");
				LuaDLL.lua_pushinteger(wLua.L.L, (int)newState);
				// The Lua function receives the status as its single integer argument, the same
				// numbering GetLiveBroadcastStatus returns.
				wLua.L.Call(1);
			});
	}

    public static void CommentReceiveDelegate(List<QGameKit.LiveComment> comments)
    {

        Debug.Log("comment size " + comments.Count);
        // An empty batch is logged but reaches no Lua code.
        if (comments.Count > 0)
        {
			MainThreadTask.RunAsync (()=>
			{
	            LuaDLL.lua_getglobal(wLua.L.L, "LiveBroadcastComments");
	            // The outer table becomes a 1-based array with one subtable per comment holding
	            // type, nick, content and timestamp.
	            LuaDLL.lua_newtable(wLua.L.L); // Create Lua table for event callback
	            for (int i = 0; i < comments.Count; i++)
	            {
	                QGameKit.LiveComment comment = comments[i];
	                LuaDLL.lua_newtable(wLua.L.L);
	                LuaDLL.lua_pushstring(wLua.L.L, "type"); // Push Type string
	                LuaDLL.lua_pushinteger(wLua.L.L, (int)comment.type); // Push Type instance
	                // The stack is function, array, entry, key, value, so index -3 is the entry
	                // table; rawset pops the key and value.
	                LuaDLL.lua_rawset(wLua.L.L, -3);
	                LuaDLL.lua_pushstring(wLua.L.L, "nick"); // Push Nick string
	                LuaDLL.lua_pushstring(wLua.L.L, comment.nick); // Push Nick instance
	                LuaDLL.lua_rawset(wLua.L.L, -3);
	                LuaDLL.lua_pushstring(wLua.L.L, "content"); // Push Content string
	                LuaDLL.lua_pushstring(wLua.L.L, comment.content); // Push Content instance
	                LuaDLL.lua_rawset(wLua.L.L, -3);
	                LuaDLL.lua_pushstring(wLua.L.L, "timestamp"); // Push Timestamp string
	                LuaDLL.lua_pushnumber(wLua.L.L, comment.timestamp); // Push Timestamp instance
	                LuaDLL.lua_rawset(wLua.L.L, -3);
	                // Stores the entry at array index i+1 and pops it, e.g. two comments fill
	                // indexes 1 and 2.
	                LuaDLL.lua_rawseti(wLua.L.L, -2, i + 1);
	            }
	            wLua.L.Call(1);
			});
        }
    }

	public void EnterLiveHall()
	{
		QGameKit.EnterLiveHallInGame();
	}

    public static void WebViewStatusChangedDelegate(QGameKit.WebViewStatus status)
    {
        // The UI camera is disabled while the web view is partial or full screen and enabled for
        // any other status.
        GUIRoot.GetUICamera().enabled = !(status == QGameKit.WebViewStatus.Partial || status == QGameKit.WebViewStatus.FullScreen);
    }
    
    public void OnApplicationQuit()
    {
        // Calls the SDK's destroy hook on quit; OnDestroy separately calls TearDown.
        QGameKit.DoOnDestroy();
    }
    
    public void DoOnPause()
    {
        QGameKit.DoOnPause();
    }
    
    public void DoOnResume()
    {
        QGameKit.DoOnResume();
    }

    public void EnterLiveHall2()
    {
        QGameKit.EnterLiveHall();
    }
    
    public void StopLiveBroadcast()
    {
        QGameKit.StopLiveBroadcast();
    }
    
    public void Reset()
    {
        QGameKit.Reset();
    }   

   

    
    public int GetLiveBroadcastStatus()
    {
        return (int)QGameKit.GetLiveBroadcastStatus();
    }
    
    public bool IsLiveBroadcastSupported()
    {
        return QGameKit.IsLiveBroadcastSupported();
    }
    
    public bool IsSupportCamera()
    {
        return QGameKit.IsSupportCamera();
    }
    
    public bool ShowCamera()
    {
        return QGameKit.ShowCamera();
    }
    
    public void HideCamera()
    {
        QGameKit.HideCamera();
    }
    
    public void TearDown()
    {
        QGameKit.TearDown();
    }    

    #endregion
    
}
