using System;
using System.Collections.Generic;

/// <summary>
/// A Lua state as LuaEngine uses it; LuaEnvAdapter puts xLua's LuaEnv behind it.
/// </summary>
public interface ILuaEnv
{
    ILuaTable GetGlobal();
    void SetSearchPath(List<string> path);
    void Dispose();
    object[] DoString(string chunk, string chunkName);
    void Tick();
    void GC();
    void AddLoader(Func<string, byte[]> loader);
    void DoFile(string fileName);
    int GetTop();
}
