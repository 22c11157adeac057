using PureMVC.Patterns;

/// <summary>
/// A mediator for Lua scripts to make and register (listed in MyLuaGenConfig for Lua access).
/// </summary>
public class LuaMediator : Mediator
{
}
