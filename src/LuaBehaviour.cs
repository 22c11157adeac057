using UnityEngine;

/// <summary>
/// A MonoBehaviour that Lua scripts may add to objects (listed in MyLuaGenConfig for Lua access).
/// </summary>
public class LuaBehaviour : MonoBehaviour
{
}
