/*
 * A TCP client that adds a 2-byte length prefix to outgoing messages and splits the incoming byte
 * stream back into whole packets. Connect opens the socket and starts an asynchronous read into
 * recvBuffer. Each ReceiveCallback adds the new bytes to receivedLength, and ProcessRecvData cuts
 * complete packets into receivedPackets under recvLock. The read is then restarted just after any
 * leftover partial bytes. Callers poll GetPacket to take packets in arrival order. Errors are
 * logged and kept in a list that Connect clears, and Close drops the socket and all buffered
 * receive state.
 */
using System;



using Logger = UnityEngine.Debug;



using System.Collections.Generic;

using System.Net;

using System.Net.Sockets;

public class TCPClientVer {
    /// <summary>
    /// Receive buffer size; the 30700 body limit in ProcessRecvData plus the 2-byte header fits
    /// inside it.
    /// </summary>
    private const int MaxBufferSize = 30710;
    private TcpClient tcpClient;
    /// <summary>
    /// Body length of the packet whose header has already been consumed, or 0 while a header is
    /// awaited.
    /// </summary>
    private int packetLength;
    /// <summary>
    /// Number of unparsed bytes at the front of recvBuffer; the next read writes right after them.
    /// </summary>
    private int receivedLength;
    private byte[] recvBuffer;
    private List<byte[]> receivedPackets;
    private List<byte[]> pendingPackets;
    private byte[] pendingBuffer;
    /// <summary>
    /// Guards receivedPackets, which the read callback fills and GetPacket drains from the caller's
    /// thread.
    /// </summary>
    private object recvLock;
    private object sendLock;
    private int headerLength;
    private List<string> errorMessages;

    public TCPClientVer() {
        recvBuffer = new byte[MaxBufferSize];
        receivedPackets = new List<byte[]>();
        pendingPackets = new List<byte[]>();
        recvLock = new object();
        sendLock = new object();
        // A 2-byte length prefix, as every sibling client frames its packets.
        headerLength = 2;
        errorMessages = new List<string>();
    }

    /// <summary>
    /// Finalizer closes the socket if the owner never called Close.
    /// </summary>
    ~TCPClientVer() {
        Close();
    }


    /// <summary>
    /// Returns the live list rather than a copy, so later errors appear in it until the next
    /// successful Connect clears it.
    /// </summary>
    public List<string> GetLastErrMsg() {
        return errorMessages;
    }


    public void MsgError(string str, object arg0) {
        string message = string.Format(str, arg0);
        MsgError(message);
    }

    public void MsgError(string str, object arg0, object arg1) {
        string message = string.Format(str, arg0, arg1);
        MsgError(message);
    }

    /// <summary>
    /// Each error goes both into errorMessages and to the Unity error log.
    /// </summary>
    private void MsgError(string msg) {
        errorMessages.Add(msg);
        Logger.LogError(msg);
    }

    public void MsgDebug(string str, object arg0) {
        string message = string.Format(str, arg0);
        MsgDebug(message);
    }

    public void MsgDebug(string str, object arg0, object arg1) {
        string message = string.Format(str, arg0, arg1);
        MsgDebug(message);
    }

    private void MsgDebug(string msg) {
        Logger.Log(msg);
    }


    /// <summary>
    /// Removes packets first-in first-out and returns null when none are queued.
    /// </summary>
    public byte[] GetPacket() {
        byte[] packet = default;

        lock (recvLock) {
            if (receivedPackets.Count > 0) {
                packet = receivedPackets[0];
                receivedPackets.RemoveAt(0);
            }
        }

        return packet;
    }

    /// <summary>
    /// The cast keeps only the low 16 bits, so a length of 65537 becomes 1.
    /// </summary>
    public void Send(byte[] pBuff, int nBufLen) {
        Send(pBuff, (ushort)nBufLen);
    }

    public void Send(byte[] pBuff, ushort nBufLen) {
        try {
            if (nBufLen <= 0) {
                return;
            }


            // For nBufLen 5 the frame is 7 bytes: 2 length bytes, then the 5 payload bytes.
            byte[] frame = new byte[nBufLen + headerLength];

            // For a ushort this gives exactly 2 bytes in the machine's byte order, which
            // ProcessRecvData reads back with BitConverter.ToUInt16.
            byte[] lengthBytes = BitConverter.GetBytes(nBufLen);

            Buffer.BlockCopy(lengthBytes, 0, frame, 0, headerLength);

            Buffer.BlockCopy(pBuff, 0, frame, headerLength, nBufLen);

            tcpClient.GetStream().Write(frame, 0, frame.Length);
        }
        catch (Exception ex) {
            // Any write failure is logged and ends the connection.
            MsgError(ex.Message);
            Close();
        }
    }

