/*
 * Writes the mirror protocol's messages as single lines of JSON.
 */
using System;
using System.Text.Json;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Common.serialization {
    public static class MessageWriter {
        public static string CreateResumeMessage() { return CreateSignal("Resume"); }

        public static string CreateHeartbeatMessage() { return CreateSignal("Heartbeat"); }

        public static string CreateServerConnectionMessage(string ipAddress, int port) {
            // The type is not set here; it keeps its default "ServerConnection", which is the
            // value MessageReader requires.
            return JsonSerializer.Serialize(new ServerConnectionMessage { ipAddress = ipAddress, port = port });
        }

        private static string CreateSignal(string type) {
            // The timestamp is DateTime.UtcNow in ticks (100-nanosecond units), read afresh on
            // each call, so two signals of the same type can differ only in it.
            return JsonSerializer.Serialize(new SignalMessage { type = type, timestamp = DateTime.UtcNow.Ticks });
        }
    }
}
