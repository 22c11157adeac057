using UnityEngine;

/// <summary>
/// The notification component that LuaGameMain puts on the game root; nothing in the game calls it.
/// </summary>
public class MyNotifycation : MonoBehaviour
{
}
