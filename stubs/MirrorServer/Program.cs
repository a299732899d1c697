/*
 * Stand-in for the mirror screen server, an outside program: answers discovery for its name with
 * its connection message through the project's UdpMessenger, accepts the app's TCP connection with
 * the project's TcpServer and prints each message it gets. Everything stays on 127.0.0.1.
 * Usage: MirrorServer <udp port> <app's udp port> <tcp port> [name]
 */
using System;
using System.Net;
using System.Threading;
using Cyvirel.Utilities.Common.networking;
using Cyvirel.Utilities.Common.serialization;

class Program
{
	static void Main(string[] args)
	{
		int udpPort = int.Parse(args[0]), appPort = int.Parse(args[1]), tcpPort = int.Parse(args[2]);
		string name = args.Length > 3 ? args[3] : "ALDEREL-Screen";

		var tcp = new TcpServer(tcpPort);
		tcp.SetMessageListener((line, from) => Console.WriteLine("[tcp " + from + "] " + line));
		tcp.Start();

		var udp = new UdpMessenger(udpPort, appPort, name, null) { BroadcastAddress = IPAddress.Loopback };
		udp.SetMessageListener((signal, from) =>
		{
			Console.WriteLine("[udp " + from + "] " + signal);
			if (signal == name)
				udp.BroadcastMessage(name, null, MessageWriter.CreateServerConnectionMessage("127.0.0.1", tcpPort), true);
		});
		udp.Start();
		Console.WriteLine("Mirror screen server stand-in \"" + name + "\": udp 127.0.0.1:" + udpPort + ", tcp 127.0.0.1:" + tcpPort);
		Thread.Sleep(Timeout.Infinite);
	}
}
