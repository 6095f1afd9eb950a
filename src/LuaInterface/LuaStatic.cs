using System;
using System.Collections.Generic;

namespace LuaInterface
{
    /// <summary>
    /// The C# objects that Lua holds, each behind a userdata and keyed by that userdata's address.
    /// </summary>
    public static class LuaStatic
    {
        public static readonly Dictionary<long, object> objs = new Dictionary<long, object>();

        /// <summary>
        /// Pushes obj as a new userdata whose metatable is the global table named metatable, or nil
        /// for null.
        /// </summary>
        public static void addGameObject2Lua(IntPtr L, object obj, string metatable)
        {
            if (obj == null)
            {
                LuaDLL.lua_pushnil(L);
                return;
            }
            IntPtr p = LuaDLL.lua_newuserdata(L, 1);
            objs[p.ToInt64()] = obj;
            LuaDLL.lua_getglobal(L, metatable);
            LuaDLL.lua_setmetatable(L, -2);
        }

        /// <summary>
        /// Pushes msg followed by the traceback of the Lua stack.
        /// </summary>
        public static void traceback(IntPtr L, string msg)
        {
            LuaDLL.lua_getglobal(L, "debug");
            LuaDLL.lua_getfield(L, -1, "traceback");
            LuaDLL.lua_remove(L, -2);
            LuaDLL.lua_pushstring(L, msg);
            LuaDLL.lua_pcall(L, 1, 1, 0);
        }

        /// <summary>
        /// Forgets the object behind the userdata in argument 1 (a binding's unbind).
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int removeGameObjectFrameCache(IntPtr L)
        {
            objs.Remove(LuaDLL.lua_touserdata(L, 1).ToInt64());
            return 0;
        }

        /// <summary>
        /// __gc of a binding's userdata: a collected userdata no longer holds its object.
        /// </summary>
        [MonoPInvokeCallback(typeof(LuaCSFunction))]
        public static int GameObjectGC(IntPtr L)
        {
            return removeGameObjectFrameCache(L);
        }
    }

    public static class Funcs
    {
        /// <summary>
        /// The object behind the userdata at idx; null for anything else.
        /// </summary>
        public static object GetObj(IntPtr L, int idx)
        {
            object obj;
            LuaStatic.objs.TryGetValue(LuaDLL.lua_touserdata(L, idx).ToInt64(), out obj);
            return obj;
        }
    }
}