    public bool Connect(string strHost, int nPort) {
        IPAddress address;
        IPEndPoint ipEndPoint;

        // Reconnecting first tears down the old socket and its buffered data.
        if (tcpClient != null) {
            Close();
        }

        // Only a numeric address is accepted. Parse and connect errors are not caught here, so
        // they reach the caller, and the method otherwise returns true.
        address = IPAddress.Parse(strHost);

        ipEndPoint = new IPEndPoint(address, nPort);

        tcpClient = new TcpClient(address.AddressFamily);
        // Turns off Nagle batching so small frames are sent at once.
        tcpClient.Client.SetSocketOption(SocketOptionLevel.Tcp,
            SocketOptionName.NoDelay, true);
        tcpClient.Client.NoDelay = true;

        tcpClient.Connect(ipEndPoint);

        // Starts the receive loop; ReceiveCallback restarts each read after it.
        tcpClient.GetStream().BeginRead(recvBuffer, 0,
            recvBuffer.Length, ReceiveCallback, null);

        errorMessages.Clear();

        return true;
    }

    public void Close() {
        if (tcpClient != null) {
            tcpClient.Close();

            tcpClient = null;
        }

        lock (recvLock) {
            receivedPackets.Clear();
        }

        pendingPackets.Clear();

        pendingBuffer = null;

        // A part of a packet from this connection is dropped with it.
        receivedLength = 0;
        packetLength = 0;
    }

    /// <summary>
    /// Connected reflects the socket state as of its last operation, not a live check.
    /// </summary>
    public bool IsOpen() {
        if (tcpClient != null && tcpClient.Connected) {
            return true;
        }

        return false;
    }


    private void ProcessRecvData() {
        // restLength counts unparsed bytes at the front of recvBuffer and beginIndex is the read
        // offset. packetLength carries over between calls when a header was read but its body has
        // not fully arrived.
        int restLength = receivedLength;
        int beginIndex = 0;
        while (true) {
            if (packetLength == 0) {
                if (restLength < headerLength) {
                    break;
                }

                // Example: header bytes 05 00 on a little-endian machine give a body length of 5.
                packetLength = BitConverter.ToUInt16(recvBuffer, beginIndex);
                beginIndex += headerLength;
                restLength -= headerLength;

                // A zero length or one too large for the buffer means the stream is out of sync,
                // so the connection is dropped.
                if (packetLength <= 0 || packetLength >= 30700) {
                    MsgError("packet head not right [{0}]", packetLength);
                    packetLength = 0;
                    Close();
                    break;
                }
            }

            // Example: 9 bytes [05 00][5 bytes][03 00] give one 5-byte packet, then header 3 is
            // read with 0 bytes left. So receivedLength becomes 0 and packetLength stays 3 for the
            // next read.
            if (restLength >= packetLength) {
                byte[] packet = new byte[packetLength];
                Buffer.BlockCopy(recvBuffer, beginIndex, packet, 0, packetLength);

                lock (recvLock) {
                    receivedPackets.Add(packet);
                }

                beginIndex += packetLength;
                restLength -= packetLength;
                packetLength = 0;

                // A single leftover byte is too short to be a header, so it is moved to the front
                // for the next read to complete.
                if (restLength > 0 && restLength < headerLength) {
                    byte[] headBuffer = new byte[headerLength + 1];
                    Buffer.BlockCopy(recvBuffer, beginIndex, headBuffer, 0, restLength);
                    Buffer.BlockCopy(headBuffer, 0, recvBuffer, 0, restLength);
                    break;
                }

                continue;
            }

            if (restLength < 0) {
                packetLength = 0;
                restLength = 0;
                MsgError("packet left too small [{0}]", restLength);
            }
            else if (beginIndex != 0) {
                byte[] restBuffer = new byte[restLength];
                Buffer.BlockCopy(recvBuffer, beginIndex, restBuffer, 0, restLength);
                Buffer.BlockCopy(restBuffer, 0, recvBuffer, 0, restLength);
            }

            break;
        }

        receivedLength = restLength;
    }

    private void ReceiveCallback(IAsyncResult result) {
        try {
            // EndRead returning 0 means the remote side closed the connection.
            int readLength = tcpClient.GetStream().EndRead(result);

            if (readLength > 0) {
                receivedLength += readLength;
            }
            else {
                MsgError("Close() because m_Socket.BeginReceive < 0");
                Close();
                return;
            }


            ProcessRecvData();
            // Reads into the free space after the kept partial bytes.
            tcpClient.GetStream().BeginRead(recvBuffer,
                receivedLength,
                recvBuffer.Length - receivedLength, ReceiveCallback,
                null);

        }
        catch (Exception ex) {
            MsgError(ex.Message);
            Close();
        }
    }
    /// <summary>
    /// Returns the remote address as text, or null when closed or when the lookup throws.
    /// </summary>
    public string getSocketIp()
    {
        try
        {
           return IsOpen() ? ((IPEndPoint)(tcpClient.Client.RemoteEndPoint)).Address.ToString() : null;
        }
        catch (Exception e)
        {
            return null;
        }
    }
    /// <summary>
    /// Returns the remote port as text, or null when closed or on any exception.
    /// </summary>
    public string getSocketPort()
    {
        try
        {
            if (IsOpen())
            {
                return ((IPEndPoint)(tcpClient.Client.RemoteEndPoint)).Port.ToString();
            }
            return null;
        } catch (Exception e)
        {
            return null;
        }
    }
}
