using System;
using System.Collections.Generic;

/// <summary>
/// The game's Lua engine: one Lua state behind ILuaEnv, ticked every frame, with its scripts found
/// through the loaders and search paths given here, and Lua globals called from C#.
/// </summary>
public class LuaEngine
{
    ILuaEnv m_LuaEnv;
    // Handed to the env once; the env keeps the list itself, so paths added later still count.
    List<string> m_SearchPaths = new List<string>();

    public void Init(ILuaEnv env)
    {
        m_LuaEnv = env;
        m_LuaEnv.SetSearchPath(m_SearchPaths);
    }

    public void Update()
    {
        m_LuaEnv.Tick();
    }

    /// <summary>
    /// A loader is asked for "searchPath/fileName" under each search path in turn.
    /// </summary>
    public void AddSearchPath(string path)
    {
        m_SearchPaths.Add(path);
    }

    public void AddLoader(Func<string, byte[]> loader)
    {
        m_LuaEnv.AddLoader(loader);
    }

    /// <summary>
    /// Runs the script that the loaders find under the search paths; none found runs nothing.
    /// </summary>
    public void DoFile(string fileName)
    {
        m_LuaEnv.DoFile(fileName);
    }

    /// <summary>
    /// Calls the Lua global function of that name and returns its results. A name with no global
    /// behind it gives null, so a script loaded later can still define it; an error inside the
    /// function, or a global that is not a function, throws to the caller.
    /// </summary>
    public object[] CallGlobleFunc(string name, params object[] args)
    {
        ILuaFunction func = m_LuaEnv.GetGlobal().Get<ILuaFunction>(name);
        if (func == null)
        {
            return null;
        }
        try
        {
            return func.Call(args);
        }
        finally
        {
            func.Dispose();
        }
    }
}
