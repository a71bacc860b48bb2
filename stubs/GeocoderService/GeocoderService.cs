// Stand-in for the geocoding web service that GeocoderHelper asks
// (http://where.yahooapis.com/geocode?q=...&appid=...), which cannot be reached here. It answers
// on 127.0.0.1 from its own small list of places (places.txt): the first place whose every
// non-empty field (street, city, state, postcode) appears in the query, as the latitude and
// longitude the helper reads in a ResultSet; an empty ResultSet when none does. A hosts-file
// line points the service's host name at 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Web;

namespace GeocoderService
{
	public sealed class Server : IDisposable
	{
		private readonly TcpListener listener;
		private readonly List<string[]> places;

		public Server(int port, string placesFile)
		{
			places = File.ReadAllLines(placesFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')).ToList();
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public static int Main(string[] args)
		{
			int port = args.Length > 0 ? int.Parse(args[0]) : 80;
			using (new Server(port, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "places.txt")))
			{
				Console.WriteLine("Geocoder stand-in listening on 127.0.0.1:" + port);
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
					StreamReader reader = new StreamReader(stream, Encoding.ASCII);
					string requestLine = reader.ReadLine() ?? "";
					while (!string.IsNullOrEmpty(reader.ReadLine())) { }

					string[] parts = requestLine.Split(' ');
					string target = parts.Length > 1 ? parts[1] : "/";
					int queryStart = target.IndexOf('?');
					string path = queryStart < 0 ? target : target.Substring(0, queryStart);
					string status = "200 OK", body;
					if (path.EndsWith("/geocode"))
					{
						string q = HttpUtility.ParseQueryString(queryStart < 0 ? "" : target.Substring(queryStart + 1))["q"] ?? "";
						body = ResultSet(Find(q));
					}
					else
					{
						status = "404 Not Found";
						body = "";
					}
					byte[] bytes = Encoding.UTF8.GetBytes(body);
					byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 " + status + "\r\nContent-Type: text/xml; charset=utf-8\r\nContent-Length: " + bytes.Length + "\r\nConnection: close\r\n\r\n");
					stream.Write(head, 0, head.Length);
					stream.Write(bytes, 0, bytes.Length);
				}
			}
		}

		/// <summary>
		/// The first place whose every non-empty field (street, city, state, postcode) is in the query.
		/// </summary>
		private string[] Find(string query)
		{
			string q = " " + query.ToLowerInvariant() + " ";
			return places.FirstOrDefault(p => p.Take(4).All(f => f.Length == 0 || q.Contains(" " + f.ToLowerInvariant() + " ")));
		}

		private static string ResultSet(string[] place)
		{
			StringBuilder sb = new StringBuilder("<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<ResultSet>");
			if (place != null)
			{
				sb.AppendFormat("<Result><latitude>{0}</latitude><longitude>{1}</longitude></Result>", SecurityElement.Escape(place[4]), SecurityElement.Escape(place[5]));
			}
			return sb.Append("</ResultSet>").ToString();
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
