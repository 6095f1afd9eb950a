/*
 * Exposes a UIQGameKit component to Lua through C# callbacks that read arguments from the Lua
 * stack, call the matching UIQGameKit member and push any result back. Instance entries take the
 * object as argument 1 and raise a Lua error when it is not a UIQGameKit, while the delegate
 * entries call static UIQGameKit members instead. Register builds the method table, stores it as
 * the global mtUIQGameKit and adds a proxy mtpUIQGameKit whose __index points to it. SetMtLink
 * reads mtUIQGameKit, so it must run after Register; it chains that table under mtpMonoBehaviour
 * and publishes the global UIQGameKit.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

namespace LuaInterface
{
	public class LuaUIQGameKit
	{
		public LuaUIQGameKit() {
		}
		/// <summary>
		/// Refers to the same dictionary as LuaStatic.objs, keyed by a userdata address widened to
		/// long, so entries added elsewhere are visible to get_isnil.
		/// </summary>
		public static readonly Dictionary<long, object> objs = LuaStatic.objs;



		/// <summary>
		/// Each callback returns how many values it left on the Lua stack for the caller; here that
		/// is 1, the boolean result of SetupSDK.
		/// </summary>
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int SetupSDK (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			// Argument 1 must be a UIQGameKit. Otherwise an error with a traceback is raised;
			// lua_error marks the message, and returning it makes the function's Lua wrapper raise
			// it.
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			string platform = LuaDLL.lua_tostring (L,2);
			string gameId = LuaDLL.lua_tostring (L,3);
			string wnsAppId = LuaDLL.lua_tostring (L,4);
			string appid = LuaDLL.lua_tostring (L,5);
			string openId = LuaDLL.lua_tostring (L,6);
			string token = LuaDLL.lua_tostring (L,7);
			// lua_toboolean treats both nil and false as false, so a Lua call that leaves out
			// argument 8 sets up the SDK with isDebug false.
			bool isDebug = LuaDLL.lua_toboolean (L,8);
			bool ret = o.SetupSDK(platform,gameId,wnsAppId,appid,openId,token,isDebug);
			LuaDLL.lua_pushboolean (L,ret);
			return 1;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int UserAccountDelegate (IntPtr L)
		{
			// Static call: no object argument is read; the result is wrapped for Lua or pushed as
			// an empty object.
			QGameKit.UserAccount userAccount = UIQGameKit.UserAccountDelegate ();
			// The metatable name defaults to the runtime type name of the account, and a string
			// passed as argument 1 replaces it.
			string metatable = userAccount==null?string.Empty:userAccount.GetType().Name;
			if (LuaDLL.lua_isstring (L, 1)) {
				metatable=LuaDLL.lua_tostring (L, 1);
			}
			// A null account is still pushed, with an empty metatable name, so Lua always receives
			// exactly one value.
			if (userAccount == null) {
				LuaStatic.addGameObject2Lua(L,null,string.Empty);
			} else {
				LuaStatic.addGameObject2Lua(L,userAccount,metatable);
			}
			return 1;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int LiveStatusChangedDelegate (IntPtr L)
		{
			// The integer is cast straight to the enum with no range check, so any number passes
			// through.
			QGameKit.LiveStatus liveStatus=(QGameKit.LiveStatus)LuaDLL.lua_tointeger(L,1);
			UIQGameKit.LiveStatusChangedDelegate (liveStatus);
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int CommentReceiveDelegate (IntPtr L)
		{
			// Copies a Lua array of comment objects into a List before handing it to the static
			// UIQGameKit handler.
			List<QGameKit.LiveComment> tempList=new List<QGameKit.LiveComment> ();
			// lua_objlen gives the sequence length, so for a table {a, b, c} the loop reads t[1],
			// t[2] and t[3] in that order.
			int length = LuaDLL.lua_objlen(L,1);
			for (int i=0; i<length; i++) {
				QGameKit.LiveComment tempObj = null;
				LuaDLL.lua_pushinteger(L,i+1);
				// With the table as the only argument, pushing the key puts the table at -2, and
				// lua_gettable replaces the key with t[i+1].
				LuaDLL.lua_gettable(L,-2);
				// Nil slots become null entries, so list index i still matches Lua index i+1.
				if(!LuaDLL.lua_isnil(L,-1)){
					tempObj=(QGameKit.LiveComment)Funcs.GetObj(L,-1);
				}else{
					tempObj=null;
				}
				// Popping the fetched value returns the stack to its starting depth, which keeps
				// -2 pointing at the table on the next pass.
				LuaDLL.lua_pop(L,1);
				tempList.Add(tempObj);
			}
			UIQGameKit.CommentReceiveDelegate (tempList);
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int EnterLiveHall (IntPtr L)
		{
			// Same object guard as SetupSDK; success returns 0 because EnterLiveHall pushes
			// nothing back.
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.EnterLiveHall();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int WebViewStatusChangedDelegate (IntPtr L)
		{
			// Same as above: the Lua integer becomes a WebViewStatus unchecked.
			QGameKit.WebViewStatus webViewStatus=(QGameKit.WebViewStatus)LuaDLL.lua_tointeger(L,1);
			UIQGameKit.WebViewStatusChangedDelegate (webViewStatus);
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int OnApplicationQuit (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.OnApplicationQuit();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int DoOnPause (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.DoOnPause();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int DoOnResume (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.DoOnResume();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int EnterLiveHall2 (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.EnterLiveHall2();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int StopLiveBroadcast (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.StopLiveBroadcast();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int Reset (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.Reset();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int GetLiveBroadcastStatus (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			// The status is passed to Lua as a plain integer, with no enum name attached.
			int ret = o.GetLiveBroadcastStatus();
			LuaDLL.lua_pushinteger (L,ret);
			return 1;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int IsLiveBroadcastSupported (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			// Returns 1 because the boolean result is pushed for the Lua caller.
			bool ret = o.IsLiveBroadcastSupported();
			LuaDLL.lua_pushboolean (L,ret);
			return 1;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int IsSupportCamera (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			bool ret = o.IsSupportCamera();
			LuaDLL.lua_pushboolean (L,ret);
			return 1;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int ShowCamera (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			bool ret = o.ShowCamera();
			LuaDLL.lua_pushboolean (L,ret);
			return 1;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int HideCamera (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			// Unlike ShowCamera, HideCamera has no result, so nothing is pushed and 0 is returned.
			o.HideCamera();
			return 0;
		}
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int TearDown (IntPtr L)
		{
			UIQGameKit o = Funcs.GetObj(L, 1) as UIQGameKit;
			if(o==null){
				LuaStatic.traceback (L, "nullobj call");
				LuaDLL.lua_error (L);
				return 1;
			}
			o.TearDown();
			return 0;
		}
	
		[MonoPInvokeCallback(typeof(LuaCSFunction))]
		public static int get_isnil(IntPtr L){
			// Reads the raw userdata address at argument 1 and uses it as the key into objs.
			IntPtr p = LuaDLL.lua_touserdata(L,1);
			UIQGameKit o = null;
			object obj = null;
			// Pushes true when the address has no entry or the stored object is null, and false
			// only for a live UIQGameKit entry.
			if (objs.TryGetValue(p.ToInt64(),out obj)) {
				o=(UIQGameKit)obj;
				LuaDLL.lua_pushboolean(L,o==null);
			}else{
				LuaDLL.lua_pushboolean(L,true);
			}
			return 1;
		}
		
			public static void Register (IntPtr L)
			{
				// Builds the method table; each pushed function is stored with lua_setfield at -2,
				// which pops the function and leaves the table on top.
				LuaDLL.lua_newtable (L);

		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(SetupSDK));
		LuaDLL.lua_setfield(L,-2,"SetupSDK");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(UserAccountDelegate));
		LuaDLL.lua_setfield(L,-2,"UserAccountDelegate");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LiveStatusChangedDelegate));
		LuaDLL.lua_setfield(L,-2,"LiveStatusChangedDelegate");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(CommentReceiveDelegate));
		LuaDLL.lua_setfield(L,-2,"CommentReceiveDelegate");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(EnterLiveHall));
		LuaDLL.lua_setfield(L,-2,"EnterLiveHall");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(WebViewStatusChangedDelegate));
		LuaDLL.lua_setfield(L,-2,"WebViewStatusChangedDelegate");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(OnApplicationQuit));
		LuaDLL.lua_setfield(L,-2,"OnApplicationQuit");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(DoOnPause));
		LuaDLL.lua_setfield(L,-2,"DoOnPause");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(DoOnResume));
		LuaDLL.lua_setfield(L,-2,"DoOnResume");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(EnterLiveHall2));
		LuaDLL.lua_setfield(L,-2,"EnterLiveHall2");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(StopLiveBroadcast));
		LuaDLL.lua_setfield(L,-2,"StopLiveBroadcast");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(Reset));
		LuaDLL.lua_setfield(L,-2,"Reset");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(GetLiveBroadcastStatus));
		LuaDLL.lua_setfield(L,-2,"GetLiveBroadcastStatus");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(IsLiveBroadcastSupported));
		LuaDLL.lua_setfield(L,-2,"IsLiveBroadcastSupported");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(IsSupportCamera));
		LuaDLL.lua_setfield(L,-2,"IsSupportCamera");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(ShowCamera));
		LuaDLL.lua_setfield(L,-2,"ShowCamera");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(HideCamera));
		LuaDLL.lua_setfield(L,-2,"HideCamera");
		LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(TearDown));
		LuaDLL.lua_setfield(L,-2,"TearDown");
		
				LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(get_isnil));
				LuaDLL.lua_setfield(L,-2,"get_isnil");
				// unbind is handled by the shared LuaStatic.removeGameObjectFrameCache rather than
				// by a method of this class.
				LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaStatic.removeGameObjectFrameCache));
				LuaDLL.lua_setfield(L,-2,"unbind");

				// Copies the table first because lua_setglobal pops its value, and the original is
				// still needed as the __index target below.
				LuaDLL.lua_pushvalue(L, -1);
				LuaDLL.lua_setglobal(L, "mtUIQGameKit");
				
				
				// The proxy table gets __index set to the method table, so lookups through
				// mtpUIQGameKit fall through to these functions.
				LuaDLL.lua_newtable(L);
				LuaDLL.lua_pushvalue(L, -2);
				LuaDLL.lua_setfield(L, -2, "__index");
				LuaDLL.lua_setglobal(L, "mtpUIQGameKit");

				// Pops the method table, leaving the stack as it was before Register ran.
				LuaDLL.lua_pop(L,1);
			}	
		public static void SetMtLink (IntPtr L)
			{	
			// Both globals are read here, so Register for this class must have run first to create
			// mtUIQGameKit.
			LuaDLL.lua_getglobal(L, "mtUIQGameKit");
			LuaDLL.lua_getglobal(L, "mtpMonoBehaviour");

				// Sets mtpMonoBehaviour as the metatable of mtUIQGameKit and pops it, so names
				// missing from this table are looked up in the MonoBehaviour proxy.
				LuaDLL.lua_setmetatable(L, -2);
				// This table carries the class name and the __gc handler used for collected
				// objects, and becomes the global UIQGameKit.
				LuaDLL.lua_newtable(L);
				LuaDLL.lua_pushstring(L,"UIQGameKit");
				LuaDLL.lua_setfield(L,-2,"name");
				LuaDLL.lua_pushstdcallcfunction(L,new LuaCSFunction(LuaStatic.GameObjectGC));
				LuaDLL.lua_setfield(L,-2,"__gc");
				
				LuaDLL.lua_newtable(L);
				// The three copies taken at -4 are, in order, the method table, the name/__gc
				// table and the new empty table, passed to createcstable as its three arguments.
				LuaDLL.lua_getglobal(L,"createcstable");
				LuaDLL.lua_pushvalue(L,-4);
				LuaDLL.lua_pushvalue(L,-4);
				LuaDLL.lua_pushvalue(L,-4);
				// The call returns no results, so afterwards the stack holds the method table, the
				// name/__gc table and the empty table.
				LuaDLL.lua_pcall(L,3,0,0);
				// Makes the empty table the metatable of the name/__gc table; setglobal then
				// publishes that table, and the final pop removes mtUIQGameKit.
				LuaDLL.lua_setmetatable(L,-2);
				LuaDLL.lua_setglobal(L, "UIQGameKit");
				LuaDLL.lua_pop(L,1);
			}
	}
}
