/*
 * Holds the TCP connecting phase: it keeps the message queue it was given and an attempt limit
 * that SignalsDelegate sets from Config.TcpConnectionRetryCount; its enter and exit hooks do
 * nothing.
 */
using System.Net.Sockets;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Mirroring.states {
    public class ConnectingState : State {

        public int ConnectionAttemptsBeforeError { get; set; }
        
        private int _retryCount = 3;
        private TcpMessageQueue _messageQueue;

        public ConnectingState(TcpMessageQueue messageQueue) {
            _messageQueue = messageQueue;
        }

        public override void OnEnterState() {
            
        }

        public override void OnExitState() {
            
        }
    }
}
