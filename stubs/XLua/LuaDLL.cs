// Stand-in for xLua's LuaDLL.Lua: the raw Lua C API calls the game makes, here through KeraLua.
namespace XLua
{
    public static class LuaDLL
    {
        public static class Lua
        {
            public static int lua_gettop(System.IntPtr L)
            {
                return KeraLua.Lua.FromIntPtr(L).GetTop();
            }
        }
    }
}
