// Stand-in for the DataEye analytics SDK's DCAgent: keeps the app and channel it was started with; no network.
using System;

public class DCAgent
{
    private static DCAgent m_Instance = new DCAgent();

    public string m_AppId;
    public string m_ChannelId;

    public static DCAgent getInstance()
    {
        return m_Instance;
    }

    /// <summary>A later call replaces the app and channel.</summary>
    public void initWithAppIdAndChannelId(string appId, string channelId)
    {
        m_AppId = appId;
        m_ChannelId = channelId;
        Console.WriteLine("DCAgent init: " + appId + ", " + channelId);
    }
}
