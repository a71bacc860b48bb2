/*
 * Tests the whois client against a local whois server on port 43 that reads a domains file, and
 * tests the web client's cookies and timeout against the local HTTP server. Whois keeps its server
 * list and timeout in static state: Initialize loads a list, and the lookups that follow use it.
 * For that reason the order of calls in the first test matters.
 */
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Melvimex.Net;
using Xunit;

namespace Melvimex.Tests
{
	public class NetTests
	{
		private static WhoisServer.Server StartWhoisServer()
		{
			return new WhoisServer.Server(43, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "domains.txt"));
		}

		[Fact]
		public void WhoisLookupsThroughTheServerList()
		{
			using (StartWhoisServer())
			{
				// The default list beside the assembly names the .au registry's server, which the
				// hosts-file line points at the stand-in.
				Whois.Initialize();
				WhoisResponse listed = Whois.WhoisLookup("melvimex.com.au");
				Assert.Equal("whois.auda.org.au", listed.LookupUri);
				Assert.Equal("Local Names Registrar", listed.Registrar);
				// A list file that does not exist throws FileNotFoundException; the next line
				// loads a real list before any further lookup.
				Assert.Throws<FileNotFoundException>(() => Whois.Initialize("missing.txt", true));

				Whois.Initialize("whois-servers.txt", true);
				WhoisResponse taken = Whois.WhoisLookup("example.com");
				Assert.True(taken.Successful);
				Assert.True(taken.IsRegistered);
				// This list sends .com lookups to the loopback server, and LookupUri reports the
				// host that was asked.
				Assert.Equal("127.0.0.1", taken.LookupUri);
				Assert.Equal("Example Registrar Pty Ltd", taken.Registrar);
				Assert.Equal("Example Holdings", taken.Registrant);
				Assert.Equal("1995-08-14T04:00:00Z", taken.CreatedDate);
				Assert.Equal("2024-08-14T07:01:34Z", taken.UpdatedDate);
				Assert.Equal("2025-08-13T04:00:00Z", taken.ExpiresDate);
				Assert.Equal("A.IANA-SERVERS.NET", taken.NameServer1);
				Assert.Equal("B.IANA-SERVERS.NET", taken.NameServer2);
				Assert.Contains("Status: clientTransferProhibited", taken.ToString());

				WhoisResponse au = Whois.WhoisLookup("melvimex.com.au");
				Assert.Equal("Local Names Registrar", au.Registrar);
				Assert.Equal("2023-03-02T00:00:00Z", au.UpdatedDate);

				// A name the server does not know still counts as a successful query, only
				// unregistered, with no registrar parsed.
				WhoisResponse free = Whois.WhoisLookup("no-such-name-here.com");
				Assert.True(free.Successful);
				Assert.False(free.IsRegistered);
				Assert.Null(free.Registrar);
			}

			// Once the server is disposed, the lookup fails without throwing: Successful is false,
			// LookupUri still names the host that was tried, and ErrorMessage is set.
			WhoisResponse down = Whois.WhoisLookup("example.com");
			Assert.False(down.Successful);
			Assert.Equal("127.0.0.1", down.LookupUri);
			Assert.NotNull(down.ErrorMessage);
			Assert.Throws<ArgumentException>(() => Whois.ServerTimeout = 0);
		}

		[Fact]
		public void WebClientExKeepsCookiesAndTimesOut()
		{
			string seenCookie = null;
			using (LocalHttpServer server = new LocalHttpServer(c =>
			{
				// The slow path sleeps 1500 ms, three times the client's 500 ms timeout, so that
				// request must end in a Timeout WebException.
				if (c.Request.Url.AbsolutePath == "/slow") Thread.Sleep(1500);
				seenCookie = c.Request.Headers["Cookie"];
				c.Response.AppendCookie(new Cookie("session", "abc123", "/"));
				LocalHttpServer.Write(c, Encoding.UTF8.GetBytes("hello " + c.Request.Url.AbsolutePath));
			}))
			using (WebClientEx client = new WebClientEx(500))
			{
				Assert.Equal("hello /first", client.DownloadString(server.Url + "first"));
				// The first request sends no cookie; the cookie set in its response comes back on
				// the second request, so the client keeps cookies between calls.
				Assert.Null(seenCookie);
				Assert.Equal("hello /second", client.DownloadString(server.Url + "second"));
				Assert.Equal("session=abc123", seenCookie);
				Assert.Equal(WebExceptionStatus.Timeout, Assert.Throws<WebException>(() => client.DownloadString(server.Url + "slow")).Status);
			}
		}
	}
}
