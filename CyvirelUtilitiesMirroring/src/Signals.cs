/*
 * Exposes the client entry point: Signals builds a SignalsDelegate from the app id, server name,
 * port and settings, then forwards Mirror, Resume, Heartbeat and Dispose to it. The delegate is
 * created once in the constructor and kept for the object's lifetime, so each public call reaches
 * the same state machine. The string constants name the progress, failure and disconnect events
 * that are passed around as plain strings.
 */
using System;
using System.Net;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Mirroring {
    
    /// Logical Model of Signals Lifecycle:
    ///     - Signals is a mirroring library which attempts to mirror a client application
    ///       (uniquely identified by it's <code>appId</code> to a server.
    ///     - Client instantiates Signals either
    ///       - On client launch, or support user-controlled connection via some connection processes
    ///     - Client then instructs Signals to mirror to a particular named server
    ///     - Signals performs discovery via a broadcast message in order to attempt to obtain 
    ///       the IP Endpoint of the server. 
    ///     - Once the IP Endpoint of the server is known, Signals connects to the server.
    ///     - Once the client has been notified of the successful connection, clients 
    ///       are expected to immediately call <code>Resume()</code> as a best practice.
    public class Signals : IDisposable {
        /// <summary>
        /// Event names; SignalsDelegate aliases most of these and ConnectedState sends two of them,
        /// so changing a value here changes what those classes send.
        /// </summary>
        public const string TCP_CONNECTION_FAILED = "TCP_CONNECTION_FAILED";
        public const string DISCOVERY_COMPLETE = "DISCOVERY_COMPLETE";
        public const string DISCOVERY_FAILED = "DISCOVERY_FAILED";
        public const string CONNECTION_ESTABLISHED = "CONNECTION_ESTABLISHED";
        public const string MAX_CONNECTION_CYCLES = "MAX_CONNECTION_CYCLES";
        public const string CLIENT_DISCONNECTED = "CLIENT_DISCONNECTED";

        private readonly string _appId;
        private readonly IPEndPoint _endpoint;
        private readonly string _serverName;
        private SignalsDelegate _signalsDelegate;
        
        /// <summary>
        /// A null config is replaced by a default Config, whose timeouts are TimeSpan.Zero, retry
        /// count 0 and listener null; the delegate copies these values once, at construction.
        /// </summary>
        public Signals(string appId, string serverName, int port, Config config) {
            if (config == null) {
                config = new Config();
            }

            _appId = appId;
            _serverName = serverName;
            // Constructing the delegate already enters its discovery state, so discovery setup
            // begins before Mirror is ever called.
            _signalsDelegate = new SignalsDelegate(appId, serverName, port, config);
        }
        
        /// <summary>
        /// Mirror re-enters the delegate's discovery state, running the current state's exit hook
        /// first.
        /// </summary>
        public void Mirror() {
            _signalsDelegate.Mirror();
        }

        public void Resume() {
            _signalsDelegate.Resume();
        }

        public void Heartbeat() {
            _signalsDelegate.Heartbeat();
        }

        private void BroadcastSignal(string signal) {
            _signalsDelegate.Heartbeat();
        }

        public void Dispose() {
            if(_signalsDelegate != null) {
                _signalsDelegate.Dispose();
            }
        }

        /// <summary>
        /// Settings read once by the SignalsDelegate constructor: the discovery timeout and resend
        /// delay go to DiscoveryState, the retry count to ConnectingState, and MessageListener is
        /// called by the delegate after it handles a server connection message.
        /// </summary>
        public class Config {
            public TimeSpan DiscoveryTimeout { get; set; }
            public TimeSpan DiscoveryMessageResendDelay { get; set; }
            public int TcpConnectionRetryCount { get; set; }
            public Action<string> MessageListener { get; set; }
            /// <summary>
            /// This client's UDP listen port (0: the server's port) and where discovery goes.
            /// </summary>
            public int LocalPort { get; set; }
            public IPAddress DiscoveryAddress { get; set; } = IPAddress.Broadcast;
        }
    }

}
