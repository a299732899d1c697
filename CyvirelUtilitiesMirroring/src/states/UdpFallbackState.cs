/*
 * Defines a UDP fallback state whose enter and exit hooks do nothing.
 */
using System.Net.Sockets;
using Cyvirel.Utilities.Common.networking;

namespace Cyvirel.Utilities.Mirroring.states {
    public class UdpFallbackState : State {

        public override void OnEnterState() {
        }

        public override void OnExitState() {
        }
    }
}
