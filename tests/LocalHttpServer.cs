/*
 * Serves HTTP on a free loopback port, with one background thread that takes requests one at a
 * time and passes each to the handler. The handler writes its reply with Write or reads the
 * request with ReadBody, and the loop then closes the response itself. Dispose closes the
 * listener, which makes the waiting GetContext throw and so ends the thread.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace Melvimex.Tests
{
	/// <summary>
	/// A small HTTP server on 127.0.0.1 for the tests: each request is answered by the handler.
	/// </summary>
	public sealed class LocalHttpServer : IDisposable
	{
		private readonly HttpListener listener = new HttpListener();
		private readonly Thread thread;

		public LocalHttpServer(Action<HttpListenerContext> handler)
		{
			// Binding to port 0 lets the system choose a free port; its number is kept, and the
			// probe is stopped so HttpListener can use that port.
			TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			Port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			listener.Prefixes.Add(Url);
			listener.Start();
			thread = new Thread(() =>
			{
				while (listener.IsListening)
				{
					HttpListenerContext context;
					try { context = listener.GetContext(); }
					catch (Exception) { return; }
					try { handler(context); }
					catch (Exception) { context.Response.StatusCode = 500; }
					try { context.Response.Close(); } catch (Exception) { }
				}
			}) { IsBackground = true };
			thread.Start();
		}

		public int Port { get; private set; }

		public string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

		public static void Write(HttpListenerContext context, byte[] body)
		{
			// The length is set before the body is written, so the response carries a fixed
			// Content-Length.
			context.Response.ContentLength64 = body.Length;
			context.Response.OutputStream.Write(body, 0, body.Length);
		}

		public static string ReadBody(HttpListenerContext context)
		{
			using (StreamReader reader = new StreamReader(context.Request.InputStream))
				return reader.ReadToEnd();
		}

		public void Dispose()
		{
			listener.Close();
		}
	}
}
