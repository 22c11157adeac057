// Stand-in for xLua's LuaEnv: one Lua state, here an NLua interpreter (real Lua 5.4 through KeraLua).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace XLua
{
    public class LuaEnv : IDisposable
    {
        public delegate byte[] CustomLoader(ref string filepath);

        private NLua.Lua m_Lua = new NLua.Lua();

        /// <summary>Loaders asked, in order, by Lua's require (and read by the game's DoFile).</summary>
        public List<CustomLoader> customLoaders = new List<CustomLoader>();

        public LuaTable Global { get; private set; }

        /// <summary>The native lua_State.</summary>
        public IntPtr L { get { return m_Lua.State.Handle; } }

        public LuaEnv()
        {
            Global = new LuaTable(m_Lua.GetTable("_G"));
            // As in xLua, require asks the custom loaders right after package.preload.
            m_Lua.RegisterFunction("xlua_searcher", this, typeof(LuaEnv).GetMethod("SearchCustomLoaders", BindingFlags.NonPublic | BindingFlags.Instance));
            m_Lua.DoString("table.insert(package.searchers, 2, xlua_searcher) xlua_searcher = nil");
        }

        /// <summary>
        /// A require searcher: the first loader that returns bytes gives the module's chunk, named
        /// "@" + the path the loader set; none gives the message Lua adds to its "not found" error.
        /// </summary>
        private object SearchCustomLoaders(string moduleName)
        {
            foreach (CustomLoader loader in customLoaders)
            {
                string filepath = moduleName;
                byte[] bytes = loader(ref filepath);
                if (bytes != null)
                {
                    return m_Lua.LoadString(bytes, "@" + filepath);
                }
            }
            return "no such file '" + moduleName + "' in CustomLoaders!";
        }

        public void AddLoader(CustomLoader loader)
        {
            customLoaders.Add(loader);
        }

        public object[] DoString(string chunk, string chunkName = "chunk", LuaTable env = null)
        {
            return Run(m_Lua.LoadString(chunk, chunkName), env);
        }

        public object[] DoString(byte[] chunk, string chunkName = "chunk", LuaTable env = null)
        {
            return Run(m_Lua.LoadString(chunk, chunkName), env);
        }

        /// <summary>Runs a loaded chunk; a given env becomes its _ENV (its globals).</summary>
        private object[] Run(NLua.LuaFunction chunk, LuaTable env)
        {
            using (chunk)
            {
                if (env != null)
                {
                    m_Lua.GetFunction("debug.setupvalue").Call(chunk, 1, env.m_Ref);
                }
                return LuaBase.Wrap(chunk.Call());
            }
        }

        /// <summary>Per-frame housekeeping: one incremental step of Lua's garbage collector.</summary>
        public void Tick()
        {
            m_Lua.State.GarbageCollector(KeraLua.LuaGC.Step, 0);
        }

        /// <summary>A full Lua garbage collection.</summary>
        public void GC()
        {
            m_Lua.State.GarbageCollector(KeraLua.LuaGC.Collect, 0);
        }

        public void Dispose()
        {
            Global.Dispose();
            m_Lua.Dispose();
        }
    }
}
