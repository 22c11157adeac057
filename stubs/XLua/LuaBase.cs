// Stand-in for xLua's LuaBase: a Lua value held from C#, here an NLua reference.
using System;

namespace XLua
{
    public abstract class LuaBase : IDisposable
    {
        internal readonly NLua.LuaBase m_Ref;

        internal LuaBase(NLua.LuaBase reference)
        {
            m_Ref = reference;
        }

        public void Dispose()
        {
            m_Ref.Dispose();
        }

        /// <summary>NLua's tables and functions handed to the game become xLua's.</summary>
        internal static object Wrap(object value)
        {
            if (value is NLua.LuaTable)
            {
                return new LuaTable((NLua.LuaTable)value);
            }
            if (value is NLua.LuaFunction)
            {
                return new LuaFunction((NLua.LuaFunction)value);
            }
            return value;
        }

        internal static object[] Wrap(object[] values)
        {
            return values == null ? null : Array.ConvertAll(values, Wrap);
        }

        /// <summary>xLua's tables and functions handed to Lua go back as NLua's.</summary>
        internal static object Unwrap(object value)
        {
            return value is LuaBase ? ((LuaBase)value).m_Ref : value;
        }
    }
}
