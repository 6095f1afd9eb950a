using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace LuaInterface
{
    /// <summary>
    /// A C# function that Lua calls: it reads its arguments from the stack of L and returns how many
    /// results it pushed.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate int LuaCSFunction(IntPtr L);

    /// <summary>
    /// Marks a method that native code calls back; ahead-of-time runtimes look for it.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method)]
    public class MonoPInvokeCallbackAttribute : Attribute
    {
        public MonoPInvokeCallbackAttribute(Type type)
        {
        }
    }

    /// <summary>
    /// The C API of Lua 5.1 (Debian's liblua5.1-0), with the macros of lua.h and lauxlib.h written
    /// out as there.
    /// </summary>
    public static class LuaDLL
    {
        const string LUADLL = "liblua5.1.so.0";
        public const int LUA_REGISTRYINDEX = -10000;
        public const int LUA_GLOBALSINDEX = -10002;
        public const int LUA_TNIL = 0;
        public const int LUA_MULTRET = -1;

        // Every function handed to Lua, so that the garbage collector never frees one under Lua.
        static readonly List<LuaCSFunction> s_functions = new List<LuaCSFunction>();

        // Lua's own longjmp must not cross C# frames, so each C# function runs inside a Lua closure
        // that raises, once the function has returned, the error that lua_error marked.
        const string WrapChunk = @"
local getmetatable, error, marker = getmetatable, error, {}
local function raise(...)
    local first = ...
    if getmetatable(first) == marker then error(first[1], 0) end
    return ...
end
return function(f) return function(...) return raise(f(...)) end end, marker";

        [DllImport(LUADLL)] public static extern IntPtr luaL_newstate();
        [DllImport(LUADLL)] public static extern void luaL_openlibs(IntPtr L);
        [DllImport(LUADLL)] public static extern int luaL_loadstring(IntPtr L, string chunk);
        [DllImport(LUADLL)] public static extern int luaL_loadfile(IntPtr L, string filename);
        [DllImport(LUADLL)] public static extern int lua_gettop(IntPtr L);
        [DllImport(LUADLL)] public static extern void lua_settop(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern void lua_pushvalue(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern void lua_insert(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern void lua_remove(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern int lua_type(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern bool lua_isstring(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern bool lua_toboolean(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern long lua_tointeger(IntPtr L, int idx);
        [DllImport(LUADLL)] static extern IntPtr lua_tolstring(IntPtr L, int idx, IntPtr len);
        [DllImport(LUADLL)] public static extern int lua_objlen(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern IntPtr lua_touserdata(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern void lua_pushnil(IntPtr L);
        [DllImport(LUADLL)] public static extern void lua_pushnumber(IntPtr L, double n);
        [DllImport(LUADLL)] public static extern void lua_pushinteger(IntPtr L, long n);
        [DllImport(LUADLL)] public static extern void lua_pushstring(IntPtr L, string s);
        [DllImport(LUADLL)] public static extern void lua_pushboolean(IntPtr L, bool b);
        [DllImport(LUADLL)] static extern void lua_pushcclosure(IntPtr L, LuaCSFunction fn, int n);
        [DllImport(LUADLL)] public static extern void lua_gettable(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern void lua_getfield(IntPtr L, int idx, string k);
        [DllImport(LUADLL)] public static extern void lua_createtable(IntPtr L, int narr, int nrec);
        [DllImport(LUADLL)] public static extern IntPtr lua_newuserdata(IntPtr L, nuint size);
        [DllImport(LUADLL)] public static extern void lua_setfield(IntPtr L, int idx, string k);
        [DllImport(LUADLL)] public static extern void lua_rawset(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern void lua_rawseti(IntPtr L, int idx, int n);
        [DllImport(LUADLL)] public static extern int lua_setmetatable(IntPtr L, int idx);
        [DllImport(LUADLL)] public static extern void lua_call(IntPtr L, int nargs, int nresults);
        [DllImport(LUADLL)] public static extern int lua_pcall(IntPtr L, int nargs, int nresults, int errfunc);

        public static void lua_pop(IntPtr L, int n)
        {
            lua_settop(L, -n - 1);
        }

        public static void lua_newtable(IntPtr L)
        {
            lua_createtable(L, 0, 0);
        }

        public static void lua_getglobal(IntPtr L, string name)
        {
            lua_getfield(L, LUA_GLOBALSINDEX, name);
        }

        public static void lua_setglobal(IntPtr L, string name)
        {
            lua_setfield(L, LUA_GLOBALSINDEX, name);
        }

        public static bool lua_isnil(IntPtr L, int idx)
        {
            return lua_type(L, idx) == LUA_TNIL;
        }

        public static string lua_tostring(IntPtr L, int idx)
        {
            return Marshal.PtrToStringUTF8(lua_tolstring(L, idx, IntPtr.Zero));
        }

        public static int luaL_dostring(IntPtr L, string chunk)
        {
            int status = luaL_loadstring(L, chunk);
            return status != 0 ? status : lua_pcall(L, 0, LUA_MULTRET, 0);
        }

        /// <summary>
        /// Pushes function as a Lua function, wrapped so that lua_error works from it.
        /// </summary>
        public static void lua_pushstdcallcfunction(IntPtr L, LuaCSFunction function)
        {
            s_functions.Add(function);
            lua_getfield(L, LUA_REGISTRYINDEX, "LuaDLL.wrap");
            if (lua_isnil(L, -1))
            {
                lua_pop(L, 1);
                luaL_loadstring(L, WrapChunk);
                lua_call(L, 0, 2);
                lua_setfield(L, LUA_REGISTRYINDEX, "LuaDLL.error");
                lua_pushvalue(L, -1);
                lua_setfield(L, LUA_REGISTRYINDEX, "LuaDLL.wrap");
            }
            lua_pushcclosure(L, function, 0);
            lua_call(L, 1, 1);
        }

        /// <summary>
        /// Marks the value on the top of the stack as an error; the C# function then returns it, and
        /// its Lua wrapper raises it as lua.h's lua_error would.
        /// </summary>
        public static void lua_error(IntPtr L)
        {
            lua_createtable(L, 1, 0);
            lua_insert(L, -2);
            lua_rawseti(L, -2, 1);
            lua_getfield(L, LUA_REGISTRYINDEX, "LuaDLL.error");
            lua_setmetatable(L, -2);
        }
    }
}
