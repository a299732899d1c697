/*
 * xUnit tests that run the messaging, task, serialization, mirroring and model classes over the
 * loopback interface and check what each side receives. Each test uses its own fixed ports in the
 * 47101 to 47142 range, so no two tests in the class bind the same socket. Waits are bounded:
 * BlockingCollection.TryTake and Task.Wait time out after five seconds, and Poll.Until gives up
 * after about five seconds. Assertions made after a wait are what report a failure. MirrorConfig
 * and WaitForEvent are shared by the Signals tests, which collect every reported event into a
 * BlockingCollection and read them in arrival order.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using ALDEREL.Framework;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization;
using Cyvirel.Utilities.Common.tasks;
using Cyvirel.Utilities.Mirroring;
using Xunit;

public class CommonTests
{
    [Fact]
    public void UdpMessengerTargetAcksAndCallbackGetsPeer()
    {
        // The two messengers get their port pair and their pair of names in opposite order, so
        // each one addresses the other. Setting BroadcastAddress to loopback keeps the traffic on
        // this machine.
        var a = new UdpMessenger(47101, 47102, "a", "b") { BroadcastAddress = IPAddress.Loopback };
        var b = new UdpMessenger(47102, 47101, "b", "a") { BroadcastAddress = IPAddress.Loopback };
        var got = new TaskCompletionSource<string>();
        var acked = new TaskCompletionSource<IPEndPoint>();
        // TrySetResult keeps only the first signal. The stress loop below sends 200 more messages
        // to the same listener, and SetResult would throw on the second one.
        b.SetMessageListener((signal, ep) => got.TrySetResult(signal));
        a.Start(); b.Start();
        try
        {
            // The true flag with a callback asks for an acknowledgement. The test expects the
            // callback to receive the acknowledging endpoint, which is b on loopback.
            a.BroadcastMessage("app", "b", "hello", true, ep => acked.TrySetResult(ep));
            Assert.True(got.Task.Wait(5000));
            Assert.Equal("hello", got.Task.Result);
            Assert.True(acked.Task.Wait(5000));
            Assert.Equal(IPAddress.Loopback, acked.Task.Result.Address);
            // Broadcasts from eight threads at once each keep their own Id, so each is acked.
            var acks = 0;
            // The barrier releases all eight threads together, so their sends overlap: 8 threads
            // times 25 sends gives the 200 acknowledgements expected below.
            var start = new Barrier(8);
            // Acknowledgement callbacks can run on several threads at once, so the counter is
            // raised with Interlocked rather than ++.
            void Send() { start.SignalAndWait(); for (var i = 0; i < 25; i++) a.BroadcastMessage("app", "b", "again", true, ep => Interlocked.Increment(ref acks)); }
            var threads = new Thread[8];
            for (var t = 0; t < 8; t++) (threads[t] = new Thread(Send)).Start();
            foreach (var t in threads) t.Join();
            Poll.Until(() => acks == 200);
            Assert.Equal(200, acks);
        }
        finally { a.Stop(); b.Stop(); }
    }

    [Fact]
    public void TcpQueueDeliversLinesInOrder()
    {
        var server = new TcpServer(47110);
        var lines = new BlockingCollection<string>();
        server.SetMessageListener((line, ep) => lines.Add(line));
        server.Start();
        try
        {
            // The queue is set up with three connection retries and pointed at the server's port
            // on loopback; the two lines must arrive in the order they were enqueued.
            var queue = new TcpMessageQueue { ConnectionRetryCount = 3, RemoteEndPoint = new IPEndPoint(IPAddress.Loopback, 47110) };
            queue.Enqueue("one"); queue.Enqueue("two");
            queue.Flush();
            // TryTake returns false if no line arrives within 5000 ms, which fails the assertion
            // instead of hanging the test.
            Assert.True(lines.TryTake(out var first, 5000));
            Assert.True(lines.TryTake(out var second, 5000));
            Assert.Equal(new[] { "one", "two" }, new[] { first, second });
            // A queue left at the default retry count still connects once.
            var plain = new TcpMessageQueue { RemoteEndPoint = new IPEndPoint(IPAddress.Loopback, 47110) };
            plain.Enqueue("three");
            plain.Flush();
            Assert.True(lines.TryTake(out var third, 5000));
            Assert.Equal("three", third);
        }
        finally { server.Stop(); }
    }

    /// <summary>
    /// Test implementation of IAsyncCall: Complete calls back with Value on the thread pool only
    /// when Answer is true, so a default Call never completes and produces the timeout case.
    /// </summary>
    class Call : IAsyncCall
    {
        public object Value; public bool Answer;
        public void Complete(Action<object> callback) { if (Answer) Task.Run(() => callback(Value)); }
    }

    [Fact]
    public async Task ToTaskGivesResultOrNullOnTimeout()
    {
        var utils = new TaskUtils();
        // The second argument bounds the wait. An answering call yields its value, and a silent
        // call yields null once the bound passes.
        Assert.Equal(42, await utils.ToTask(new Call { Value = 42, Answer = true }, 5));
        Assert.Null(await utils.ToTask(new Call(), 1));
    }

    [Fact]
    public void ConnectionMessageReadsBackAndOtherTextIsRefused()
    {
        var message = MessageReader.DeserializeMessage(MessageWriter.CreateServerConnectionMessage("127.0.0.1", 5000));
        Assert.Equal("127.0.0.1", message.ipAddress);
        Assert.Equal(5000, message.port);
        Assert.Throws<FormatException>(() => MessageReader.DeserializeMessage(MessageWriter.CreateResumeMessage()));
    }

    [Fact]
    public void DiscoveryWithoutServerReportsDiscoveryFailed()
    {
        var events = new BlockingCollection<string>();
        // Discovery resends every 100 ms inside a 500 ms timeout and nothing listens on 47120, so
        // the first event reported must be DISCOVERY_FAILED.
        var config = new Signals.Config { DiscoveryTimeout = TimeSpan.FromMilliseconds(500), DiscoveryMessageResendDelay = TimeSpan.FromMilliseconds(100), LocalPort = 47121, DiscoveryAddress = IPAddress.Loopback, MessageListener = events.Add };
        using (var signals = new Signals("app", "screen", 47120, config))
        {
            Assert.True(events.TryTake(out var e, 5000));
            Assert.Equal(Signals.DISCOVERY_FAILED, e);
        }
    }

    /// <summary>
    /// Shared Signals settings: a 5 s discovery timeout, resends every 200 ms, two TCP retries, and
    /// every event forwarded into the given collection.
    /// </summary>
    static Signals.Config MirrorConfig(int localPort, BlockingCollection<string> events)
    {
        return new Signals.Config { DiscoveryTimeout = TimeSpan.FromSeconds(5), DiscoveryMessageResendDelay = TimeSpan.FromMilliseconds(200), TcpConnectionRetryCount = 2, LocalPort = localPort, DiscoveryAddress = IPAddress.Loopback, MessageListener = events.Add };
    }

    /// <summary>
    /// Discards events until one starts with the expected text, so an event that carries extra text
    /// after its name still matches. Each take waits up to 5 s and fails the test with "no" plus
    /// the expected name if nothing comes.
    /// </summary>
    static void WaitForEvent(BlockingCollection<string> events, string expected)
    {
        string e = "";
        while (!e.StartsWith(expected)) Assert.True(events.TryTake(out e, 5000), "no " + expected);
    }

    [Fact]
    public void MirrorConnectsToTheScreenServerAndResumeArrives()
    {
        using (var server = new StandIn("MirrorServer", "47130 47131 47132 screen"))
        {
            var events = new BlockingCollection<string>();
            using (var signals = new Signals("app", "screen", 47130, MirrorConfig(47131, events)))
            {
                signals.Mirror();
                WaitForEvent(events, Signals.CONNECTION_ESTABLISHED);
                signals.Resume();
                Poll.Until(() => server.Text.Contains("Resume"));
                // Searching only after the first "[tcp" requires Resume to appear after the server
                // logged its TCP side. If "[tcp" is absent, IndexOf gives -1 and Substring throws,
                // which also fails the test.
                Assert.Contains("Resume", server.Text.Substring(server.Text.IndexOf("[tcp")));
                // Mirror again leaves the connection, then finds and connects to the server anew.
                signals.Mirror();
                // The order matters: the old connection must be reported closed before the new one
                // is reported established.
                WaitForEvent(events, Signals.CLIENT_DISCONNECTED);
                WaitForEvent(events, Signals.CONNECTION_ESTABLISHED);
            }
        }
    }

    [Fact]
    public void RefusedConnectionReportsConnectionFailedAndFallsBackToUdp()
    {
        // This messenger answers the "screen" signal with a connection message for port 47142,
        // where nothing listens. Signals' TCP connect is therefore refused.
        var screen = new UdpMessenger(47140, 47141, "screen", null) { BroadcastAddress = IPAddress.Loopback };
        var received = new BlockingCollection<string>();
        screen.SetMessageListener((signal, from) =>
        {
            received.Add(signal);
            if (signal == "screen")
                screen.BroadcastMessage("screen", null, MessageWriter.CreateServerConnectionMessage("127.0.0.1", 47142), true);
        });
        screen.Start();
        var events = new BlockingCollection<string>();
        try
        {
            using (var signals = new Signals("app", "screen", 47140, MirrorConfig(47141, events)))
            {
                // CONNECTION_FAILED is defined on SignalsDelegate, not on Signals.
                WaitForEvent(events, SignalsDelegate.CONNECTION_FAILED);
                signals.Resume();
                // After the refused connection, Resume must still reach the UDP messenger as JSON
                // beginning with the Resume type.
                WaitForEvent(received, "{\"type\":\"Resume\"");
            }
        }
        finally { screen.Stop(); }
    }

    [Fact]
    public void BrandWithModelsRoundTripsThroughXml()
    {
        var brand = new Brand { ID = 7, Name = "North", Code = "N", Models = new List<Model> { new Model { Name = "Ridge", IsTruck = true, Year = 2024 } } };
        // The helper writes the enclosing Brand element itself and lets WriteXml fill in its
        // content. ReadXml then reads that same wrapped form back.
        string Write(Brand b)
        {
            var sw = new StringWriter();
            using (var w = XmlWriter.Create(sw)) { w.WriteStartElement("Brand"); b.WriteXml(w); w.WriteEndElement(); }
            return sw.ToString();
        }
        var xml = Write(brand);
        var back = new Brand();
        back.ReadXml(XmlReader.Create(new StringReader(xml)));
        // Comparing the text written from the read-back copy catches any field or model that the
        // round trip lost; IsTruck is also checked directly.
        Assert.Equal(xml, Write(back));
        Assert.True(back.Models[0].IsTruck);
    }

    [Fact]
    public void ModelFeatureCloneCopiesItsFeatures()
    {
        var feature = new ModelFeature { ModelName = "Ridge", ModelFeatures = new List<VehicleFeature> { new VehicleFeature { Title = "Tow" } } };
        // Clone must copy the feature list and its items: renaming the clone's feature must leave
        // the original's title as "Tow".
        var clone = (ModelFeature)feature.Clone();
        clone.ModelFeatures[0].Title = "Changed";
        Assert.Equal("Tow", feature.ModelFeatures[0].Title);
    }
}
