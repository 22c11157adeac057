/// <summary>
/// A Lua table; LuaTableAdapter puts xLua's LuaTable behind it.
/// </summary>
public interface ILuaTable
{
    TValue Get<TValue>(string key);
    void SetInPath<T>(string path, T val);
    void Dispose();
}
