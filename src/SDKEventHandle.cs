using UnityEngine;

/// <summary>
/// Receives the SDK's events; LuaGameMain adds it when the SDK flag is set, and nothing in the
/// game calls it.
/// </summary>
public class SDKEventHandle : MonoBehaviour
{
}
