// Packet layout, the same both ways (the server stand-in must use it too):
//   [UInt16 length][Int32 message id][body]
// The 2-byte length (AsyncSocketClient's own header, little-endian on the machines used) counts
// the id and the body, not itself. The id is 4 bytes little-endian, as DataBuffer writes it; the
// body is the message bytes as given to SendMsg and may be empty. For example message 177 with no
// body goes out as 04 00 B1 00 00 00.
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using UnityEngine;

/// <summary>
/// One server connection: sends messages under their id and, on the main thread in Update, hands
/// each received message to the handler registered for its id.
/// </summary>
public class MsgHandler
{
    public delegate void HandleFuncDelegate(Int32 msgId, byte[] msgData);

    private AsyncSocketClient m_Socket = new AsyncSocketClient();
    private Dictionary<int, HandleFuncDelegate> m_Handlers = new Dictionary<int, HandleFuncDelegate>();

    /// <summary>
    /// Connects to a host name or address and returns the IPv4 address used. With a callback the
    /// connect runs in the background and the callback gets its result; without one it blocks.
    /// </summary>
    public string ConnectServer(string strHost, int nPort, EventHandler<SocketAsyncEventArgs> onConnected)
    {
        IPAddress address = Array.Find(Dns.GetHostAddresses(strHost),
            a => a.AddressFamily == AddressFamily.InterNetwork);
        string strIp = address.ToString();
        // A new client for each connection, so callbacks still pending on a closed one cannot
        // touch the new socket.
        m_Socket = new AsyncSocketClient();
        m_Socket.Connect(strIp, nPort, onConnected);
        return strIp;
    }

    /// <summary>
    /// A second registration for the same id replaces the first.
    /// </summary>
    public void RegEvent(int msgId, HandleFuncDelegate func)
    {
        m_Handlers[msgId] = func;
    }

    public void RemoveEvent(int msgId)
    {
        m_Handlers.Remove(msgId);
    }

    public void RemoveAllEvent()
    {
        m_Handlers.Clear();
    }

    public int SendMsg(int msgId, byte[] msgData)
    {
        return SendMsg(msgId, msgData, msgData == null ? 0 : msgData.Length);
    }

    /// <summary>
    /// Sends the first nLen bytes of msgData (null when nLen is 0) and returns the packet length
    /// without the 2-byte header.
    /// </summary>
    public int SendMsg(int msgId, byte[] msgData, int nLen)
    {
        DataBuffer buff = new DataBuffer();
        buff.AllocBuffer(4 + nLen);
        buff.WriteInt32(msgId);
        if (nLen > 0)
        {
            buff.WriteBytes(msgData, nLen);
        }
        m_Socket.Send(buff.GetBuffer(), buff.GetPos());
        return buff.GetPos();
    }

    /// <summary>
    /// Dispatches every packet received since the last call, in arrival order. Messages with no
    /// handler are dropped; a handler may register, remove or close while this runs.
    /// </summary>
    public void Update()
    {
        List<byte[]> packets = m_Socket.GetPacket();
        if (packets == null)
        {
            return;
        }
        foreach (byte[] packet in packets)
        {
            DataBuffer buff = new DataBuffer();
            buff.Attach(packet);
            int msgId = buff.ReadInt32();
            byte[] msgData = buff.ReadBytes(packet.Length - 4);
            HandleFuncDelegate func;
            if (m_Handlers.TryGetValue(msgId, out func))
            {
                // A failing handler is logged and does not cost the rest of the batch.
                try
                {
                    func(msgId, msgData);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }

    public void CloseSocket()
    {
        m_Socket.Close();
    }

    public bool IsOpen()
    {
        return m_Socket.IsOpen();
    }

    /// <summary>
    /// The socket's latest error messages, oldest first.
    /// </summary>
    public List<string> GetLastErrMsg()
    {
        return m_Socket.GetLastErrMsg();
    }

    public void OnDestroy()
    {
        m_Handlers.Clear();
        m_Socket.Close();
    }
}
