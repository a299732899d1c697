/*
 * Marks an established connection: entering reports CONNECTION_ESTABLISHED to the parent machine,
 * and leaving disposes the queue given at construction, then reports CLIENT_DISCONNECTED.
 */
using System.Net.Sockets;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Mirroring.states {
    public class ConnectedState : State {

        private TcpMessageQueue _messageQueue;

        public ConnectedState(TcpMessageQueue messageQueue) {
            _messageQueue = messageQueue;
        }

        public override void OnEnterState() {
            SendMessage(Signals.CONNECTION_ESTABLISHED);
        }

        public override void OnExitState() {
            // The queue is released before the disconnect report, so the parent handles that
            // report afterwards.
            _messageQueue.Dispose();
            SendMessage(Signals.CLIENT_DISCONNECTED);
        }
    }
}
