/*
 * The mirror protocol's messages: each is one line of JSON, so TcpServer and TcpMessageQueue carry
 * one message a line, and a UDP signal carries one whole message.
 */
namespace Cyvirel.Utilities.Common.serialization.generated {
    public class ServerConnectionMessage {
        public string type { get; set; } = "ServerConnection";
        public string ipAddress { get; set; }
        public int port { get; set; }
    }

    public class SignalMessage {
        public string type { get; set; }
        public long timestamp { get; set; }
    }
}
