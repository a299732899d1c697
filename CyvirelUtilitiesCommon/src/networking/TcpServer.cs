/*
 * Accepts TCP connections on a port and reads newline-terminated text from each client on its own
 * thread-pool task. Each line goes to the registered listener with the client's remote endpoint.
 * Start launches a background accept loop, which IsStarted keeps running. Stop clears that flag,
 * closes the tracked clients and stops the listener, which ends the blocking accept with an
 * exception.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace Cyvirel.Utilities.Common.networking {
    public class TcpServer {
        private int _port;
        private TcpListener _tcpListener;
        private List<TcpClient> _connectedClients;
        private Action<string, IPEndPoint> _messageListener;

        public bool IsStarted { get; private set; }

        public TcpServer(int port) {
            _port = port;
            _connectedClients = new List<TcpClient>();
        }

        public void Start() {
            if (IsStarted) return;
            try {
                _tcpListener = new TcpListener(IPAddress.Any, _port);
                _tcpListener.Start();
                IsStarted = true;

                // The accept loop runs off the caller's thread, so Start returns as soon as the
                // listener is bound.
                Task.Run(() => {
                    try {
                        while (IsStarted) {
                            var tcpClient = _tcpListener.AcceptTcpClient();
                            // Clients are recorded under a lock because Stop walks the same list
                            // from another thread.
                            lock (_connectedClients) _connectedClients.Add(tcpClient);
                            Task.Run(() => HandleClient(tcpClient));
                        }
                    }
                    catch(SocketException ex) {
                        // Socket errors with code Interrupted (10004) end the loop without logging. Any
                        // other socket error is printed and also ends the loop.
                        if(ex.ErrorCode != (int)SocketError.Interrupted) {
                            Console.WriteLine($"SocketException in TcpServer.Start: {ex.Message}");
                        }
                    }
                    catch (Exception ex) {
                        Console.WriteLine($"Exception thrown in TcpServer.Start: {ex.Message}");
                    }
                });
            }
            catch (Exception ex) {
                Console.WriteLine($"Exception in TcpServer.Start: {ex.Message}");
            }
        }

        private void HandleClient(TcpClient tcpClient) {
            using(var stream = tcpClient.GetStream())
            using (var reader = new StreamReader(stream)) {
                while (IsStarted) {
                    var message = reader.ReadLine();
                    // ReadLine returns null once the peer closes its side, which ends this
                    // client's loop.
                    if (message == null) break;
                    // The listener runs on each client's own task, so calls for different clients
                    // can overlap.
                    _messageListener?.Invoke(message, tcpClient.Client.RemoteEndPoint as IPEndPoint);
                }
            }
            lock (_connectedClients) _connectedClients.Remove(tcpClient);
        }

        public void Stop() {
            IsStarted = false;
            // Closing the clients first breaks their pending reads, and stopping the listener then
            // unblocks AcceptTcpClient.
            lock (_connectedClients) _connectedClients.ForEach(client => client.Close());
            if(_tcpListener != null) _tcpListener.Stop();
        }

        public void SetMessageListener(Action<string, IPEndPoint> messageListener) { _messageListener = messageListener; }
    }
}
