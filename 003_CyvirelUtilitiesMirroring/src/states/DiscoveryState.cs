/*
 * Holds the discovery phase: SignalsDelegate enters it on construction and on Mirror, and disposes
 * it when the delegate is disposed.
 */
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
        
        /// <summary>
        /// Written by SignalsDelegate.HandleMessage from the parsed server message, just before the
        /// machine moves to the connecting state.
        /// </summary>
        public IPEndPoint RemoteEndPoint { get; set; }

        public DiscoveryState(string appId, string serverName, int port, TimeSpan discoveryTimeout, TimeSpan retryDelay) {
        }
        
        public override void OnEnterState() {
        }

        public override void OnExitState() {
        }
        
        public void Dispose() {
        }
    }
}
