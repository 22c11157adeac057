// Stand-in for the game's servers: the main server, the battle server and the web server, on
// 127.0.0.1 at the ports of the game's settings (Resources/Config/game/config_publish.json); the
// battle server also on the test servers' port, at each address of config_testserver.json.
// `--battle-down` lists a battle server that nobody answers on; `--version N` makes the web server
// offer the update to a game older than N.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text.Json;
using System.Threading;

public static class Program
{
    public static void Main(string[] args)
    {
        ServerHost host = ServerHost.Start(AppContext.BaseDirectory, Array.IndexOf(args, "--battle-down") >= 0);
        int version = Array.IndexOf(args, "--version");
        if (version >= 0)
            host.m_Web.m_nVersion = int.Parse(args[version + 1]);
        Console.WriteLine("[server] main :" + host.m_nMainPort + ", battle :" + host.m_nBattlePort + ", web " + host.m_sWebUrl);
        Thread.Sleep(Timeout.Infinite);
    }
}

/// <summary>The three servers together, as the player stand-in and the tests start them.</summary>
public class ServerHost
{
    public const int TEST_BATTLE_PORT = 9806;
    public int m_nMainPort;
    public int m_nBattlePort;
    public string m_sWebUrl;
    public MainServer m_Main;
    public BattleServer m_Battle;
    public WebServer m_Web;

    public static ServerHost Start(string baseDir, bool battleDown)
    {
        JsonElement settings = JsonDocument.Parse(File.ReadAllText(Path.Combine(baseDir, "Resources/Config/game/config_publish.json"))).RootElement;
        ServerHost host = new ServerHost();
        host.m_nMainPort = settings.GetProperty("commonServerPort").GetInt32();
        host.m_nBattlePort = host.m_nMainPort + 1;
        host.m_sWebUrl = settings.GetProperty("serverUrl").GetString();
        host.m_Web = new WebServer(host.m_sWebUrl);
        host.m_Battle = new BattleServer();
        if (!battleDown)
            host.Listen(host.m_nBattlePort, host.m_Battle.Accept);
        // A test build's server picker (UIIPSelector) offers battle servers on this port at these addresses: each is this one.
        foreach (JsonProperty ip in JsonDocument.Parse(File.ReadAllText(Path.Combine(baseDir, "Resources/Config/game/config_testserver.json"))).RootElement.EnumerateObject())
            host.Listen(TEST_BATTLE_PORT, host.m_Battle.Accept, IPAddress.Parse(ip.Value.GetString()));
        host.m_Main = new MainServer(host.m_nBattlePort);
        host.m_Battle.m_Main = host.m_Main;
        host.Listen(host.m_nMainPort, host.m_Main.Accept);
        return host;
    }

    private readonly List<TcpListener> m_Listeners = new List<TcpListener>();

    void Listen(int port, Action<Conn> accept, IPAddress address = null)
    {
        TcpListener listener = new TcpListener(address ?? IPAddress.Loopback, port);
        listener.Start();
        m_Listeners.Add(listener);
        new Thread(() =>
        {
            try
            {
                while (true)
                    accept(new Conn(listener.AcceptTcpClient()));
            }
            catch (SocketException) { }
        }) { IsBackground = true }.Start();
    }

    /// <summary>Stops taking connections, so another host can take the ports.</summary>
    public void Stop()
    {
        m_Listeners.ForEach(l => l.Stop());
        m_Web.Stop();
    }
}
