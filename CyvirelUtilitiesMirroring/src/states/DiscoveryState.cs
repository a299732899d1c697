/*
 * Holds the discovery phase: SignalsDelegate enters it on construction and on Mirror, and disposes
 * it when the delegate is disposed. On entry it broadcasts the server name every retry delay until
 * a signal comes back, which it hands to the machine, or until the timeout, which it reports as
 * DISCOVERY_FAILED.
 */
using System.Threading;
using System;
using System.Net;
using System.Net.Sockets;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Mirroring.states{
    public class DiscoveryState : State, IDisposable {
        private string _appId;
        private string _serverName;
        private UdpMessenger _messenger;
        private TimeSpan _discoveryTimeout;
        private TimeSpan _retryDelay;
        private Timer _broadcastTimer;
        private Timer _timeoutTimer;
        
        /// <summary>
        /// Written by SignalsDelegate.HandleMessage from the parsed server message, just before the
        /// machine moves to the connecting state.
        /// </summary>
        public IPEndPoint RemoteEndPoint { get; set; }

        public DiscoveryState(string appId, string serverName, int port, TimeSpan discoveryTimeout, TimeSpan retryDelay, int localPort, IPAddress broadcastAddress) {
            _appId = appId;
            _serverName = serverName;
            _discoveryTimeout = discoveryTimeout;
            _retryDelay = retryDelay;
            _messenger = new UdpMessenger(localPort, port, appId, serverName) { RetryDelay = retryDelay, BroadcastAddress = broadcastAddress };
            _messenger.SetMessageListener((signal, remoteEndPoint) => {
                StopTimers();
                SendMessage(signal);
            });
        }

        public override void OnEnterState() {
            RemoteEndPoint = null;
            _messenger.Start();
            var period = _retryDelay > TimeSpan.Zero ? _retryDelay : Timeout.InfiniteTimeSpan;
            _broadcastTimer = new Timer(_ => Broadcast(_serverName), null, TimeSpan.Zero, period);
            _timeoutTimer = new Timer(_ => {
                StopTimers();
                SendMessage(SignalsDelegate.DISCOVERY_FAILED);
            }, null, _discoveryTimeout, Timeout.InfiniteTimeSpan);
        }

        public override void OnExitState() {
            StopTimers();
            _messenger.Stop();
        }

        /// <summary>
        /// Also carries signals to the server when TCP is not to be had.
        /// </summary>
        public void Broadcast(string signal) {
            _messenger.BroadcastMessage(_appId, _serverName, signal, true);
        }

        private void StopTimers() {
            _broadcastTimer?.Dispose();
            _timeoutTimer?.Dispose();
        }

        public void Dispose() {
            StopTimers();
            _messenger.Stop();
        }
    }
}
