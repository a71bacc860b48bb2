// Stand-in for the registries' whois servers, which cannot be reached here. It listens on
// 127.0.0.1 (port 43 by default), reads one query line and answers from its own small registry
// (domains.txt) in the plain "Key: value" form, or "No match for" a name it does not hold, then
// closes the connection. A server list that names 127.0.0.1 points the lookups at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace WhoisServer
{
	public sealed class Server : IDisposable
	{
		private readonly TcpListener listener;
		private readonly Dictionary<string, string[]> domains;

		public Server(int port, string domainsFile)
		{
			domains = File.ReadAllLines(domainsFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
				.Select(l => l.Split('|')).ToDictionary(f => f[0].ToLowerInvariant(), f => f.Skip(1).ToArray());
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 43;
			using (new Server(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "domains.txt")))
			{
				Console.WriteLine("Whois stand-in listening on 127.0.0.1:" + port);
				Thread.Sleep(Timeout.Infinite);
			}
			return 0;
		}

		private void Serve()
		{
			while (true)
			{
				TcpClient client;
				try { client = listener.AcceptTcpClient(); }
				catch (Exception) { return; }
				using (client)
				using (NetworkStream stream = client.GetStream())
				{
					string query = (new StreamReader(stream, Encoding.ASCII).ReadLine() ?? "").Trim();
					string[] fields;
					StringBuilder reply = new StringBuilder();
					if (domains.TryGetValue(query.ToLowerInvariant(), out fields))
					{
						reply.Append("Domain Name: " + query.ToUpperInvariant() + "\r\n");
						foreach (string field in fields) reply.Append(field + "\r\n");
					}
					else
					{
						reply.Append("No match for \"" + query.ToUpperInvariant() + "\".\r\n");
					}
					reply.Append(">>> Last update of whois database: " + DateTime.UtcNow.ToString("s") + "Z <<<\r\n");
					byte[] bytes = Encoding.ASCII.GetBytes(reply.ToString());
					stream.Write(bytes, 0, bytes.Length);
				}
			}
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
