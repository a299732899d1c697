/*
 * Drives the mirroring lifecycle as a state machine: the constructor builds one instance of each
 * state, copies the config into them and enters discovery immediately. States report back through
 * SendMessage, which reaches HandleMessage; it parses the text as a server connection description,
 * stores the endpoint on the discovery state and moves to connecting. Mirror restarts discovery,
 * while Resume and Heartbeat build protocol messages with MessageWriter and hand them to
 * BroadcastSignal. The state objects are created once and reused across transitions.
 */
using System;
using System.Net;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization;
using Cyvirel.Utilities.Common.serialization.generated;
using Cyvirel.Utilities.Mirroring.states;

namespace Cyvirel.Utilities.Mirroring {
    public class SignalsDelegate : StateMachine, IDisposable {

        /// <summary>
        /// Aliases of the Signals event names so this class and the states share one value;
        /// CONNECTION_FAILED has its own value, distinct from Signals.TCP_CONNECTION_FAILED.
        /// </summary>
        public const String DISCOVERY_COMPLETE = Signals.DISCOVERY_COMPLETE;
        public const String DISCOVERY_FAILED = Signals.DISCOVERY_FAILED;
        public const String CONNECTION_ESTABLISHED = Signals.CONNECTION_ESTABLISHED;
        public const String CONNECTION_FAILED = "CONNECTION_FAILED";
        public const String MAX_CONNECTION_CYCLES = Signals.MAX_CONNECTION_CYCLES;
        public const String CLIENT_DISCONNECTED = Signals.CLIENT_DISCONNECTED;
        
        private DiscoveryState _discoveryState;
        private ConnectedState _connectedState;
        private ConnectingState _connectingState;
        private UdpFallbackState _udpFallbackState;
        private ErrorState _errorState;
        private TcpMessageQueue _messageQueue;

        private Int32 _port;
        private String _appId;
        private String _serverName;
        private Action<String> _messageListener;

        public SignalsDelegate(String appId, String serverName, int port, Signals.Config config) {
            _port = port;
            _serverName = serverName;
            _appId = appId;
            _messageListener = config.MessageListener;

            // Config values are copied here, so changing the Config object afterwards does not
            // affect these states.
            _messageQueue = new TcpMessageQueue();
            _discoveryState = new DiscoveryState(appId, serverName, port, config.DiscoveryTimeout, config.DiscoveryMessageResendDelay, config.LocalPort > 0 ? config.LocalPort : port, config.DiscoveryAddress);
            _connectingState = new ConnectingState(_messageQueue);
            _udpFallbackState = new UdpFallbackState();
            // Entering the error state calls UdpFallbackMessage with that state's ErrorMessage.
            _errorState = new ErrorState(UdpFallbackMessage);
            _connectedState = new ConnectedState(_messageQueue);

            // Set after construction; with a default Config this is 0.
            _connectingState.ConnectionAttemptsBeforeError = config.TcpConnectionRetryCount;

            // CurrentState is still null here, so no exit hook runs and only
            // DiscoveryState.OnEnterState executes during construction.
            TransitionToState(_discoveryState);
        }

        /// <summary>
        /// Called by states through SendMessage. Connection progress and errors move the machine or
        /// go to the client; any other text is parsed as a server connection description whose
        /// ipAddress and port become the RemoteEndPoint kept on the discovery state.
        /// </summary>
        public override void HandleMessage(string message) {
            if (message == CONNECTION_ESTABLISHED && CurrentState == _connectingState) {
                TransitionToState(_connectedState);
                return;
            }
            if (message == CONNECTION_ESTABLISHED || message == CLIENT_DISCONNECTED) {
                _messageListener?.Invoke(message);
                return;
            }
            if (message == DISCOVERY_FAILED || message == CONNECTION_FAILED) {
                _errorState.ErrorMessage = message;
                TransitionToState(_errorState);
                return;
            }
            // try to deserialize message.
            // - only supported message at this point is connection from client.
            var serverConnectionMessage = MessageReader.DeserializeMessage(message);
            // IPAddress.Parse throws FormatException for text that is not an IP address, leaving
            // the method before any transition or listener call.
            _discoveryState.RemoteEndPoint = new IPEndPoint(IPAddress.Parse(serverConnectionMessage.ipAddress), serverConnectionMessage.port);
            _messageQueue.RemoteEndPoint = _discoveryState.RemoteEndPoint;
            // Runs the discovery state's exit hook, then the connecting state's enter hook, before
            // the listener is told.
            TransitionToState(_connectingState);
            
            // if everything is successful, notify client signals is mirroring
            if (_messageListener != null) {
                _messageListener("Message from client");
            }
        }

        // method should only be called by client.
        public void Mirror() {
            // TransitionToState does not compare states, so calling this while discovery is
            // current still runs its OnExitState and then OnEnterState.
            TransitionToState(_discoveryState);
        }

        // method should only be called by client.
        public void Resume() {
            // Resume and Heartbeat differ only in which MessageWriter message they pass to
            // BroadcastSignal.
            BroadcastSignal(MessageWriter.CreateResumeMessage());
        }

        // method should only be called by client.
        public void Heartbeat() {
            BroadcastSignal(MessageWriter.CreateHeartbeatMessage());
        }

        // Over TCP once connected; over UDP to the server when the TCP connection failed.
        private void BroadcastSignal(string signal) {
            if (CurrentState == _connectedState) {
                _messageQueue.Enqueue(signal);
                _messageQueue.Flush();
            }
            else if (CurrentState == _udpFallbackState) {
                _discoveryState.Broadcast(signal);
            }
        }

        // A failed TCP connection leaves the UDP fallback in use; then the error goes to the client.
        private void UdpFallbackMessage(String message) {
            if (message == CONNECTION_FAILED) {
                TransitionToState(_udpFallbackState);
            }
            _messageListener?.Invoke(message);
        }

        /// <summary>
        /// Frees the discovery state's sockets and the queue's connection.
        /// </summary>
        public void Dispose() {
            if (_discoveryState != null) {
                _discoveryState.Dispose();
            }
            _messageQueue.Dispose();
        }
    }
}
