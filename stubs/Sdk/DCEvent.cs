// Stand-in for the DataEye analytics SDK's DCEvent: events are kept in a list and printed; no network.
using System;
using System.Collections.Generic;
using System.Linq;

public class DCEvent
{
    /// <summary>Every event sent: its id and its value (a string or a Dictionary of strings).</summary>
    public static List<KeyValuePair<string, object>> m_Events = new List<KeyValuePair<string, object>>();

    public static void onEvent(string eventId, string label)
    {
        Record(eventId, label, label);
    }

    public static void onEvent(string eventId, Dictionary<string, string> map)
    {
        Record(eventId, map, string.Join(", ", map.Select(pair => pair.Key + "=" + pair.Value)));
    }

    private static void Record(string eventId, object value, string text)
    {
        lock (m_Events)
        {
            m_Events.Add(new KeyValuePair<string, object>(eventId, value));
        }
        Console.WriteLine("DCEvent " + eventId + ": " + text);
    }
}
