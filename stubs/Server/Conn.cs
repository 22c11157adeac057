// Stand-in for the game's servers: one client connection, framed as the client frames it
// (MsgHandler): [UInt16 length][Int32 message id][body], little-endian.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;

public class Conn
{
    public TcpClient m_Client;
    public int m_nRoleId;
    public object m_Tag;
    private readonly object m_SendLock = new object();

    public Conn(TcpClient client)
    {
        m_Client = client;
        m_Client.NoDelay = true;
    }

    public void Send(int msgId, byte[] body)
    {
        body = body ?? new byte[0];
        byte[] packet = new byte[6 + body.Length];
        BitConverter.GetBytes((ushort)(4 + body.Length)).CopyTo(packet, 0);
        BitConverter.GetBytes(msgId).CopyTo(packet, 2);
        body.CopyTo(packet, 6);
        try
        {
            lock (m_SendLock)
            {
                m_Client.GetStream().Write(packet, 0, packet.Length);
            }
        }
        catch (Exception) { }
    }

    /// <summary>Reads packets until the client goes, handing each (id, body) on.</summary>
    public void Run(Action<Conn, int, byte[]> onPacket, Action<Conn> onClose)
    {
        new Thread(() =>
        {
            try
            {
                Stream stream = m_Client.GetStream();
                byte[] head = new byte[2];
                while (ReadAll(stream, head))
                {
                    byte[] packet = new byte[BitConverter.ToUInt16(head, 0)];
                    if (!ReadAll(stream, packet))
                        break;
                    byte[] body = new byte[packet.Length - 4];
                    Array.Copy(packet, 4, body, 0, body.Length);
                    onPacket(this, BitConverter.ToInt32(packet, 0), body);
                }
            }
            catch (Exception e)
            {
                Console.WriteLine("[server] connection ended: " + e.Message);
            }
            m_Client.Close();
            onClose(this);
        }) { IsBackground = true }.Start();
    }

    static bool ReadAll(Stream stream, byte[] buff)
    {
        for (int n = 0, r; n < buff.Length; n += r)
        {
            if ((r = stream.Read(buff, n, buff.Length - n)) <= 0)
                return false;
        }
        return true;
    }
}
