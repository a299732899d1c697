/*
 * Exchanges short text signals over UDP broadcast, with acknowledgements and retries.
 * BroadcastMessage serializes a Message and sends it to the broadcast address on the remote port.
 * When an ack is required, it also keeps the message in _sentMessages under its Id. Incoming
 * datagrams arrive through UdpListener on the local port and are parsed in ToBytes field order.
 * "ACK" signals settle pending entries, and any other signal is answered with an ACK and passed to
 * the listener. Overdue messages are resent only when another BroadcastMessage call triggers the
 * check.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;

namespace Cyvirel.Utilities.Common.networking {
    public class UdpMessenger
    {
        /// <summary>
        /// Written first into every datagram, and ProcessMessage drops any datagram whose leading
        /// string differs.
        /// </summary>
        public const string MESSAGE_PREFIX = "MIRv1";

        private int _localListenPort;
        private int _remoteListenPort;
        private int _counter;
        private UdpClient _sender;
        private UdpListener _listener;
        /// <summary>
        /// Pending messages keyed by Id. An entry leaves when a matching ACK arrives or after
        /// RetryCount rebroadcasts.
        /// </summary>
        private ConcurrentDictionary<int, Message> _sentMessages;
        private string _serverName;
        private string _targetServerName;

        private Action<string, IPEndPoint> _messageListener;
        private Action _errorHandler;

        /// <summary>
        /// With the defaults of 30 seconds and 3, a message goes out once plus up to three
        /// rebroadcasts, each at least 30 seconds after the previous send, and is dropped at the
        /// next check after that.
        /// </summary>
        public TimeSpan RetryDelay { private get; set; }
        public int RetryCount { get; set; }
        public bool IsStarted { get; private set; }
        /// <summary>
        /// Where broadcasts and rebroadcasts go; runs on one machine point it at 127.0.0.1.
        /// </summary>
        public IPAddress BroadcastAddress { get; set; } = IPAddress.Broadcast;

        public UdpMessenger(int localListenPort, int remoteListenPort, string serverName, string targetServerName) {
            RetryDelay = TimeSpan.FromSeconds(30);
            RetryCount = 3;
            _localListenPort = localListenPort;
            _listener = new UdpListener(_localListenPort);
            _remoteListenPort = remoteListenPort;
            // EnableBroadcast lets the socket send to IPAddress.Broadcast.
            _sender = new UdpClient { EnableBroadcast = true };
            _sentMessages = new ConcurrentDictionary<int, Message>();
            _serverName = serverName;
            _targetServerName = targetServerName;
        }

        public void Start() {
            if (IsStarted) return;
            _listener.SetMessageListener((buffer, remoteEndPoint) => ProcessMessage(buffer, remoteEndPoint));
            _listener.Start();
            IsStarted = true;
        }

        public void Stop() {
            if (!IsStarted) return;
            _listener.Stop();
            IsStarted = false;
        }

        private void ProcessMessage(byte[] messageBuffer, IPEndPoint remoteEndPoint) {
            // Reads must follow exactly the order ToBytes writes, because BinaryReader strings are
            // length-prefixed and nothing else marks field boundaries.
            if (messageBuffer == null) return;
            var message = new Message();
            try {
                using(var stream = new MemoryStream(messageBuffer))
                using(var reader = new BinaryReader(stream)) {
                    message.MessagePrefix = reader.ReadString();
                    if (message.MessagePrefix != MESSAGE_PREFIX) return;
                    message.Id = reader.ReadInt32();
                    message.IsBroadcast = reader.ReadBoolean();
                    message.Timestamp = DateTime.FromBinary(reader.ReadInt64());
                    message.RetryCount = reader.ReadInt32();
                    message.AppId = reader.ReadString();
                    message.SenderName = reader.ReadString();
                    message.TargetServerName = reader.ReadString();
                    message.Signal = reader.ReadString();
                }
            }
            catch (Exception ex) when (ex is IOException || ex is FormatException || ex is ArgumentException) {
                _errorHandler?.Invoke();
                return;
            }

            if(message.Signal == "ACK") {
                AckReceived(message.Id, remoteEndPoint);
            }
            else {
                // The reply reuses the received Id, which lets the original sender match it in
                // AckReceived. SendAck turns the signal into "ACK", so the listener gets it first.
                var signal = message.Signal;
                SendAck(message, remoteEndPoint);
                _messageListener?.Invoke(signal, remoteEndPoint);
            }
        }

        public void BroadcastMessage(string appId, string targetServerName, string signal, bool isAckRequired, Action<IPEndPoint> ackCallback = null) {
            var message = new Message();
            message.SenderName = _serverName;
            message.AppId = appId;
            message.TargetServerName = targetServerName;
            message.MessagePrefix = MESSAGE_PREFIX;
            message.Timestamp = DateTime.Now;
            message.IsBroadcast = true;
            message.Signal = signal;
            // Ids come from the incremented counter, so the first broadcast gets 1.
            message.Id = Interlocked.Increment(ref _counter);
            message.AckCallback = ackCallback;
            // Untracked messages are never resent, and their ackCallback is never invoked.
            if (isAckRequired) _sentMessages[message.Id] = message;

            // The resend check rides on each broadcast rather than on a timer.
            Task.Run(() => ResendOverdueMessages());

            var buffer = message.ToBytes();
            // The buffer is passed as task state and sent on a background task, so this method
            // returns before the datagram is sent.
            Task.Factory.StartNew(messageBuffer => _sender.Send(messageBuffer as byte[], (messageBuffer as byte[]).Length, new IPEndPoint(BroadcastAddress, _remoteListenPort)), buffer);
        }

        private void ResendOverdueMessages() {
            if (!_sentMessages.Any()) {
                return;
            }
            // A message is overdue once Timestamp + RetryDelay <= now; one stamped at t=0 with the
            // 30-second default qualifies from t=30. One check runs at a time, so an overdue message
            // is resent once.
            lock (_sentMessages) foreach(var message in _sentMessages.Values.Where(m => m.Timestamp + RetryDelay <= DateTime.Now)) {
                if(message.RetryCount >= RetryCount) {
                    _sentMessages.TryRemove(message.Id, out _);
                }
                else {
                    RebroadcastMessage(message);
                }
            }
        }

        private void RebroadcastMessage(Message message) {
            // The updated count and timestamp are serialized into the resent datagram, and the new
            // timestamp restarts the delay.
            message.RetryCount++;
            message.Timestamp = DateTime.Now;
            var buffer = message.ToBytes();
            try {
                _sender.Send(buffer, buffer.Length, new IPEndPoint(BroadcastAddress, _remoteListenPort));
            }
            catch (SocketException) {
                _errorHandler?.Invoke();
            }
        }

        private void SendAck(Message message, IPEndPoint remoteEndPoint) {
            // Changes the received message in place: the sender name becomes this server's name,
            // the target becomes the configured target, and the signal becomes "ACK".
            message.SenderName = _serverName;
            message.TargetServerName = _targetServerName;
            message.Timestamp = DateTime.Now;
            message.Signal = "ACK";

            var buffer = message.ToBytes();
            // Replies to the sender's IP address but on _remoteListenPort, not on the datagram's
            // source port.
            Task.Factory.StartNew(messageBuffer => _sender.Send(messageBuffer as byte[], (messageBuffer as byte[]).Length, new IPEndPoint(remoteEndPoint.Address, _remoteListenPort)), buffer);
       }

        private void AckReceived(int messageId, IPEndPoint remoteEndPoint) {
            // ACKs for ids that are not pending are ignored. That covers ids never tracked,
            // already acknowledged, or dropped after their retries.
            if (!_sentMessages.TryGetValue(messageId, out var message)) return;
            // The callback receives the endpoint of whichever peer acknowledged first.
            message.AckCallback?.Invoke(remoteEndPoint);
            _sentMessages.TryRemove(messageId, out _);
        }

        public void SetMessageListener(Action<string, IPEndPoint> messageListener) { _messageListener = messageListener; }
        public void SetErrorHandler(Action errorHandler) { _errorHandler = errorHandler; }

        /// <summary>
        /// Holds the wire fields plus a local AckCallback that ToBytes does not serialize.
        /// </summary>
        class Message {
            public string MessagePrefix { set; get; }
            public int Id { set; get; }
            public bool IsBroadcast { set; get; }
            public DateTime Timestamp { set; get; }
            public int RetryCount { set; get; }
            public string AppId { set; get; }
            public string SenderName { set; get; }
            public string TargetServerName { set; get; }
            public string Signal { set; get; }
            public Action<IPEndPoint> AckCallback { set; get; }

            public byte[] ToBytes() {
                using (var stream = new MemoryStream())
                using (var writer = new BinaryWriter(stream)) {
                    // Null strings are written as empty, because BinaryWriter.Write(string)
                    // rejects null.
                    writer.Write(MessagePrefix ?? string.Empty);
                    writer.Write(Id);
                    writer.Write(IsBroadcast);
                    // ToBinary keeps the DateTime kind, which ProcessMessage restores with
                    // FromBinary.
                    writer.Write(Timestamp.ToBinary());
                    writer.Write(RetryCount);
                    writer.Write(AppId ?? string.Empty);
                    writer.Write(SenderName ?? string.Empty);
                    writer.Write(TargetServerName ?? string.Empty);
                    writer.Write(Signal ?? string.Empty);
                    writer.Flush();
                    return stream.ToArray();
                }
            }
        }
    }
}
