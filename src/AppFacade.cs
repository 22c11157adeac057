using PureMVC.Patterns;

/// <summary>
/// The game's PureMVC facade (commands and notifications) and the owner of its Lua engine. Init
/// makes a new one each time the start scene starts; callers spell the accessor both ways.
/// </summary>
public class AppFacade : Facade
{
    static AppFacade m_Instance;

    public LuaEngine m_LuaEngine = new LuaEngine();

    public static AppFacade instance
    {
        get { return m_Instance; }
    }

    public static AppFacade Instance
    {
        get { return m_Instance; }
    }

    public static void Init()
    {
        m_Instance = new AppFacade();
    }

    /// <summary>
    /// Runs before START_UP is sent: scripts are looked for under StartUpCommand.luaDir, the folder
    /// that StartUpCommand's LuaLoader maps to Resources/Lua.
    /// </summary>
    public void StartUp()
    {
        m_LuaEngine.AddSearchPath(StartUpCommand.luaDir);
    }
}
