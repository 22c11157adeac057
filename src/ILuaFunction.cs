/// <summary>
/// A Lua function; LuaFunctionAdapter puts xLua's LuaFunction behind it.
/// </summary>
public interface ILuaFunction
{
    object[] Call(params object[] args);
    void Dispose();
}
