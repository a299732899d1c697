/*
 * Holds the TCP connecting phase: it keeps the message queue it was given and the retries after
 * the first attempt, which SignalsDelegate sets from Config.TcpConnectionRetryCount. Entering
 * connects the queue to its remote endpoint and reports CONNECTION_ESTABLISHED or CONNECTION_FAILED
 * to the machine.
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
            _messageQueue.ConnectionRetryCount = ConnectionAttemptsBeforeError;
            _messageQueue.Connect();
            SendMessage(_messageQueue.IsConnected ? Signals.CONNECTION_ESTABLISHED : SignalsDelegate.CONNECTION_FAILED);
        }

        public override void OnExitState() {
            
        }
    }
}
