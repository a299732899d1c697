/*
 * Buffers text lines in a thread-safe queue and sends them in batches over TCP. Flush opens a
 * connection if none is live, drains the queue as UTF-8 lines without a byte-order mark, then
 * closes the connection. The next Flush therefore always reconnects. Exceptions while connecting
 * or writing are swallowed.
 */
using System.Collections.Concurrent;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace Cyvirel.Utilities.Common.networking {
    public class TcpMessageQueue : System.IDisposable {
        private int _retryCount;
        private TcpClient _tcpClient;
        private ConcurrentQueue<string> _messageQueue;

        public int ConnectionRetryCount { private get; set; }
        public IPEndPoint RemoteEndPoint { private get; set; }

        public TcpMessageQueue() {
            _messageQueue = new ConcurrentQueue<string>();
        }

        public void Connect() {
            // One attempt, then up to ConnectionRetryCount retries. Each attempt takes a fresh client,
            // since a socket is not reusable after a failed connect on every platform.
            for (var i = 0; i <= ConnectionRetryCount; i++) {
                try {
                    _tcpClient = new TcpClient();
                    _tcpClient.Connect(RemoteEndPoint);
                    break;
                }
                catch {
                    System.Threading.Thread.Sleep(1);
                }
            }
        }

        public bool IsConnected => _tcpClient != null && _tcpClient.Connected;

        public void Disconnect() {
            _tcpClient?.Close();
        }

        public void Dispose() {
            Disconnect();
        }

        public void Enqueue(string message) {
            _messageQueue.Enqueue(message);
        }

        public void Flush() {
            try {
                if (_tcpClient == null || !_tcpClient.Connected) Connect();
                using (var stream = _tcpClient.GetStream())
                using (var writer = new StreamWriter(stream, new UTF8Encoding(false))) {
                    while (_messageQueue.TryDequeue(out var message)) {
                        writer.WriteLine(message);
                    }
                }
            }
            catch {
            }

            // Runs after both success and failure, so the client always ends closed and the next
            // Flush sees Connected as false and builds a new TcpClient.
            Disconnect();
        }
    }
}
