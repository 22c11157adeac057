/*
 * Wraps xLua function and table objects in adapter objects, and unwraps adapters back by reading
 * their stored field. Any other object passes through unchanged in both directions.
 */
using XLua;

public static class AdapterHelper
{
    public static object Wrap(object obj)
    {
        if (obj is LuaFunction)
        {
            return new LuaFunctionAdapter(obj as LuaFunction);
        }
        else if (obj is LuaTable)
        {
            return new LuaTableAdapter(obj as LuaTable);
        }
        return obj;
    }

    public static object UnWrap(object obj)
    {
        if (obj is LuaFunctionAdapter)
        {
            return (obj as LuaFunctionAdapter).m_pFunction;
        }
        else if (obj is LuaTableAdapter)
        {
            return (obj as LuaTableAdapter).m_pTable;
        }
        return obj;
    }
}
