// Stand-in for the game's main server: the battle-server list on connect (message 180), a game known
// from connect as the guest account of the GUID it holds (0: the login screen is lost), and the
// handlers of each part of the game (each part in its own MainServer.*.cs file, joined in through
// its Init method).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

public partial class MainServer
{
    private readonly int m_nBattlePort;
    /// <summary>Every handler runs under this lock.</summary>
    public readonly object m_Lock = new object();
    private readonly Dictionary<int, Action<Conn, byte[]>> m_Handlers = new Dictionary<int, Action<Conn, byte[]>>();

    public MainServer(int battlePort)
    {
        m_nBattlePort = battlePort;
        InitLobby();
        InitRound();
    }

    partial void InitLobby();
    partial void InitRound();

    public void Accept(Conn conn)
    {
        lock (m_Lock)
            LobbyPlayerOf(conn, 0);
        conn.Run(OnPacket, c => { });
        conn.Send(180, ServerList());
    }

    /// <summary>Message 180: an Int16 count, then a 16-byte ASCII IP, an Int16 port and an 80-byte key each.</summary>
    byte[] ServerList()
    {
        MemoryStream stream = new MemoryStream();
        BinaryWriter writer = new BinaryWriter(stream);
        writer.Write((short)1);
        byte[] ip = new byte[16];
        Encoding.ASCII.GetBytes("127.0.0.1").CopyTo(ip, 0);
        writer.Write(ip);
        writer.Write((short)m_nBattlePort);
        writer.Write(new byte[80]);
        return stream.ToArray();
    }

    void OnPacket(Conn conn, int msgId, byte[] body)
    {
        lock (m_Lock)
        {
            if (m_Handlers.TryGetValue(msgId, out Action<Conn, byte[]> handler))
                handler(conn, body);
            else
                Console.WriteLine("[main] message " + msgId + " (" + body.Length + " bytes)");
        }
    }
}
