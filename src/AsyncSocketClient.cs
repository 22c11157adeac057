/*
 * A TCP client that puts a two-byte length head on each outgoing message and splits the incoming
 * byte stream back into whole packets. Send frames a buffer and either starts an asynchronous send
 * or queues it. SendCallback resends any unsent remainder, then takes the next queued buffer, so
 * one send is in flight at a time. Connect opens the socket and starts the receive loop, where
 * ReceiveCallback appends bytes to a fixed buffer and ProcessRecvData cuts out complete packets
 * under m_RecvLock for GetPacket to drain. Failures are logged, kept in a bounded list, and end in
 * Close, which resets both directions.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Net.NetworkInformation;
using System.Security.Cryptography;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using UnityEngine.UI;
using LitJson;
using UnityEngine;

public class AsyncSocketClient
{
    /// <summary>
    /// Sized to hold one pending packet plus its head: ProcessRecvData rejects lengths of 30700 or
    /// more, so at most 30699 body bytes plus 2 head bytes are ever kept.
    /// </summary>
    private const int RECV_BUFFER_SIZE = 30710;
    private Socket m_Socket;
    /// <summary>
    /// Body length of the packet whose head has been read but whose body is not yet complete; 0
    /// means the next bytes to parse are a head.
    /// </summary>
    private int m_nPacketLen = 0;
    /// <summary>
    /// Count of unparsed bytes at the front of m_RecvBuffer; the next receive writes just after
    /// them.
    /// </summary>
    private int m_nRecvLen = 0;
    private byte[] m_RecvBuffer = new byte[RECV_BUFFER_SIZE];
    private List<byte[]> m_RecvPackets = new List<byte[]>();
    private List<byte[]> m_SendQueue = new List<byte[]>();
    /// <summary>
    /// Buffer currently being sent; null means no send is in flight, which Send checks under
    /// m_SendLock to choose between starting a send and queueing.
    /// </summary>
    private byte[] m_SendingBuf;
    private object m_RecvLock = new object();
    private object m_SendLock = new object();
    /// <summary>
    /// Two bytes, matching the UInt16 length that Send writes and ProcessRecvData reads with
    /// BitConverter.
    /// </summary>
    private int m_nHeadLen = 2;
    private List<string> m_ErrMsgs = new List<string>();

    ~AsyncSocketClient()
    {
        Close();
    }

    /// <summary>
    /// The list itself is returned, not a copy, so later errors appear in it and Connect empties
    /// it.
    /// </summary>
    public List<string> GetLastErrMsg()
    {
        return this.m_ErrMsgs;
    }

    public void MsgError(string str, object arg0)
    {
        string msg = string.Format(str, arg0);
        MsgError(msg);
    }
    public void MsgError(string str, object arg0, object arg1)
    {
        string msg = string.Format(str, arg0, arg1);
        MsgError(msg);
    }
    /// <summary>
    /// Once the list passes 100 entries the oldest is dropped, keeping the newest 100.
    /// </summary>
    private void MsgError(string msg) 
    {
        this.m_ErrMsgs.Add(msg);
        if (this.m_ErrMsgs.Count > 100)
        {
            this.m_ErrMsgs.RemoveAt(0);
        }
        Debug.LogError(msg);
    }

    public void MsgDebug(string str, object arg0)
    {
        String msg = String.Format(str, arg0);
        MsgDebug(msg);
    }
    public void MsgDebug(string str, object arg0, object arg1)
    {
        String msg = String.Format(str, arg0, arg1);
        MsgDebug(msg);
    }
    private void MsgDebug(string msg)
    {
        Debug.Log(msg);
    }

    /// <summary>
    /// The filled list is swapped for a new one under the lock, so the receive thread keeps adding
    /// to the fresh list while the caller walks the returned one; null when nothing has arrived.
    /// </summary>
    public List<byte[]> GetPacket() //null代表没消息
    {
        lock (m_RecvLock)
        {
            if (m_RecvPackets.Count > 0)
            {
                List<byte[]> packets = m_RecvPackets;
                m_RecvPackets = new List<byte[]>();
                return packets;
            }
        }
        return null;    //没有数据
    }

    public void Send(byte[] pBuff, int nBufLen)
    {
        Send(pBuff, (UInt16)nBufLen);
    }
    /// <summary>
    /// Runs after each asynchronous send and chains the next send, so buffers go out in the order
    /// Send queued them.
    /// </summary>
    private void SendCallback(IAsyncResult result)
    {
        try
        {
            int len = m_Socket.EndSend(result);
            if (len >= 0)
            {
                // A partial send leaves a tail to resend; e.g. 10 of a 14-byte buffer sent gives a
                // 4-byte rest that becomes m_SendingBuf.
                if (len < m_SendingBuf.Length) //没发完,继续发
                {
                    byte[] rest = new byte[m_SendingBuf.Length - len];
                    Buffer.BlockCopy(m_SendingBuf, len, rest, 0, rest.Length);
                    m_SendingBuf = rest;

                    m_Socket.BeginSend(m_SendingBuf, 0, m_SendingBuf.Length, SocketFlags.None, new AsyncCallback(SendCallback), null);
                }
                else  //全发完了,去下一个包
                {
                    // The queue is read under the same lock Send uses, so a packet added now is
                    // either taken here or finds m_SendingBuf still set and is queued.
                    lock (m_SendLock)
                    {
                        if (m_SendQueue.Count == 0)
                        {
                            m_SendingBuf = null;
                            return;
                        }
                        m_SendingBuf = m_SendQueue[0];
                        m_SendQueue.RemoveAt(0);
                    }
                    m_Socket.BeginSend(m_SendingBuf, 0, m_SendingBuf.Length, SocketFlags.None, new AsyncCallback(SendCallback), null);
                }
            }
            else
            {
                MsgError("Close() because m_Socket.EndReceive < 0");
                Close();
            }
        }
        catch (Exception e)
        {
            MsgError(e.Message);
            Close();
        }
    }
    /// <summary>
    /// Framing puts the body length, in the machine's byte order from BitConverter, before the
    /// body; e.g. a 5-byte body becomes a 7-byte buffer. A zero length sends nothing.
    /// </summary>
    public void Send(byte[] pBuff, UInt16 nBufLen)
    {
        try
        {
            if (nBufLen <= 0) return;

            byte[] sendBuf = new byte[nBufLen + m_nHeadLen];
            Byte[] val = BitConverter.GetBytes(nBufLen);
            Buffer.BlockCopy(val, 0, sendBuf, 0, m_nHeadLen); //   包长度 放在头部
            Buffer.BlockCopy(pBuff, 0, sendBuf, m_nHeadLen, nBufLen);   //  包体放到后面去

            lock (m_SendLock)
            {
                // Starts a send only when none is in flight; otherwise SendCallback picks this
                // buffer up later.
                if (m_SendingBuf == null)
                {
                    m_SendingBuf = sendBuf; //    先发这个包
                    m_Socket.BeginSend(m_SendingBuf, 0, m_SendingBuf.Length, SocketFlags.None, new AsyncCallback(SendCallback), null);
                }
                else
                {
                    m_SendQueue.Add(sendBuf);   //数据包 压到队列里去
                }
            }
        }
        catch (Exception e)
        {
            MsgError(e.Message);
            Close();
        }
    }
    /// <summary>
    /// Any open socket is closed first. The host must be an address literal for IPAddress.Parse.
    /// The method returns true whenever it returns; failures surface as exceptions or as the
    /// SocketError seen by the callback.
    /// </summary>
    public bool Connect(string strHost, int nPort, EventHandler<SocketAsyncEventArgs> OnConnected)
    {
        if (m_Socket != null) Close();

        IPAddress ipAddress = IPAddress.Parse(strHost);
        IPEndPoint remoteEndPoint = new IPEndPoint(ipAddress, nPort);
        m_Socket = new Socket(ipAddress.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        m_Socket.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
        // Turns off Nagle batching so small framed packets go out at once.
        m_Socket.NoDelay = true;
        if (OnConnected == null)  //如果不提供连接回调函数，则阻塞方式连接
        {
            m_Socket.Connect(remoteEndPoint);
            m_Socket.BeginReceive(m_RecvBuffer, 0, m_RecvBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
        }
        else  //如果提供了连接回调函数，则异步方式连接
        {
            SocketAsyncEventArgs connectArgs = new SocketAsyncEventArgs();
            connectArgs.RemoteEndPoint = remoteEndPoint;
            EventHandler<SocketAsyncEventArgs> completed = delegate (object sender, SocketAsyncEventArgs e)
            {
                OnConnected(sender, e);
                // Receiving starts only after the caller's callback has run, and only on a connection.
                if (e.SocketError == SocketError.Success && m_Socket != null)
                    m_Socket.BeginReceive(m_RecvBuffer, 0, m_RecvBuffer.Length, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
            };
            connectArgs.Completed += completed;
            // A connect that finishes at once raises no Completed on .NET, so it is handed on here.
            if (!m_Socket.ConnectAsync(connectArgs))
                completed(m_Socket, connectArgs);
        }

        // Each new connection starts with an empty error list.
        m_ErrMsgs.Clear();
        return true;
    }
    /// <summary>
    /// Receive state is reset under m_RecvLock so ProcessRecvData never sees it half-cleared;
    /// exceptions are swallowed so the method can be called from callbacks, error paths and the
    /// finalizer.
    /// </summary>
    public void Close()
    {
        try
        {
            lock (m_RecvLock)
            {
                m_RecvPackets.Clear();
                // A part of a packet from this connection is dropped with it.
                m_nRecvLen = 0;
                m_nPacketLen = 0;
            }
            m_SendQueue.Clear();
            m_SendingBuf = null;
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
        catch (Exception) { }
    }
    public bool IsOpen()
    {
        if (m_Socket == null || !m_Socket.Connected) return false;
        return true;
    }

    /// <summary>
    /// 要加锁,因为有多条接收线程
    /// </summary>
    private void ProcessRecvData() //解析服务器传过来的数据 
    {
        lock (m_RecvLock)
        {
            int nRestLen = m_nRecvLen;  //    剩下的长度
            int nBeginIndex = 0;  //指针

            while (true)  //处理每一个包
            {
                if (m_nPacketLen == 0)  //读包头
                {
                    if (nRestLen < m_nHeadLen) break;

                    m_nPacketLen = BitConverter.ToUInt16(m_RecvBuffer, nBeginIndex);
                    nBeginIndex += m_nHeadLen;
                    nRestLen -= m_nHeadLen;
                    // Lengths outside 1..30699 cannot fit the receive buffer, so the stream is
                    // treated as broken and the connection closed.
                    if (m_nPacketLen <= 0 || m_nPacketLen >= 30700)
                    {
                        MsgError("packet head not right [{0}]", m_nPacketLen);
                        m_nPacketLen = 0;
                        Close();
                        break;
                    }
                }

                // The body is incomplete; m_nPacketLen keeps its length so the next call skips the
                // head and waits for more bytes.
                if (nRestLen < m_nPacketLen)  //达不到足够长度
                {
                    if (nRestLen < 0)
                    {
                        m_nPacketLen = 0;
                        nRestLen = 0;
                        MsgError("packet left too small [{0}]", nRestLen);
                        Close();
                    }
                    else if (nBeginIndex != 0)  //剩下的数据 移到最前面
                    {
                        byte[] restBuffer = new byte[nRestLen + 1];
                        Buffer.BlockCopy(m_RecvBuffer, nBeginIndex, restBuffer, 0, nRestLen);
                        Buffer.BlockCopy(restBuffer, 0, m_RecvBuffer, 0, nRestLen);
                    }
                    break;
                }

                byte[] bytPacket = new byte[m_nPacketLen];  //实际长度
                Buffer.BlockCopy(m_RecvBuffer, nBeginIndex, bytPacket, 0, m_nPacketLen);
                m_RecvPackets.Add(bytPacket); //完整包入队列

                nBeginIndex += m_nPacketLen; //      从哪里开始
                nRestLen -= m_nPacketLen;   //    还剩多少
                // Resetting to 0 makes the next loop pass read a head.
                m_nPacketLen = 0;  //  下个包要处理

                // Fewer bytes than a head remain, so they are moved to the front to be completed
                // by the next receive.
                if (nRestLen > 0 && nRestLen < m_nHeadLen)  //剩下不够一个包头 移到最前面
                {
                    byte[] headBuffer = new byte[m_nHeadLen + 1];
                    Buffer.BlockCopy(m_RecvBuffer, nBeginIndex, headBuffer, 0, nRestLen);
                    Buffer.BlockCopy(headBuffer, 0, m_RecvBuffer, 0, nRestLen);
                    break;
                }
            }

            // Leftover count that ReceiveCallback uses as the offset for its next receive.
            m_nRecvLen = nRestLen; //  缓冲区里剩下的长度
        }
    }


    /// <summary>
    /// Adds each chunk to the unparsed count, parses it, then receives into the space after the
    /// leftover bytes.
    /// </summary>
    private void ReceiveCallback(IAsyncResult result) //接收包回调函数
    {
        try
        {
            if (m_Socket != null)
            {
                int nRecvLen = m_Socket.EndReceive(result);
                // A result of zero means the remote side ended the connection, which leads to
                // Close.
                if (nRecvLen > 0)
                {
                    m_nRecvLen += nRecvLen;
                    ProcessRecvData();
                    m_Socket.BeginReceive(m_RecvBuffer, m_nRecvLen, m_RecvBuffer.Length - m_nRecvLen, SocketFlags.None, new AsyncCallback(ReceiveCallback), null);
                }
                else
                {
                    MsgError("Close() because m_Socket.BeginReceive < 0");
                    Close();
                }
            }
        }
        catch (Exception e)
        {
            MsgError(e.Message + "\nStack: \n" + e.StackTrace);
            Close();
        }
    }

    /// <summary>
    /// Returns null when closed or when reading the endpoint throws.
    /// </summary>
    public string getSocketIp()
    {
        try
        {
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
            return IsOpen() ? (m_Socket.RemoteEndPoint as IPEndPoint).Port.ToString() : null;
        }
        catch (Exception)
        {
            return null;
        }
    }
}
