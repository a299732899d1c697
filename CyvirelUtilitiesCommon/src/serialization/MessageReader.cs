/*
 * Reads a server's connection message; text that is not one throws a FormatException.
 */
using System;
using System.Text.Json;
using Cyvirel.Utilities.Common.serialization.generated;

namespace Cyvirel.Utilities.Common.serialization {
    public static class MessageReader {
        public static ServerConnectionMessage DeserializeMessage(string message) {
            try {
                var result = JsonSerializer.Deserialize<ServerConnectionMessage>(message);
                // The type check turns away JSON that parses but is some other message, such as a
                // signal with type "Resume".
                if (result != null && result.type == "ServerConnection") return result;
            }
            catch (JsonException) {
            }
            // Malformed JSON, the literal null and a wrong type all end here, with the raw text in
            // the message.
            throw new FormatException("Not a server connection message: " + message);
        }
    }
}
