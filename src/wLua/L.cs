using System;
using LuaInterface;
using UnityEngine;

namespace wLua
{
    /// <summary>
    /// The program's one Lua state. L inherits it so that wLua.L.L names the state, since C# forbids
    /// a member named as its own class.
    /// </summary>
    public class LuaState
    {
        public static IntPtr L;

        /// <summary>
        /// Opens the state with Lua's standard libraries and registers the bindings; once open, it
        /// stays the same state.
        /// </summary>
        public static void Start()
        {
            if (L != IntPtr.Zero)
                return;
            L = LuaDLL.luaL_newstate();
            LuaDLL.luaL_openlibs(L);
            // SetMtLink's class table: its userdata (kit:X()) and the table itself (UIQGameKit.X) both
            // find the functions of mt.
            LuaDLL.luaL_dostring(L, "function createcstable(mt, cls, meta) cls.__index = mt meta.__index = mt end");
            LuaUIQGameKit.Register(L);
            LuaUIQGameKit.SetMtLink(L);
        }

        /// <summary>
        /// Calls the function below the nArgs arguments on the stack in protected mode; an error is
        /// logged with its traceback. The function and its arguments are gone afterwards.
        /// </summary>
        public static void Call(int nArgs)
        {
            int func = LuaDLL.lua_gettop(L) - nArgs;
            LuaDLL.lua_getglobal(L, "debug");
            LuaDLL.lua_getfield(L, -1, "traceback");
            LuaDLL.lua_remove(L, -2);
            LuaDLL.lua_insert(L, func);
            if (LuaDLL.lua_pcall(L, nArgs, 0, func) != 0)
                Debug.LogError(LuaDLL.lua_tostring(L, -1));
            LuaDLL.lua_settop(L, func - 1);
        }
    }

    public class L : LuaState
    {
    }
}
