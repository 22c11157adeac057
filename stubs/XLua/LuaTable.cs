// Stand-in for xLua's LuaTable: a Lua table held from C#, read and written through NLua.
namespace XLua
{
    public class LuaTable : LuaBase
    {
        internal LuaTable(NLua.LuaTable table) : base(table)
        {
        }

        private NLua.LuaTable Table
        {
            get { return (NLua.LuaTable)m_Ref; }
        }

        /// <summary>table[key], metamethods included; Lua tables and functions come as LuaTable/LuaFunction.</summary>
        public void Get<TKey, TValue>(TKey key, out TValue value)
        {
            value = (TValue)Wrap(Table[Unwrap(key)]);
        }

        /// <summary>Sets a dotted path such as "a.b.c" under this table; the tables on the way must exist.</summary>
        public void SetInPath<T>(string path, T val)
        {
            Table[path] = Unwrap(val);
        }
    }
}
