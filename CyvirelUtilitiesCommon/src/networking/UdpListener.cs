/*
 * Receives UDP datagrams on a port and hands each payload and sender endpoint to the registered
 * listener. A background loop keeps a single pending ReceiveAsync and waits on it in 10-second
 * slices. Stop cancels the token and closes the socket.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Threading;

namespace Cyvirel.Utilities.Common.networking {
    public class UdpListener
    {
        private int _port;
        private UdpClient _listener;
        private CancellationTokenSource _tokenSource;
        private Action<byte[], IPEndPoint> _messageListener;

        public UdpListener(int port) {
            _port = port;
        }

        public void Start() {
            _tokenSource = new CancellationTokenSource();
            _listener = new UdpClient(_port);
            Task.Run(async () => {
                Task<UdpReceiveResult> task = null;
                while (true) {
                    if (task == null) task = _listener.ReceiveAsync();
                    // After a timeout or a cancelled delay, task still holds the same pending
                    // receive, so it is awaited again instead of starting a second ReceiveAsync.
                    if (task != await Task.WhenAny(task, Task.Delay(TimeSpan.FromSeconds(10), _tokenSource.Token))) continue;
                    var result = task.Result;
                    // Clearing task makes the next pass start a fresh receive.
                    task = null;
                    // Awaiting the handler means datagrams are delivered one at a time in arrival
                    // order. The listener must be set before the first datagram arrives. A handler
                    // that throws loses its datagram, not the loop.
                    try {
                        await Task.Run(() => _messageListener(result.Buffer, result.RemoteEndPoint));
                    }
                    catch (Exception) {
                    }
                }
            });
        }

        public void Stop() {
            _tokenSource.Cancel();
            _listener.Close();
        }

        public void SetMessageListener(Action<byte[], IPEndPoint> listener) { _messageListener = listener; }
    }
}
