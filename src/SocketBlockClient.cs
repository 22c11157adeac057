/*
 * Frames byte payloads over a TCP socket with a two-byte length prefix and moves them on two
 * background threads. Send wraps each payload and queues it, SendThread drains that queue in
 * order, and RecvThread reads frames into a queue that GetPacket hands over in one batch. The two
 * queues are shared between the caller and the threads under separate locks. Connect must run
 * first to create the socket and start both threads, and any failure on either thread ends in
 * Close, which drops the socket and both queues.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;

public class SocketBlockClient
{
    private Socket  m_Socket;
    /// <summary>
    /// Reused for every incoming frame, so a body may be at most 30609 bytes (see the check in
    /// RecvThread).
    /// </summary>
    private byte[]  m_RecvBuff = new byte[30710];
    private List<byte[]> m_lstRecvPackets = new List<byte[]>();
    private List<byte[]> m_lstSendPackets = new List<byte[]>();

    private object  m_lockRecv = new object();
    private object  m_lockSend = new object();

    private Thread  m_ThreadSend;
    private Thread  m_ThreadRecv;

    /// <summary>
    /// Bytes in the length prefix. Send writes that many bytes of the ushort length, and RecvThread
    /// reads them back as an Int16.
    /// </summary>
    private int m_packet_head_size = 2;

    ~SocketBlockClient()
    {
        Close();
    }

    private List<string> m_lsMsgErr = new List<string>();
    /// <summary>
    /// Returns the same list that MsgError keeps appending to, not a copy.
    /// </summary>
    public List<string> GetLastErrMsg()
    {
        return m_lsMsgErr;
    }
    void MsgError(string msg)
    {
        m_lsMsgErr.Add(msg);
        // Keeps only the latest 100 messages: adding the 101st drops the oldest.
        if (m_lsMsgErr.Count > 100)
        {
            m_lsMsgErr.RemoveAt(0);
        }

        Debug.LogError(msg);
    }
    void MsgDebug(string msg)
    {
        Debug.Log(msg);
    }

    /// <summary>
    /// Swaps in a fresh list under the lock, so the caller owns every packet received since the
    /// last call. Returns null rather than an empty list when nothing has arrived.
    /// </summary>
    public List<byte[]> GetPacket()
    {
        lock (m_lockRecv)
        {
            if (m_lstRecvPackets.Count > 0)
            {
                List<byte[]> lstRecvDataTemp = m_lstRecvPackets;
                m_lstRecvPackets = new List<byte[]>();

                return lstRecvDataTemp;
            }
        }

        return null;
    }

    public void Send(byte[] pBuff, int nBufLen)
    {
        // The cast keeps only the low 16 bits, so a length of 70000 becomes 4464.
        Send(pBuff, (ushort)nBufLen);
    }

    public void Send(byte[] pBuff, ushort nBufLen)
    {
        try {
        // For a ushort this only rejects zero, so empty payloads are never queued.
        if (nBufLen <= 0) return;

        // A 5-byte payload becomes a 7-byte frame: bytes 0-1 hold the length in the machine's byte
        // order from BitConverter, and bytes 2-6 hold the payload.
        byte[] npSendBuff = new byte[nBufLen + m_packet_head_size];
        byte[] lenBuff = BitConverter.GetBytes(nBufLen);

        Buffer.BlockCopy(lenBuff, 0, npSendBuff, 0, m_packet_head_size);
        Buffer.BlockCopy(pBuff, 0, npSendBuff, m_packet_head_size, nBufLen);

        // Only the queue is touched under the lock. The socket write happens later on SendThread.
        lock (m_lockSend)
        {
            m_lstSendPackets.Add(npSendBuff);
        }

        }
        catch (Exception e)
        {
            MsgError(e.Message);
            Close();
        }
    }

    public bool Connect(string strHost, int nPort, EventHandler<SocketAsyncEventArgs> OnConnected = null)
    {
        // Starts both worker threads and clears old error messages. It must run only after
        // m_Socket is connected, because both threads read from it at once.
        Action pFunc = delegate()
        {
            m_ThreadSend = new Thread(new ThreadStart(SendThread));
            m_ThreadSend.Priority = System.Threading.ThreadPriority.Highest;

            m_ThreadRecv = new Thread(new ThreadStart(RecvThread));
            m_ThreadRecv.Priority = System.Threading.ThreadPriority.Highest;

            m_ThreadSend.Start();
            m_ThreadRecv.Start();

            m_lsMsgErr.Clear();
        };

        // connect socket
        {
            // Reconnecting first tears down the old socket, its threads and any queued packets.
            if (m_Socket != null)
                Close();

            // Only a literal IPv4 or IPv6 address is accepted, and a malformed one throws from here.
            IPAddress ipAddress = IPAddress.Parse(strHost);
            IPEndPoint remoteEP = new IPEndPoint(ipAddress, nPort);

            m_Socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
            m_Socket.SetSocketOption(SocketOptionLevel.Tcp, SocketOptionName.NoDelay, true);
            m_Socket.NoDelay = true;

            // With no callback, Connect blocks and throws on failure. With a callback, the threads
            // start before OnConnected runs, and this path does not check e.SocketError.
            if (OnConnected == null)
            {
                m_Socket.Connect(remoteEP);
                pFunc();
            }
            else
            {
                SocketAsyncEventArgs E = new SocketAsyncEventArgs();
                E.RemoteEndPoint = remoteEP;
                EventHandler<SocketAsyncEventArgs> completed = delegate(object sender, SocketAsyncEventArgs e)
                {
                    pFunc();
                    OnConnected(sender, e);
                };
                E.Completed += completed;
                // A connect that finishes at once raises no Completed on .NET, so it is handed on here.
                if (!m_Socket.ConnectAsync(E))
                    completed(m_Socket, E);
            }
        }

        // Returns true on every path that does not throw, including an async connect that is still
        // pending.
        return true;
    }

    /// <summary>
    /// Called from the finalizer, from both worker threads on error, and from callers. Socket
    /// errors are swallowed so the queues are still cleared.
    /// </summary>
    public void Close()
    {
        try
        {
            if (m_Socket != null)
            {
                if (m_Socket.Connected)
                {
                    m_Socket.Shutdown(SocketShutdown.Both);
                }
                m_Socket.Close();
                m_Socket = null;
            }
        }
        catch (Exception)
        {
        }

        lock (m_lockRecv)
        {
            // Clearing here discards any unread packets and unsent frames, so nothing survives a
            // reconnect.
            m_lstRecvPackets.Clear();
        }
        lock (m_lockSend)
        {
            m_lstSendPackets.Clear();
        }

        // stop thread
        if (m_ThreadSend != null)
        {
            try
            {
                m_ThreadSend.Abort();
                m_ThreadSend.Join();
                m_ThreadSend = null;
            }
            catch (Exception)
            {
            }
        }

        if (m_ThreadRecv != null)
        {
            try
            {
                m_ThreadRecv.Abort();
                m_ThreadRecv.Join();
                m_ThreadRecv = null;
            }
            catch (Exception)
            {
            }
        }

        return;
    }

    /// <summary>
    /// Socket.Connected reflects the last completed operation, so a dropped peer may still read as
    /// open until a send or receive fails.
    /// </summary>
    public bool IsOpen()
    {
        if (m_Socket == null || !m_Socket.Connected)
            return false;

        return true;
    }

    /// <summary>
    /// Each pass reads one frame: first the prefix, then exactly the body length that prefix names.
    /// It enqueues a copy of the body. Any receive error, zero-byte read or bad length logs,
    /// closes, and ends the thread.
    /// </summary>
    private void RecvThread()
    {
        int nPacketSize;

        while (true)
        {
            nPacketSize = 0;
            int nRecvLen = 0;
            int n;

            try
            {
                n = 0;
                nRecvLen = 0;
                while (nRecvLen < m_packet_head_size)
                {
                    byte[] buff = new byte[m_packet_head_size + 1];
                    // Asks only for the bytes still missing, so a prefix that arrives in two
                    // one-byte reads is put together at offsets 0 and 1 of m_RecvBuff.
                    n = m_Socket.Receive(buff, m_packet_head_size - nRecvLen, SocketFlags.None);
                    if (n <= 0)
                    {
                        MsgError("Close() because m_Socket.Receive < 0, when receive packet_head");
                        Close();
                        return;
                    }
                    Buffer.BlockCopy(buff, 0, m_RecvBuff, nRecvLen, n);
                    nRecvLen += n;
                }
                if (nRecvLen != m_packet_head_size)
                {
                    MsgError(string.Format("Close() because len != packet_head_size, len:{0}", nRecvLen));
                    Close();
                    return;
                }
            }
            catch (Exception e)
            {
                MsgError(e.Message);
                Close();
                return;
            }

            // Read as signed, so a prefix above 32767 comes out negative and is rejected below.
            nPacketSize = BitConverter.ToInt16(m_RecvBuff, 0);

            // Accepts 0 to 30609 here. A length of 0 passes this check but is closed on just
            // after.
            if (nPacketSize < 0 || nPacketSize >= m_RecvBuff.Length - 100)
            {
                MsgError("nPacketSize >= m_RecvBuff.Length - 100, " + nPacketSize.ToString());
                Close();
                return;
            }

            try
            {
                n = 0;
                nRecvLen = 0;
                while (nRecvLen < nPacketSize)
                {
                    byte[] bufPacket = new byte[nPacketSize + 1];
                    n = m_Socket.Receive(bufPacket, nPacketSize - nRecvLen, SocketFlags.None);
                    if (n <= 0)
                    {
                        MsgError("Close() because m_Socket.Receive < 0");
                        Close();
                        return;
                    }
                    Buffer.BlockCopy(bufPacket, 0, m_RecvBuff, nRecvLen, n);
                    nRecvLen += n;
                }
            }
            catch (Exception e)
            {
                MsgError(e.Message);
                Close();
                return;
            }

            if (nRecvLen != nPacketSize || nRecvLen <= 0)
            {
                MsgError("Close() because len == nPacketSize && len > 0");
                Close();
                return;
            }

            // save packet;
            byte[] pBuf = new byte[nPacketSize];
            // The copy is needed because the next frame overwrites m_RecvBuff.
            Buffer.BlockCopy(m_RecvBuff, 0, pBuf, 0, nPacketSize);

            lock (m_lockRecv)
            {
                m_lstRecvPackets.Add(pBuf);
            }
        }
    }

    /// <summary>
    /// Sends queued frames first in, first out, one at a time. It loops on partial writes until
    /// each whole frame has gone.
    /// </summary>
    private void SendThread()
    {
        byte[] pSendPacket = null;
        // Thread.Abort does nothing on .NET, so the thread ends once Close has dropped its socket.
        Socket socket = m_Socket;
        while (socket == m_Socket)
        {
            pSendPacket = null;

            lock (m_lockSend)
            {
                if (m_lstSendPackets.Count > 0)
                {
                    pSendPacket = m_lstSendPackets[0];
                    // Removing the frame before sending means a frame that fails midway is not
                    // retried. Close then clears the rest.
                    m_lstSendPackets.RemoveAt(0);
                }
            }

            if (pSendPacket != null)
            {
                try
                {
                    int nSendLen = 0;
                    int n;

                    while (nSendLen < pSendPacket.Length)
                    {
                        n = m_Socket.Send(pSendPacket, nSendLen, pSendPacket.Length - nSendLen, SocketFlags.None);
                        if (n > 0)
                        {
                            nSendLen += n;
                        }
                        else
                        {
                            MsgError("Close() because m_Socket.Send <= 0");
                            Close();
                            return;
                        }
                    }
                }
                catch (Exception e)
                {
                    MsgError(e.Message);
                    Close();
                    return;
                }
            }
            else
            {
                Thread.Sleep(1); // 当前线程暂时挂起一毫秒，即释放 cpu时间
            }
        }
    }

    public string getSocketIp()
    {
        try
        {
            // Returns null when the socket is not open, or if reading the endpoint throws during a
            // concurrent Close.
            return IsOpen() ? (m_Socket.RemoteEndPoint as IPEndPoint).Address.ToString() : null;
        }
        catch (Exception)
        {

            return null;
        }

    }
    public string getSocketPort()
    {
        try
        {
            // Follows the same rules as getSocketIp, but returns the remote port as a string.
            return IsOpen() ? (m_Socket.RemoteEndPoint as IPEndPoint).Port.ToString() : null;
        }
        catch (Exception)
        {

            return null;
        }
    }
}
