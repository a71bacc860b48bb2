// Stand-in for the domain registrar's HTTPS API (the TLDServlet that Melvimex.PlanetDomainAPI posts to), which
// cannot be reached here. It listens on 127.0.0.1:443 with a certificate for the registrar's host
// names (see make-certificate), keeps its own users and domains (starting from registry.txt) and
// answers domain.lookup, user.verify, user.add and domain.register in key=value lines, each ended
// by CR LF.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Net.Sockets;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Web;

namespace Registrar
{
	public sealed class Server : IDisposable
	{
		private class User
		{
			public string ID, UserName, Password;
		}

		private readonly TcpListener listener;
		private readonly X509Certificate2 certificate;
		private readonly List<User> users = new List<User>();
		private readonly Dictionary<string, string> domains = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		private int nextUserID = 2000;

		public Server(int port, string certificateFile, string registryFile)
		{
			certificate = new X509Certificate2(certificateFile, "");
			foreach (string[] f in File.ReadAllLines(registryFile).Where(l => l.Trim().Length > 0 && !l.StartsWith("#")).Select(l => l.Split('|')))
			{
				if (f[0] == "user") users.Add(new User { ID = f[1], UserName = f[2], Password = f[3] });
				if (f[0] == "domain") domains[f[1]] = f[2];
			}
			listener = new TcpListener(IPAddress.Loopback, port);
			listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public static int Main(string[] args)
		{
			string here = AppDomain.CurrentDomain.BaseDirectory;
			int port = args.Length > 0 ? int.Parse(args[0]) : 443;
			string pfx = args.Length > 1 ? args[1] : Path.Combine(here, "..", "..", "..", "certs", "registrar.pfx");
			using (new Server(port, pfx, Path.Combine(here, "registry.txt")))
			{
				Console.WriteLine("Registrar stand-in listening on 127.0.0.1:" + port);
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
				try
				{
					using (client)
					using (SslStream ssl = new SslStream(client.GetStream()))
					{
						ssl.AuthenticateAsServer(certificate, false, SslProtocols.Tls12, false);
						string body = Encoding.UTF8.GetString(ReadRequestBody(ssl));
						byte[] reply = Encoding.UTF8.GetBytes(Answer(HttpUtility.ParseQueryString(body)));
						byte[] head = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/plain; charset=utf-8\r\nContent-Length: " + reply.Length + "\r\nConnection: close\r\n\r\n");
						ssl.Write(head);
						ssl.Write(reply);
					}
				}
				catch (Exception ex)
				{
					Console.Error.WriteLine("Registrar stand-in: " + ex.Message);
				}
			}
		}

		private static byte[] ReadRequestBody(Stream stream)
		{
			int length = 0;
			string line;
			while ((line = ReadLine(stream)).Length > 0)
			{
				if (line.StartsWith("Content-Length:", StringComparison.OrdinalIgnoreCase)) length = int.Parse(line.Substring(15).Trim());
			}
			byte[] body = new byte[length];
			for (int read = 0; read < length; )
			{
				int n = stream.Read(body, read, length - read);
				if (n <= 0) break;
				read += n;
			}
			return body;
		}

		private static string ReadLine(Stream stream)
		{
			StringBuilder sb = new StringBuilder();
			int b;
			while ((b = stream.ReadByte()) >= 0 && b != '\n') if (b != '\r') sb.Append((char)b);
			return sb.ToString();
		}

		/// <summary>
		/// Carries out one operation and gives its reply lines.
		/// </summary>
		private string Answer(NameValueCollection form)
		{
			string operation = form["operation"] ?? "";
			Dictionary<string, string> reply = new Dictionary<string, string>();
			string error = null;
			lock (users)
			{
				if (string.IsNullOrEmpty(form["admin.username"]) || string.IsNullOrEmpty(form["admin.password"]) || string.IsNullOrEmpty(form["reseller.id"]))
				{
					error = "101|Reseller authentication failed";
				}
				else if (operation == "domain.lookup")
				{
					reply["domain.name"] = form["domain.name"];
					reply["domain.status"] = domains.ContainsKey(form["domain.name"] ?? "") ? "UNAVAILABLE" : "AVAILABLE";
				}
				else if (operation == "user.verify")
				{
					User user = users.FirstOrDefault(u => u.UserName == form["user.username"] && u.Password == form["user.password"]);
					if (user == null) error = "301|Invalid user name or password";
					else { reply["user.id"] = user.ID; reply["user.username"] = user.UserName; }
				}
				else if (operation == "user.add")
				{
					string missing = new[] { "user.lastname", "user.firstname", "user.email", "user.username", "user.password" }.FirstOrDefault(k => string.IsNullOrEmpty(form[k]));
					if (missing != null) error = "302|Missing field " + missing;
					else if (users.Any(u => u.UserName == form["user.username"])) error = "303|The user name " + form["user.username"] + " is already taken";
					else
					{
						User user = new User { ID = (nextUserID++).ToString(), UserName = form["user.username"], Password = form["user.password"] };
						users.Add(user);
						reply["user.id"] = user.ID;
					}
				}
				else if (operation == "domain.register")
				{
					string domain = form["domain.name"] ?? "";
					reply["domain.name"] = domain;
					error = RegisterError(form, domain);
					if (error == null)
					{
						domains[domain] = form["owner.id"];
						reply["registration.status"] = "OK";
					}
					else
					{
						reply["registration.status"] = "ERROR - " + error.Split('|')[1];
					}
				}
				else
				{
					error = "100|Unknown operation " + operation;
				}
			}

			StringBuilder sb = new StringBuilder();
			sb.Append("operation=" + operation + "\r\n");
			sb.Append("success=" + (error == null ? "TRUE" : "FALSE") + "\r\n");
			sb.Append("comment=" + (error == null ? "Completed" : "Failed") + "\r\n");
			foreach (KeyValuePair<string, string> kv in reply) sb.Append(kv.Key + "=" + kv.Value + "\r\n");
			if (error != null) sb.Append("error.code.1=" + error.Split('|')[0] + "\r\nerror.desc.1=" + error.Split('|')[1] + "\r\n");
			return sb.ToString();
		}

		private string RegisterError(NameValueCollection form, string domain)
		{
			int period;
			if (domain.IndexOf('.') <= 0) return "401|Invalid domain name";
			if (domains.ContainsKey(domain)) return "402|The domain " + domain + " is not available";
			if (!users.Any(u => u.ID == form["owner.id"])) return "403|Unknown owner " + form["owner.id"];
			if (!int.TryParse(form["register.period"], out period) || period < 1 || period > 10) return "404|Invalid registration period";
			if (string.IsNullOrEmpty(form["ns.name.0"]) || string.IsNullOrEmpty(form["ns.name.1"])) return "405|Two name servers are needed";
			if (domain.EndsWith(".us") && (string.IsNullOrEmpty(form["us.intended_use"]) || string.IsNullOrEmpty(form["us.category"]))) return "406|A .us domain needs its intended use and nexus category";
			if (domain.EndsWith(".au") && (string.IsNullOrEmpty(form["au.registrant.name"]) || string.IsNullOrEmpty(form["au.org.type"]))) return "407|A .au domain needs its registrant name and organisation type";
			return null;
		}

		public void Dispose()
		{
			listener.Stop();
		}
	}
}
