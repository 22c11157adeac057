// Stand-in for UnityGuiConsole, the third-party on-screen console: while enabled it keeps the log lines.
using System.Collections.Generic;
using UnityEngine;

public class UnityGuiConsole : MonoBehaviour
{
    /// <summary>The lines logged while the console is enabled: the type, then the message.</summary>
    public List<string> m_Lines = new List<string>();

    void OnEnable()
    {
        Debug.LogMessage += OnLog;
    }

    void OnDisable()
    {
        Debug.LogMessage -= OnLog;
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Logs also come from the network threads.
        lock (m_Lines)
        {
            m_Lines.Add(type + ": " + condition);
        }
    }
}
