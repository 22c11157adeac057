using UnityEngine;

/// <summary>
/// The game's log entry point; it writes to Unity's log.
/// </summary>
public static class Debugger
{
    public static void Log(string msg)
    {
        Debug.Log(msg);
    }
}
