/*
 * Tests the packet format and the networking helpers against peers that the tests run on
 * 127.0.0.1. This covers file and HTTP downloads, HTTP POST, and the TCP manager's framing,
 * one-per-frame delivery, message blocking and reconnect. It also covers the UDP manager's
 * delivery, disconnect and receive buffer limit. Peer serves each role on background threads, and
 * Dispose, called by the using blocks, stops it. Engine.StepUntil drives frames while real sockets
 * work. Receive callbacks sit in static manager fields, so each test installs its own before
 * connecting.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using XXEngine.Net;
using Xunit;

namespace XXEngine.Tests
{
    /// <summary>
    /// Peers on 127.0.0.1 that the tests start and stop.
    /// </summary>
    sealed class Peer : IDisposable
    {
        /// <summary>
        /// Only one of the three listeners is set, by whichever constructor ran, and Dispose stops
        /// those that are not null.
        /// </summary>
        readonly TcpListener _tcp;
        readonly Socket _udp;
        readonly HttpListener _http;
        public readonly int Port;
        /// <summary>
        /// Sender of the last UDP datagram. The receive thread writes it so that SendToLast can
        /// reach that client port.
        /// </summary>
        public EndPoint LastFrom;

        public static int FreePort()
        {
            // Binding to port 0 lets the system pick a free port, which is then read and released.
            // The port is free at that moment but not reserved.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            int port = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            return port;
        }

        /// <summary>
        /// A TCP server that hands each connection to serve.
        /// </summary>
        public Peer(Action<NetworkStream> serve)
        {
            _tcp = new TcpListener(IPAddress.Loopback, 0);
            _tcp.Start();
            Port = ((IPEndPoint)_tcp.LocalEndpoint).Port;
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        // AcceptTcpClient throws SocketException once Dispose stops the listener,
                        // which ends this loop.
                        var client = _tcp.AcceptTcpClient();
                        // Each connection gets its own background thread and is disposed when
                        // serve returns. An IOException from a client that went away is swallowed.
                        new Thread(() => { using (client) try { serve(client.GetStream()); } catch (IOException) { } }) { IsBackground = true }.Start();
                    }
                }
                catch (SocketException) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// A UDP peer that sends each datagram back copies times, a little later.
        /// </summary>
        public Peer(int copies)
        {
            _udp = new Socket(AddressFamily.InterNetwork, SocketType.Dgram, ProtocolType.Udp);
            _udp.Bind(new IPEndPoint(IPAddress.Loopback, 0));
            Port = ((IPEndPoint)_udp.LocalEndPoint).Port;
            new Thread(() =>
            {
                var buffer = new byte[2048];
                try
                {
                    while (true)
                    {
                        EndPoint from = new IPEndPoint(IPAddress.Any, 0);
                        int n = _udp.ReceiveFrom(buffer, ref from);
                        LastFrom = from;
                        Thread.Sleep(50);
                        // The replies go out 50 ms after the datagram arrives, copies times, to
                        // the same sender.
                        for (int i = 0; i < copies; i++) _udp.SendTo(buffer, n, SocketFlags.None, from);
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        /// <summary>
        /// An HTTP server whose reply to each request is reply(method, path, body).
        /// </summary>
        public Peer(Func<string, string, string, string> reply)
        {
            // HttpListener needs a fixed prefix, so a port is chosen first with FreePort.
            Port = FreePort();
            _http = new HttpListener();
            _http.Prefixes.Add("http://127.0.0.1:" + Port + "/");
            _http.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        var ctx = _http.GetContext();
                        // The request body is read whole and passed, with the method and path, to
                        // reply; the encoded result becomes the response body.
                        string body = new StreamReader(ctx.Request.InputStream).ReadToEnd();
                        byte[] data = Encoding.UTF8.GetBytes(reply(ctx.Request.HttpMethod, ctx.Request.Url.AbsolutePath, body));
                        ctx.Response.OutputStream.Write(data);
                        ctx.Response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public static void Echo(NetworkStream s)
        {
            // Writes back whatever it reads until Read returns 0, which happens when the client
            // closes.
            var buffer = new byte[4096];
            int n;
            while ((n = s.Read(buffer)) > 0) s.Write(buffer, 0, n);
        }

        public void SendToLast(byte[] data)
        {
            _udp.SendTo(data, LastFrom);
        }

        public void Dispose()
        {
            _tcp?.Stop();
            _udp?.Close();
            _http?.Close();
        }
    }

    public class NetTests
    {
        /// <summary>
        /// Builds a packet with the given message id and a UTF-8 body.
        /// </summary>
        static SWritePacket Packet(short id, string body)
        {
            return new SWritePacket(id, Encoding.UTF8.GetBytes(body));
        }

        [Fact]
        public void WrittenPacketsAreFramedAndReadBack()
        {
            // srcid and desid are static and are stamped into each packet written, so they are
            // reset at the end.
            SPacket.srcid = 11;
            SPacket.desid = 22;
            var sent = Packet(300, "hello");
            byte[] bytes = sent.PacketBytes;

            // A 5-byte body gives 33 bytes, so the header is 28 bytes. Bytes 2 to 5 hold the total
            // length big-endian: 0, 0, 0, 33.
            Assert.Equal(33, bytes.Length);
            Assert.Equal(new byte[] { 0, 0, 0, 33 }, bytes.Skip(2).Take(4));
            var read = new SReadPacket(bytes);
            Assert.Equal((sent.Version, 33, sent.Seq, (short)300, (short)0, 11L, 22L), (read.Version, read.PacketLen, read.Seq, read.MesgId, read.SubCommand, read.Srcid, read.Desid));
            Assert.Equal("hello", Encoding.UTF8.GetString(read.Body));
            // Each new packet gets a different Seq.
            Assert.NotEqual(sent.Seq, Packet(1, "").Seq);
            SPacket.srcid = SPacket.desid = 0;
        }

        [Fact]
        public void DownloadsHandOverTheFinishedWww()
        {
            // The 100 ms delay keeps each HTTP download running over several frames.
            using (var http = new Peer((m, path, b) => { Thread.Sleep(100); return "served " + path; }))
            {
                string file = Path.GetTempFileName();
                File.WriteAllText(file, "from disk");
                var got = new List<WWW>();
                SWWWLoader.DownLoad("file://" + file, got.Add);
                SWWWLoader.DownLoad("http://127.0.0.1:" + http.Port + "/a.txt", got.Add);
                // The missing file yields a WWW with an error, which Assert.Single counts below;
                // Logged keeps its console output out of the test output.
                string log = Engine.Logged(() => SWWWLoader.DownLoad("file://" + file + ".missing", got.Add));
                Assert.True(Engine.StepUntil(() => got.Count == 3));
                Assert.Contains("from disk", got.Select(w => w.text));
                Assert.Contains("served /a.txt", got.Select(w => w.text));
                Assert.Single(got, w => w.error != null);

                var progress = new List<float>();
                // Calls back every 0.02 seconds with the progress until done. With the server's
                // delay, the first value seen is 0 and the last is 1.
                SWWWLoader.RepeateCallBackDownLoad("http://127.0.0.1:" + http.Port + "/b.txt", 0.02f, w => progress.Add(w.progress));
                Assert.True(Engine.StepUntil(() => progress.LastOrDefault() == 1f));
                Assert.True(progress.Count >= 2);
                Assert.Equal(0f, progress[0]);
            }
        }

        [Fact]
        public void HttpPostSendsTheFieldAndTellsAConnectionFailure()
        {
            using (var http = new Peer((m, path, body) => m + " " + path + " " + body))
            {
                string reply = null;
                // Host, path and one field: the server sees a POST to /login with the form body
                // name=tom and echoes it back.
                HttpMgr.Post("http://127.0.0.1:" + http.Port + "/", "login", "name", "tom", r => reply = r);
                Assert.True(Engine.StepUntil(() => reply != null));
                Assert.Equal("POST /login name=tom", reply);
                Assert.False(HttpMgr.IsError);
            }
            string failed = null;
            // No server listens on this port, yet the callback still gets a non-null result, and
            // IsError is set.
            HttpMgr.Post("http://127.0.0.1:" + Peer.FreePort() + "/login", "name", "tom", r => failed = r);
            Assert.True(Engine.StepUntil(() => failed != null));
            Assert.True(HttpMgr.IsError);
        }

        static List<SReadPacket> Received(List<int> frames)
        {
            var got = new List<SReadPacket>();
            // The static receive callback for this test stores each packet, under a lock, together
            // with the Engine.Frame on which it was delivered.
            SNetMgr.ReceiveCallBack = p => { lock (got) got.Add(p); frames.Add(Engine.Frame); };
            return got;
        }

        static void Connect(int port)
        {
            bool connected = false;
            // Connects, then steps frames until the connect callback has run, failing if it has
            // not run within StepUntil's limit.
            SNetMgr.Connect("127.0.0.1", port, () => connected = true);
            Assert.True(Engine.StepUntil(() => connected));
        }

        [Fact]
        public void TcpPacketsAreEchoedBackOnePerFrameAndBlockedIdsHeld()
        {
            using (var server = new Peer(Peer.Echo))
            {
                var frames = new List<int>();
                var got = Received(frames);
                Connect(server.Port);

                SNetMgr.SendMessage(Packet(1, "first"));
                SNetMgr.SendMessage(Packet(2, "second"));
                Assert.True(Engine.StepUntil(() => got.Count == 2));
                Assert.Equal(new short[] { 1, 2 }, got.Select(p => p.MesgId));
                Assert.Equal("second", Encoding.UTF8.GetString(got[1].Body));
                // The two echoed packets arrive on different frames, so at most one packet is
                // handed to the callback per frame.
                Assert.NotEqual(frames[0], frames[1]);

                // Id 7 is blocked, and SetBlock(true) holds it. Packet 8 is delivered while 7
                // waits through five more frames, then SetBlock(false) releases 7 in the next
                // step.
                SNetMgr.AddBlockMesg(new[] { 7 });
                SNetMgr.SetBlock(true);
                SNetMgr.SendMessage(Packet(7, "held"));
                SNetMgr.SendMessage(Packet(8, "free"));
                Assert.True(Engine.StepUntil(() => got.Count == 3));
                Engine.Step(5);
                Assert.Equal(8, got.Last().MesgId);
                SNetMgr.SetBlock(false);
                Engine.Step();
                Assert.Equal(7, got.Last().MesgId);

                // With a block time of 1 second, 20 frames of 0.02 seconds advance only 0.4
                // seconds, so 7 is still held at four packets. Ten frames of 0.1 seconds then pass
                // the second, and it arrives.
                SNetMgr.SetBlockTime(1f);
                SNetMgr.SendMessage(Packet(7, "later"));
                Engine.StepUntil(() => false, 20);
                Assert.Equal(4, got.Count);
                Engine.Step(10, 0.1f);
                Assert.Equal("later", Encoding.UTF8.GetString(got.Last().Body));

                SNetMgr.Disconnect();
                bool again = false;
                // ReConnect uses the address of the last Connect; the packet sent after it brings
                // the count to 6.
                SNetMgr.ReConnect(() => again = true);
                Assert.True(Engine.StepUntil(() => again));
                SNetMgr.SendMessage(Packet(9, "back"));
                Assert.True(Engine.StepUntil(() => got.Count == 6));
                // the pending receive ends quietly
                Assert.DoesNotContain("Exception", Engine.Logged(() => { SNetMgr.Disconnect(); Thread.Sleep(200); }));
            }
        }

        [Fact]
        public void SplitAndJoinedFramesAreReadRight()
        {
            byte[] a = Packet(1, "split in two").PacketBytes;
            byte[] bc = Packet(2, "b").PacketBytes.Concat(Packet(3, "c").PacketBytes).ToArray();
            using (var server = new Peer(s =>
            {
                // The first frame is split after 10 bytes, inside its 28-byte header, with a pause
                // so the parts come in separate reads. Two whole frames then come in one write.
                s.Write(a, 0, 10);
                Thread.Sleep(100);
                s.Write(a, 10, a.Length - 10);
                s.Write(bc);
                // then the server closes the connection
            }))
            {
                var got = Received(new List<int>());
                Connect(server.Port);

                Assert.True(Engine.StepUntil(() => got.Count == 3));
                Assert.Equal(new[] { "split in two", "b", "c" }, got.Select(p => Encoding.UTF8.GetString(p.Body)));
                SNetMgr.Disconnect();
            }
        }

        [Fact]
        public void EmptyIpIsRefused()
        {
            // An empty IP is refused: Connect returns false and logs.
            string log = Engine.Logged(() => Assert.False(new SSocket().Connect("", 1, null)));

            Assert.Contains("SSocket: Connect arge is error...", log);
        }

        [Fact]
        public void UdpRepliesReachTheCallbackWithinTheBufferLimit()
        {
            using (var peer = new Peer(3))
            {
                var got = new List<SReadPacket>();
                SUdpNetMgr.ReceiveCallBack = p => got.Add(p);
                SUdpNetMgr.Connect("127.0.0.1", peer.Port);

                // the replies arrive while no frame runs
                void Exchange(SWritePacket packet)
                {
                    // One step sends the packet. The 300 ms sleep lets the delayed copies arrive
                    // between frames, and five steps deliver them.
                    SUdpNetMgr.SendMessage(packet);
                    Engine.Step();
                    Thread.Sleep(300);
                    Engine.Step(5);
                }
                Exchange(Packet(5, "ping"));
                // The peer sends each datagram back three times, so one ping gives three packets.
                Assert.Equal(3, got.Count);
                Assert.Equal("ping", Encoding.UTF8.GetString(got[0].Body));

                // closed: the old port gets nothing; ReConnect opens it again over UDP
                SUdpNetMgr.Disconnect();
                // Sent to the port of the socket closed by Disconnect. The final id list shows
                // that 801 never reaches the callback.
                peer.SendToLast(Packet(801, "late").PacketBytes);
                Thread.Sleep(100);
                int reconnected = 0;
                SUdpNetMgr.ReConnect(() => reconnected++);
                // ReConnect runs its callback at once, before any frame.
                Assert.Equal(1, reconnected);
                Exchange(Packet(901, "again"));
                Assert.Equal(new short[] { 5, 5, 5, 901, 901, 901 }, got.Select(p => p.MesgId));

                // With a limit of 1, only one of the three replies to pong is kept, so the count
                // goes from 6 to 7.
                SUdpNetMgr.SetRecvBufferLimit(1);
                Exchange(Packet(6, "pong"));
                Assert.Equal(7, got.Count);
                SUdpNetMgr.Disconnect();
            }
        }
    }
}
