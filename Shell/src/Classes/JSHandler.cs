/*
 * Receives messages that page scripts post to a registered WebKit message handler and writes each
 * message body to the console.
 */
using System;
using Foundation;
using UIKit;
using WebKit;

namespace Shell.Classes
{
    public class JSHandler : WKScriptMessageHandler
    {
        public override void DidReceiveScriptMessage(WKUserContentController userContentController, WKScriptMessage message)
        {
            Console.WriteLine("Received message from JSHandler");
            Console.WriteLine(message.Body.ToString());
        }
    }
}
