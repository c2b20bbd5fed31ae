/*
 * The test class plays both the server controller and the data handler for ProquoteRtdClient,
 * recording each call it receives. The first test checks that every topic is connected with its
 * strings and getNewValues, that an update notification hands the refreshed array to the handler
 * unchanged, and that heartbeats repeat on a timer. The second test feeds
 * ProquoteSocketRtdDataHandler a mixed array over a loopback socket and expects only entries with
 * a known id and a non-null value, formatted by the template.
 */
namespace RtdStockClient.Tests
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;
    using Microsoft.Office.Interop.Excel;
    using SingularityShift.Rtd;
    using Xunit;

    /// <summary>
    /// The RTD client and the data handler, as Program joins them.
    /// </summary>
    public class RtdTests : IRtdServerController, IRtdDataHandler
    {
        private readonly Dictionary<int, object[]> _topics = new Dictionary<int, object[]>
        {
            [1000] = new object[] { "Price", "VOD.L", "Bid" },
            [1001] = new object[] { "Price", "BARC.L", "Ask" }
        };

        private readonly List<string> _connected = new List<string>();
        /// <summary>
        /// One topic, 1000, with value 1.5; the test compares this instance by reference.
        /// </summary>
        private readonly object[,] _data = { { 1000 }, { 1.5m } };
        private IRTDUpdateEvent _callback;
        private object[,] _handled;
        private int _heartbeats;

        [Fact]
        public void ClientConnectsTopicsHandsOnUpdatesAndBeats()
        {
            var watch = Stopwatch.StartNew();
            // With a 100 ms interval the third beat falls near 300 ms, so the 250 ms check leaves
            // slack for timer jitter.
            var client = new ProquoteRtdClient(this, _topics, this, 100);
            client.RequestTopics(true);
            Assert.Equal(new[] { "1000 Price VOD.L Bid True", "1001 Price BARC.L Ask True" }, _connected);

            _callback.UpdateNotify();
            Assert.Same(_data, _handled);

            // Heartbeat runs on a timer thread, so the count is read with Volatile and raised with
            // Interlocked.
            Assert.True(SpinWait.SpinUntil(() => Volatile.Read(ref _heartbeats) >= 3, 10000));
            Assert.True(watch.ElapsedMilliseconds >= 250);
            // Keeps the client, and through it the timer, reachable until the wait ends, since an
            // unreferenced Timer can be collected and stop firing.
            GC.KeepAlive(client);
        }

        [Fact]
        public void HandlerSendsKnownTopicsFormatted()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var handler = new ProquoteSocketRtdDataHandler("127.0.0.1", ((IPEndPoint)listener.LocalEndpoint).Port, "%Topic%|%StockCode%|%Function%|%NewValue%;", 0)
            {
                Topics = _topics
            };
            using TcpClient receiver = listener.AcceptTcpClient();

            // Known, null id, known, unknown id, null value.
            handler.Handle(new object[,] { { 1000, null, 1001, 999, 1001 }, { 1.5m, 2m, 3m, 4m, null } });
            handler.Close();
            // 1000 gives "Price|VOD.L|Bid|1.5;" and 1001 gives "...|3;", while the null id, the
            // unknown id 999 and the null value are dropped. ReadToEnd returns once Close ends the
            // connection.
            Assert.Equal("Price|VOD.L|Bid|1.5;Price|BARC.L|Ask|3;", new StreamReader(receiver.GetStream()).ReadToEnd());
        }

        public int ServerStart(IRTDUpdateEvent callback)
        {
            _callback = callback;
            return 1;
        }

        public object ConnectData(int topicId, object[] topicStrings, bool getNewValues)
        {
            _connected.Add(topicId + " " + string.Join(" ", topicStrings) + " " + getNewValues);
            return null;
        }

        public object[,] RefreshData()
        {
            return _data;
        }

        public int Heartbeat()
        {
            return Interlocked.Increment(ref _heartbeats);
        }

        public void Handle(object[,] rtdData)
        {
            _handled = rtdData;
        }

        public void Close()
        {
        }
    }
}
