/*
 * Accepts SMTP clients one at a time on a loopback port (the system chooses the port when 0 is
 * given) and answers just enough of the protocol for a sender. It sends a greeting, 250 to HELO,
 * EHLO and any other command, 354 and then 250 around DATA, and 221 on QUIT. Each message body is
 * added to Messages under a lock, because the serving thread adds to the list while tests read it.
 * Dispose stops the listener; AcceptTcpClient then throws, and the catch lets the thread end.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace Melvimex.Tests
{
	/// <summary>
	/// Receives mail on 127.0.0.1 for the tests and keeps each message's DATA text.
	/// </summary>
	public sealed class LocalSmtpServer : IDisposable
	{
		private readonly TcpListener listener;
		public readonly List<string> Messages = new List<string>();

		public LocalSmtpServer(int port = 0)
		{
			listener = new TcpListener(IPAddress.Loopback, port);
			// ReuseAddress lets a fixed port be bound again soon after an earlier server on it has
			// closed.
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public int Port { get { return ((IPEndPoint)listener.LocalEndpoint).Port; } }

		private void Serve()
		{
			try
			{
				while (true)
				{
					using (TcpClient client = listener.AcceptTcpClient())
					using (NetworkStream stream = client.GetStream())
					{
						StreamReader reader = new StreamReader(stream, Encoding.ASCII);
						StreamWriter writer = new StreamWriter(stream, Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
						writer.WriteLine("220 localhost ready");
						string line;
						while ((line = reader.ReadLine()) != null)
						{
							// Commands are upper-cased so that lower-case verbs match too.
							string command = line.ToUpperInvariant();
							if (command.StartsWith("DATA"))
							{
								writer.WriteLine("354 end with .");
								StringBuilder data = new StringBuilder();
								while ((line = reader.ReadLine()) != null && line != ".") data.AppendLine(line);
								lock (Messages) Messages.Add(data.ToString());
								writer.WriteLine("250 queued");
							}
							else if (command.StartsWith("QUIT")) { writer.WriteLine("221 bye"); break; }
							else if (command.StartsWith("EHLO") || command.StartsWith("HELO")) writer.WriteLine("250 localhost");
							else writer.WriteLine("250 OK");
						}
					}
				}
			}
			catch (Exception) { }
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
