using System;

using System.Runtime.CompilerServices;


using Logger = UnityEngine.Debug;



using System.Collections.Generic;

using System.Net;

using System.Net.Sockets;

public class TCPClientVer {
    private const int MaxBufferSize = 30710;
    private TcpClient tcpClient;
    private int packetLength;
    private int receivedLength;
    private byte[] recvBuffer;
    private List<byte[]> receivedPackets;
    private List<byte[]> pendingPackets;
    private byte[] pendingBuffer;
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

    [MethodImpl(MethodImplOptions.NoInlining)]
    ~TCPClientVer() {
        Close();
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public List<string> GetLastErrMsg() {
        return errorMessages;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MsgError(string str, object arg0) {
        string message = string.Format(str, arg0);
        MsgError(message);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MsgError(string str, object arg0, object arg1) {
        string message = string.Format(str, arg0, arg1);
        MsgError(message);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MsgError(string msg) {
        // Errors build up until the next Connect clears them.
        errorMessages.Add(msg);
        Logger.LogError(msg);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MsgDebug(string str, object arg0) {
        string message = string.Format(str, arg0);
        MsgDebug(message);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void MsgDebug(string str, object arg0, object arg1) {
        string message = string.Format(str, arg0, arg1);
        MsgDebug(message);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void MsgDebug(string msg) {
        Logger.Log(msg);
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    public byte[] GetPacket() {
        byte[] array = default;

        // Packets come out oldest first. This returns null when none are waiting.
        lock (recvLock) {
            if (receivedPackets.Count > 0) {
                array = receivedPackets[0];
                receivedPackets.RemoveAt(0);
            }
        }

        return array;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Send(byte[] pBuff, int nBufLen) {
        // The cast keeps only the low 16 bits. A length of 70000 becomes 4464.
        Send(pBuff, (ushort)nBufLen);
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public void Send(byte[] pBuff, ushort nBufLen) {
        try {
            // A ushort cannot be negative, so this only skips empty payloads.
            if (nBufLen <= 0) {
                return;
            }


            // The frame is the prefix plus the payload. Example: a 300-byte payload with a
            // headerLength of 2 gives a 302-byte write.
            byte[] array = new byte[nBufLen + headerLength];

            byte[] array2 = BitConverter.GetBytes(nBufLen);

            Buffer.BlockCopy(array2, 0, array, 0, headerLength);

            Buffer.BlockCopy(pBuff, 0, array, headerLength, nBufLen);

            tcpClient.GetStream().Write(array, 0, array.Length);
        }
        catch (Exception ex) {
            MsgError(ex.Message);
            // Any send failure closes the connection and drops packets that have not been
            // collected.
            Close();
        }
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool Connect(string strHost, int nPort) {
        IPAddress address;
        IPEndPoint ipEndPoint;

        // Reconnecting discards packets still queued from the previous connection.
        if (tcpClient != null) {
            Close();
        }

        // Only literal addresses parse here. A host name throws out of Connect.
        address = IPAddress.Parse(strHost);

        ipEndPoint = new IPEndPoint(address, nPort);

        tcpClient = new TcpClient(address.AddressFamily);
        tcpClient.Client.SetSocketOption(SocketOptionLevel.Tcp,
            SocketOptionName.NoDelay, true);
        tcpClient.Client.NoDelay = true;

        tcpClient.Connect(ipEndPoint);

        tcpClient.GetStream().BeginRead(recvBuffer, 0,
            recvBuffer.Length, ReceiveCallback, null);

        // Errors collected since the last successful Connect are cleared only after the first read
        // has started.
        errorMessages.Clear();

        return true;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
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

    [MethodImpl(MethodImplOptions.NoInlining)]
    public bool IsOpen() {
        if (tcpClient != null && tcpClient.Connected) {
            return true;
        }

        return false;
    }


    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ProcessRecvData() {
        // num counts unparsed bytes at the front of recvBuffer and num2 is the read offset.
        // packetLength carries over between calls when a header was read but its body has not
        // fully arrived.
        int num = receivedLength;
        int num2 = 0;
        while (true) {
            if (packetLength == 0) {
                if (num < headerLength) {
                    break;
                }

                // The length prefix is read in machine byte order, the same way Send writes it.
                packetLength = BitConverter.ToUInt16(recvBuffer, num2);
                num2 += headerLength;
                num -= headerLength;

                // Only body lengths from 1 to 29999 are accepted.
                if (packetLength <= 0 || packetLength >= 30700) {
                    MsgError("packet head not right [{0}]", packetLength);
                    packetLength = 0;
                    Close();
                    break;
                }
            }

            if (num >= packetLength) {
                byte[] array = new byte[packetLength];
                Buffer.BlockCopy(recvBuffer, num2, array, 0, packetLength);

                lock (recvLock) {
                    receivedPackets.Add(array);
                }

                num2 += packetLength;
                num -= packetLength;
                packetLength = 0;

                // A leftover shorter than a header is moved to the front so the next read appends
                // to it. Example: with a headerLength of 2, one leftover byte is moved to index 0.
                if (num > 0 && num < headerLength) {
                    byte[] array2 = new byte[headerLength + 1];
                    Buffer.BlockCopy(recvBuffer, num2, array2, 0, num);
                    Buffer.BlockCopy(array2, 0, recvBuffer, 0, num);
                    break;
                }

                continue;
            }

            if (num < 0) {
                packetLength = 0;
                num = 0;
                MsgError("packet left too small [{0}]", num);
            }
            else if (num2 != 0) {
                byte[] to = new byte[num];
                Buffer.BlockCopy(recvBuffer, num2, to, 0, num);
                Buffer.BlockCopy(to, 0, recvBuffer, 0, num);
            }

            break;
        }

        receivedLength = num;
    }

    [MethodImpl(MethodImplOptions.NoInlining)]
    private void ReceiveCallback(IAsyncResult result) {
        try {
            // ReceiveCallback runs off the main thread, so receivedPackets is only touched under
            // recvLock here.
            int num = tcpClient.GetStream().EndRead(result);

            if (num > 0) {
                receivedLength += num;
            }
            else {
                MsgError("Close() because m_Socket.BeginReceive < 0");
                Close();
                return;
            }


            ProcessRecvData();
            // Appends after the bytes still waiting, using only the space left in recvBuffer.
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
    [MethodImpl(MethodImplOptions.NoInlining)]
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
    [MethodImpl(MethodImplOptions.NoInlining)]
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
