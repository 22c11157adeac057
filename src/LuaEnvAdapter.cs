/*
 * Exposes an XLua LuaEnv through the ILuaEnv interface and wraps the values it hands out with
 * AdapterHelper. Scripts are loaded through loaders registered by AddLoader, and each loader tries
 * every search path in turn. SetSearchPath may be called before or after AddLoader, because the
 * list is read only when a file is loaded.
 */
using System;
using System.Collections.Generic;
using XLua;

public class LuaEnvAdapter : ILuaEnv
{
    LuaEnv m_LuaState;

    public LuaEnvAdapter(LuaEnv env)
    {
        m_LuaState = env;
    }

    public ILuaTable GetGlobal()
    {
        return (ILuaTable)AdapterHelper.Wrap(m_LuaState.Global);
    }

    protected List<string> searchPaths = new List<string>();

    public void SetSearchPath(List<string> path)
    {
        searchPaths = path;
    }

    public void Dispose()
    {
        m_LuaState.Dispose();
    }

    public object[] DoString(string chunk, string chunkName)
    {
        return m_LuaState.DoString(chunk, chunkName, null);
    }

    public void Tick()
    {
        m_LuaState.Tick();
    }

    public void GC()
    {
        m_LuaState.GC();
    }

    byte[] FindFile(string fileName, Func<string, byte[]> loader)
    {
        if (fileName == string.Empty)
        {
            return null;
        }
        string realFileName = null;
        // Paths are tried in list order and the first non-null read wins. With paths a and b, file
        // x.lua tries a/x.lua and then b/x.lua. If there are no paths, or no path finds the file,
        // the result is null.
        for (int i = 0; i < searchPaths.Count; i++)
        {
            realFileName = searchPaths[i] + "/" + fileName;
            byte[] value = loader(realFileName);
            if (value != null)
            {
                return value;
            }
        }

        return null;
    }

    public void AddLoader(Func<string, byte[]> loader)
    {
        m_LuaState.AddLoader((ref string filepath) => { return this.FindFile(filepath, loader); });
    }

    public void DoFile(string fileName)
    {
        var iter = m_LuaState.customLoaders.GetEnumerator();
        // As with require, the first loader that finds the file runs it; no hit runs nothing.
        while (iter.MoveNext())
        {
            // Each loader gets a fresh copy of the name, because loaders take it by ref and may
            // change it.
            string chunkName = fileName;
            byte[] luaBinary = iter.Current(ref chunkName);
            if (luaBinary != null)
            {
                m_LuaState.DoString(luaBinary, fileName, null);
                break;
            }
        }
    }

    public int GetTop()
    {
        return LuaDLL.Lua.lua_gettop(m_LuaState.L);
    }
}
