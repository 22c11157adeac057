/*
 * Reads XLua table entries with the key unwrapped and the value wrapped by AdapterHelper, then
 * cast to the requested type.
 */
using XLua;

public class LuaTableAdapter : ILuaTable
{
    public LuaTable m_pTable;
    public LuaTableAdapter(LuaTable tbl)
    {
        m_pTable = tbl;
    }
    
    object Get(object key)
    {
        object val;
        m_pTable.Get(AdapterHelper.UnWrap(key), out val);
        return AdapterHelper.Wrap(val);
    }

    public TValue Get<TValue>(string key)
    {
        // If the value has a different type, the cast throws.
        return (TValue)Get(key);
    }

    public void SetInPath<T>(string path, T val)
    {
        m_pTable.SetInPath(path, val);
    }

    public void Dispose()
    {
        m_pTable.Dispose();
    }
}
