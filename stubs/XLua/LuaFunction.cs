// Stand-in for xLua's LuaFunction: a Lua function called from C# through NLua.
namespace XLua
{
    public class LuaFunction : LuaBase
    {
        internal LuaFunction(NLua.LuaFunction function) : base(function)
        {
        }

        /// <summary>Calls the function; returns its results, Lua tables and functions as LuaTable/LuaFunction.</summary>
        public object[] Call(params object[] args)
        {
            return Wrap(((NLua.LuaFunction)m_Ref).Call(System.Array.ConvertAll(args, Unwrap)));
        }
    }
}
