/*
 * Runs each length-prefixed TCP client against a TcpListener on loopback, with the test acting as
 * the server by reading and writing raw bytes on the accepted stream. Framed wraps the three
 * clients behind delegates so that one theory runs against every kind. Frame builds the
 * two-byte-length frames the peer writes, and Collect polls a client until enough packets arrive.
 * Listen must come before Connect, and AcceptTcpClient after it, because accept blocks until the
 * client dials in. The UDP and ThreadHelper facts stand alone and poll for their results the same
 * way.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

// Job 31: the framed TCP clients, UDPSocket and ThreadHelper, against loopback peers made here.
public class NetworkTests
{
    // The three framed clients behind one face, so each rule runs against every kind.
    class Framed
    {
        public Action<int> Connect;
        public Action<byte[]> Send;
        public Func<List<byte[]>> Take;
        public Func<List<string>> Errors;
        public Action Close;

        /// <summary>
        /// Any kind other than "async" or "block" gets TCPClientVer, whose GetPacket hands back one
        /// packet per call. Its Take drains those into a list and returns null when none are
        /// waiting, so all three kinds answer Take alike.
        /// </summary>
        public static Framed Make(string kind)
        {
            if (kind == "async")
            {
                var c = new AsyncSocketClient();
                return new Framed { Connect = p => c.Connect("127.0.0.1", p, null), Send = b => c.Send(b, b.Length), Take = c.GetPacket, Errors = c.GetLastErrMsg, Close = c.Close };
            }
            if (kind == "block")
            {
                var c = new SocketBlockClient();
                return new Framed { Connect = p => c.Connect("127.0.0.1", p), Send = b => c.Send(b, b.Length), Take = c.GetPacket, Errors = c.GetLastErrMsg, Close = c.Close };
            }
            var v = new TCPClientVer();
            return new Framed
            {
                Connect = p => v.Connect("127.0.0.1", p), Send = b => v.Send(b, b.Length), Errors = v.GetLastErrMsg, Close = v.Close,
                Take = () => { var l = new List<byte[]>(); for (byte[] b; (b = v.GetPacket()) != null;) l.Add(b); return l.Count > 0 ? l : null; }
            };
        }
    }

    /// <summary>
    /// Prefixes the body with its length as a ushort in the machine's byte order, so on a
    /// little-endian host Frame(7, 8, 9) is 3, 0, 7, 8, 9.
    /// </summary>
    static byte[] Frame(params byte[] body)
    {
        var f = new byte[body.Length + 2];
        BitConverter.GetBytes((ushort)body.Length).CopyTo(f, 0);
        body.CopyTo(f, 2);
        return f;
    }

    /// <summary>
    /// Polls at most 200 times and sleeps 10 ms only after an empty take, so it gives up after
    /// about two seconds of silence and may return fewer packets than asked. A take holding several
    /// packets is kept whole, so it can also return more.
    /// </summary>
    static List<byte[]> Collect(Framed c, int count)
    {
        var got = new List<byte[]>();
        for (int i = 0; i < 200 && got.Count < count; i++)
        {
            var l = c.Take();
            if (l != null) got.AddRange(l); else Thread.Sleep(10);
        }
        return got;
    }

    /// <summary>
    /// Port 0 lets the system pick a free port, which is then read back from the bound endpoint.
    /// </summary>
    static (TcpListener, int) Listen()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        return (l, ((IPEndPoint)l.LocalEndpoint).Port);
    }

    [Theory]
    [InlineData("async")]
    [InlineData("block")]
    [InlineData("ver")]
    public void PayloadGoesOutFramedAndFramesComeBackWholeHoweverTheyArrive(string kind)
    {
        var (listener, port) = Listen();
        var client = Framed.Make(kind);
        client.Connect(port);
        using var peer = listener.AcceptTcpClient();
        var stream = peer.GetStream();

        client.Send(new byte[] { 7, 8, 9 });
        var head = new byte[5];
        // A read may return fewer bytes than asked, so it loops until all five header and body
        // bytes are in.
        for (int n = 0; n < 5;) n += stream.Read(head, n, 5 - n);
        Assert.Equal(Frame(7, 8, 9), head);

        // Two frames in one write, then one frame split over two writes.
        var two = new List<byte>(Frame(1)); two.AddRange(Frame(2, 2));
        // Frame(1) and Frame(2, 2) go in one write, so the client must split one buffer into two
        // frames.
        stream.Write(two.ToArray());
        var split = Frame(3, 3, 3);
        // The first three bytes are the length header and one body byte, and the pause lets them
        // arrive alone, so the client must hold a partial frame until the rest comes.
        stream.Write(split, 0, 3);
        Thread.Sleep(100);
        stream.Write(split, 3, split.Length - 3);

        var got = Collect(client, 3);
        Assert.Equal(new[] { new byte[] { 1 }, new byte[] { 2, 2 }, new byte[] { 3, 3, 3 } }, got);
        client.Close();
        listener.Stop();
    }

    [Theory]
    [InlineData("async")]
    [InlineData("block")]
    [InlineData("ver")]
    public void BadLengthHeaderIsReportedAndDelivered_Nothing(string kind)
    {
        var (listener, port) = Listen();
        var client = Framed.Make(kind);
        client.Connect(port);
        using var peer = listener.AcceptTcpClient();
        // The header claims 0xFFFF body bytes and only three follow; the asserts expect an error
        // and no packet.
        peer.GetStream().Write(new byte[] { 0xFF, 0xFF, 1, 2, 3 });

        for (int i = 0; i < 200 && client.Errors().Count == 0; i++) Thread.Sleep(10);
        Assert.NotEmpty(client.Errors());
        Assert.Null(client.Take());
        client.Close();
        listener.Stop();
    }

    [Theory]
    [InlineData("async")]
    [InlineData("block")]
    [InlineData("ver")]
    public void AConnectAfterAPeerLeftMidFrameReadsTheNewStreamFromItsStart(string kind)
    {
        var (listener, port) = Listen();
        var client = Framed.Make(kind);
        client.Connect(port);
        // The first peer leaves in the middle of a frame.
        using (var peer = listener.AcceptTcpClient())
            peer.GetStream().Write(Frame(1, 2, 3), 0, 4);
        // The close shows up as an error, and the extra pause lets the client finish handling it
        // before the same object connects again.
        for (int i = 0; i < 200 && client.Errors().Count == 0; i++) Thread.Sleep(10);
        Thread.Sleep(100);

        client.Connect(port);
        using var again = listener.AcceptTcpClient();
        again.GetStream().Write(Frame(4, 5));
        // Only the new frame arrives, so nothing of the first stream's unfinished frame is carried
        // into the second.
        Assert.Equal(new[] { new byte[] { 4, 5 } }, Collect(client, 1));
        client.Close();
        listener.Stop();
    }

    [Fact]
    public void AsyncConnectToAServerThatIsDownOnlyReportsThroughTheCallback()
    {
        var (listener, port) = Listen();
        // Stopping the listener leaves a port that nothing accepts on, so the connect fails.
        listener.Stop();
        var client = new AsyncSocketClient();
        var done = new ManualResetEventSlim();
        SocketError result = SocketError.Success;
        client.Connect("127.0.0.1", port, (s, e) => { result = e.SocketError; done.Set(); });

        Assert.True(done.Wait(5000));
        Assert.NotEqual(SocketError.Success, result);
        Thread.Sleep(100);
        Assert.False(client.IsOpen());
    }

    [Fact]
    public void UdpServerReceivesWhatAClientSendsAndBothClose()
    {
        var server = new UDPSocket();
        var probe = new UdpClient(0);
        int port = ((IPEndPoint)probe.Client.LocalEndPoint).Port;
        probe.Close();
        Assert.True(server.StartServer(port));
        var client = new UDPSocket();
        client.StartClient();
        Assert.True(server.IsOpen());
        Assert.True(client.IsOpen());
        // Polls about two seconds and returns null if nothing came; the ?. at the last check turns
        // that into a failed equality instead of an exception.
        UDPSocket.tagPacket Next()
        {
            UDPSocket.tagPacket packet = null;
            for (int i = 0; i < 200 && (packet = server.GetPacket()) == null; i++) Thread.Sleep(10);
            return packet;
        }

        // The buffer holds four bytes but the length is 3, so the length argument sets the
        // datagram size.
        client.Send("127.0.0.1", port, new byte[] { 4, 5, 6, 0 }, 3);
        Assert.Equal(new byte[] { 4, 5, 6 }, Next().m_Buff);
        // Send takes up to 65535 bytes, so a datagram over 2000 bytes comes in whole too.
        client.Send("127.0.0.1", port, new byte[3000], 3000);
        Assert.Equal(3000, Next().m_Buff.Length);
        // Each start closes the socket before it, and the receive thread that this wakes leaves the new one
        // open. Twenty starts, as that thread is only sometimes late enough to reach the new socket.
        for (int i = 0; i < 20; i++)
        {
            Assert.True(server.StartServer(port));
            Thread.Sleep(20);
            Assert.True(server.IsOpen());
        }
        client.Send("127.0.0.1", port, new byte[] { 7 }, 1);
        Assert.Equal(new byte[] { 7 }, Next()?.m_Buff);

        client.Close();
        server.Close();
        Assert.Null(server.GetPacket());
        Assert.False(server.IsOpen());
    }

    [Fact]
    public void ThreadHelperHandsTheWorkersResultBackOnTheCallersThread()
    {
        var helper = new ThreadHelper();
        int caller = Environment.CurrentManagedThreadId, worker = 0, endThread = 0;
        object result = null;
        helper.CreateWork(d => { worker = Environment.CurrentManagedThreadId; return (int)d * 2; }, r => { result = r; endThread = Environment.CurrentManagedThreadId; }, 21);

        // The end callback is expected to run inside DoWork on the calling thread, so the loop
        // keeps calling DoWork from the test thread until a result appears.
        for (int i = 0; i < 200 && result == null; i++) { Thread.Sleep(10); helper.DoWork(); }

        Assert.Equal(42, result);
        Assert.NotEqual(caller, worker);
        Assert.Equal(caller, endThread);
    }
}
