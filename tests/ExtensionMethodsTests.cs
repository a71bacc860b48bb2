/*
 * Checks the string, date, decimal, enum, serialization, encryption, sorting, expression,
 * transfer, directory and XPath helpers by calling each on small inputs and comparing the results.
 * The transfer facts run against an in-process LocalHttpServer. Its handler lambda records what
 * each request carried and writes the reply. The file facts work in fresh folders under the temp
 * path. Person and Address are Serializable so the same types serve the XML, binary, sorting and
 * condition facts.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Xml;
using Melvimex.ExtensionMethods;
using Xunit;

namespace Melvimex.Tests
{
	public class ExtensionMethodsTests
	{
		/// <summary>
		/// Blue has no Description, so its text falls back to the member name. EnumList orders by
		/// that text, which puts Green, value 2, first.
		/// </summary>
		public enum Colour
		{
			[Description("Bright red")] Red,
			Blue,
			[Description("Apple green")] Green,
		}

		/// <summary>
		/// A byte-based flags enum whose None member is left out by EnumList(false), as the last
		/// enum assertion expects.
		/// </summary>
		[Flags]
		public enum Days : byte
		{
			None = 0,
			Monday = 1,
			Tuesday = 2,
		}

		/// <summary>
		/// Serializable so BinaryFormatter accepts it. The nested Address and the
		/// List&lt;string&gt; test that deep values round-trip.
		/// </summary>
		[Serializable]
		public class Person
		{
			public string Name { get; set; }
			public int Age { get; set; }
			public Address Home { get; set; }
			public List<string> Tags { get; set; }
		}

		[Serializable]
		public class Address
		{
			public string City { get; set; }
		}

		/// <summary>
		/// A GUID in N form gives each call its own folder under the temp path, so facts do not
		/// share files. Nothing deletes the folder.
		/// </summary>
		private static string TempDir()
		{
			string dir = Path.Combine(Path.GetTempPath(), "melvimex-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			return dir;
		}

		[Fact]
		public void StringHelpers()
		{
			// Each word is capitalised and the double space collapses to one. The Mc prefix also
			// capitalises the letter after it.
			Assert.Equal("McDonald Smith", "mcdonald  SMITH".ToProperCase());
			// A letter after an apostrophe, or after a hyphen as in the next line, is capitalised
			// like a word start.
			Assert.Equal("O'Neill O'Reilly", "o'neill O'REILLY".ToProperCase());
			Assert.Equal("Smith-Jones Ann-Marie", "smith-JONES ann-marie".ToProperCase());
			// Mac counts as a prefix too, while the mc inside Lemcke does not.
			Assert.Equal("McIntyre MacLeod Lemcke", "mcintyre macleod lemcke".ToProperCase());
			// With true, an all-capitals word such as NASA is kept as written.
			Assert.Equal("NASA Rocket", "NASA rocket".ToProperCase(true));
			Assert.Equal("0412345678", "(04) 1234-5678".RemoveNonNumeric());
			Assert.Equal("Hello world", "<p>Hello <b>world</b></p>".StripHtml());
			// Tags are removed first, then the text is cut to five characters and an ellipsis is
			// added.
			Assert.Equal("Hello...", "<p>Hello world</p>".GetSummary(5));
			Assert.Equal("abc", "  abc ".TrimToNull());
			Assert.Null("   ".TrimToNull());
			// Whitespace counts as empty here, so the fallback is returned.
			Assert.Equal("alt", " ".IfNullOrEmpty("alt"));
			Assert.Equal("cba", "abc".Reverse());
			Assert.Equal("Creme brulee", "Crème brûlée".RemoveDiacritics());
			Assert.Equal("900150983cd24fb0d6963f7d28e17f72", "abc".MD5());
			Assert.True("Hello World".ContainsInsensitive("WORLD"));
			// Splits on CRLF and on <br />, trims each piece and drops the empty ones.
			Assert.Equal(new List<string> { "one", "two" }, "one\r\n two <br />".ToLines(true));
			// Keeps only characters from the allowed set. With true the match ignores case, so
			// lowercase a and b remain.
			Assert.Equal("ab", "aXbY".LimitCharacters("AB", true));
			// Plus decodes to a space and %26 to an ampersand.
			Assert.Equal("a b&c", "a+b%26c".UrlDecode());
			Assert.Equal("1", "a=1&b=2".ParseQueryString()["a"]);
			// Each non-space character becomes a decimal character reference, while the space
			// stays as it is.
			Assert.Equal("&#65; &#66;", "A B".ToHtmlNumberedString());
			Assert.Equal(new DateTime(2024, 5, 1), "2024-05-01".ToDateTime("yyyy-MM-dd"));
		}

		[Fact]
		public void ObjectToXmlAndBack()
		{
			Person p = new Person { Name = "Ana", Age = 30, Home = new Address { City = "Perth" }, Tags = new List<string> { "a", "b" } };
			string xml = p.ToXml();
			// The XML declaration names utf-8 as its encoding.
			Assert.Contains("utf-8", xml);
			Person back = xml.ToObjectFromXml<Person>();
			Assert.Equal("Ana", back.Name);
			Assert.Equal("Perth", back.Home.City);
			Assert.Equal(new[] { "a", "b" }, back.Tags);
			// The Type overload returns object, hence the cast.
			Assert.Equal(30, ((Person)xml.ToObjectFromXml(typeof(Person))).Age);
			// An empty string is refused with ArgumentException.
			Assert.Throws<ArgumentException>(() => "".ToObjectFromXml<Person>());
		}

		[Fact]
		public void Base64BackToObject()
		{
			using (MemoryStream ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, new Person { Name = "Bo", Age = 4, Home = new Address { City = "Perth" }, Tags = new List<string> { "kid" } });
				// The serialized bytes travel as Base64 text and decode back into a Person with
				// its Address and list intact.
				Person back = Convert.ToBase64String(ms.ToArray()).ToObjectFromBase64<Person>();
				Assert.Equal("Bo", back.Name);
				Assert.Equal(4, back.Age);
				Assert.Equal("Perth", back.Home.City);
				Assert.Equal(new[] { "kid" }, back.Tags);
			}
			// Data of a type that the asked-for type does not hold is refused.
			using (MemoryStream ms = new MemoryStream())
			{
				new BinaryFormatter().Serialize(ms, new Version(1, 2));
				Assert.Throws<SerializationException>(() => Convert.ToBase64String(ms.ToArray()).ToObjectFromBase64(typeof(Person)));
			}
		}

		[Fact]
		public void EncryptAndDecrypt()
		{
			// Both the password and the salt go into the call. The result differs from the input
			// and decrypts with the same pair, while a wrong password throws.
			string secret = "plain text".Encrypt("pass", "salt value");
			Assert.NotEqual("plain text", secret);
			Assert.Equal("plain text", secret.Decrypt("pass", "salt value"));
			Assert.ThrowsAny<Exception>(() => secret.Decrypt("wrong", "salt value"));
		}

		[Fact]
		public void DateHelpers()
		{
			// 15 February 2024 is a Thursday in a leap year. The month ends on the 29th, and its
			// Sunday-to-Saturday week runs from the 11th to the 17th.
			DateTime d = new DateTime(2024, 2, 15, 13, 45, 10);
			Assert.Equal(new DateTime(2024, 2, 1), d.FirstDayOfMonth());
			Assert.Equal(new DateTime(2024, 2, 29), d.LastDayOfMonth());
			Assert.Equal(new DateTime(2024, 2, 11), d.FirstDayOfWeek());
			Assert.Equal(new DateTime(2024, 2, 17), d.LastDayOfWeek());
			Assert.Equal(new DateTime(2024, 2, 15), d.DateOnly());
			// TimeOnly keeps the time of day on the fixed date 1 January 2000.
			Assert.Equal(new DateTime(2000, 1, 1, 13, 45, 10), d.TimeOnly());
			// End of day is the last whole millisecond, 23:59:59.999.
			Assert.Equal(new DateTime(2024, 2, 15, 23, 59, 59, 999), d.GetEndOfDay());
			// Weeks follow ISO 8601: they start on Monday, and week 1 holds the first Thursday. So
			// 2 January 2021 falls in week 53 of 2020, and 31 December 2019 in week 1 of 2020.
			Assert.Equal(7, d.WeekOfYear());
			Assert.Equal(53, new DateTime(2021, 1, 2).WeekOfYear());
			Assert.Equal(1, new DateTime(2019, 12, 31).WeekOfYear());
			Assert.True(d.IsDateEqual(new DateTime(2024, 2, 15)));
			Assert.True(new DateTime(2024, 2, 17).IsWeekend());
			Assert.True(d.IsWeekDay());
			// A null date gives the fallback text instead of a formatted value.
			Assert.Equal("n/a", ((DateTime?)null).ToString("d", "n/a"));
			// en-AU writes day, month, then year.
			Assert.Equal("15/02/2024", d.ToShortDate("en-AU"));
		}

		[Fact]
		public void DecimalRounding()
		{
			// Both midpoints round to the even digit: 2.345 becomes 2.34 and 1.015 becomes 1.02.
			Assert.Equal(2.34m, 2.345m.RoundDecimalPoints(2));
			Assert.Equal(1.02m, 1.015m.RoundToTwoDecimalPoints());
		}

		[Fact]
		public void EnumDescriptionsAndList()
		{
			Assert.Equal("Bright red", Colour.Red.Description());
			Assert.Equal("Blue", Colour.Blue.Description());
			EnumList<Colour> list = new EnumList<Colour>();
			Assert.Equal(new[] { "Apple green", "Blue", "Bright red" }, list.Select(i => i.Text));
			Assert.Equal(Colour.Green, list.FindDescription("Apple green"));
			Assert.Equal(Colour.Blue, list.FindValue("Blue"));
			Assert.Equal(2, list[0].ValueInt);
			Assert.Equal(new[] { "Monday", "Tuesday" }, new EnumList<Days>(false).Select(i => i.Text));
		}

		[Fact]
		public void SortByPropertyName()
		{
			Person[] people = { new Person { Name = "b", Age = 2 }, new Person { Name = "a", Age = 3 }, new Person { Name = "c", Age = 1 } };
			// The property name and an optional DESC are given in one string.
			Assert.Equal(new[] { "a", "b", "c" }, people.Sort("Name").Select(p => p.Name));
			Assert.Equal(new[] { 3, 2, 1 }, people.Sort("Age DESC").Select(p => p.Age));
			// An empty sort expression returns the same array instance.
			Assert.Same(people, people.Sort(""));
			// With an explicit order the name must match the property's case, so "name" is
			// refused.
			Assert.Throws<ArgumentException>(() => people.Sort("name", SortOrderType.Ascending));
		}

		[Fact]
		public void WhereConditionMatchingAndCombining()
		{
			Person ana = new Person { Name = "Ana", Age = 30, Home = new Address { City = "Perth" } };
			Person bob = new Person { Name = "Bob", Age = 17, Home = new Address { City = "Darwin" } };

			// Each condition compares a property path with a constant. Home.City walks through the
			// nested Address.
			var adult = new WhereCondition<Person, int>("Age", ComparisonOperatorTypes.GreaterThanOrEqual, 18);
			var startsB = new WhereCondition<Person, string>("Name", StringOperatorTypes.StartsWith, "B");
			var inPerth = new WhereCondition<Person, string>("Home.City", StringOperatorTypes.Equals, "Perth");
			var containsN = new WhereCondition<Person, string>("Name", StringOperatorTypes.Contains, "n");

			Assert.True(adult.Matches(ana));
			Assert.False(adult.Matches(bob));
			Assert.True(startsB.Matches(bob));
			Assert.True(inPerth.Matches(ana));
			Assert.True(containsN.Matches(ana));

			// OrElse matches Ana as an adult and Bob by his leading B.
			var either = WhereCondition<Person>.Combine(adult, ConditionalOperatorTypes.OrElse, startsB);
			Assert.True(either.Matches(ana) && either.Matches(bob));
			// AndAlso needs all three conditions, and Bob fails the age test.
			var both = WhereCondition<Person>.Combine(adult, ConditionalOperatorTypes.AndAlso, inPerth, containsN);
			Assert.True(both.Matches(ana));
			Assert.False(both.Matches(bob));
			var xor = WhereCondition<Person>.Combine(adult, ConditionalOperatorTypes.ExclusiveOr, inPerth);
			// ExclusiveOr is false for Ana because she is both adult and in Perth.
			Assert.False(xor.Matches(ana));

			// The combined tree is a valid lambda over the shared parameter.
			var compiled = (Func<Person, bool>)both.LambdaExpr.Compile();
			// The compiled delegate filters the pair down to Ana alone.
			Assert.Equal(new[] { ana }, new[] { ana, bob }.Where(compiled));
			// An unknown property fails when the condition is built, with ArgumentNullException.
			Assert.Throws<ArgumentNullException>(() => new WhereCondition<Person, int>("Missing", ComparisonOperatorTypes.Equals, 1));
		}

		[Fact]
		public void DownloadFileWithProgressAndCancel()
		{
			// 20000 bytes in a repeating 0 to 255 pattern, so the saved file can be compared byte
			// for byte.
			byte[] content = Enumerable.Range(0, 20000).Select(i => (byte)i).ToArray();
			string dir = TempDir();
			using (LocalHttpServer server = new LocalHttpServer(c => LocalHttpServer.Write(c, content)))
			{
				List<float> progress = new List<float>();
				string path = Path.Combine(dir, "a.bin");
				// PercentComplete is reported as a fraction that starts at 0 and ends at 1.
				FileTransferResponse r = ((HttpWebRequest)WebRequest.Create(server.Url + "file")).DownloadFile(path, (s, e) => progress.Add(e.PercentComplete));
				Assert.Equal(200, r.StatusCode);
				Assert.False(r.Cancelled);
				Assert.Equal(content, File.ReadAllBytes(path));
				Assert.Equal(20000, r.TotalLength);
				Assert.Equal(0f, progress.First());
				Assert.Equal(1f, progress.Last());

				// Setting Cancel once any bytes have arrived stops the transfer early and marks
				// the response Cancelled.
				FileTransferResponse cancelled = ((HttpWebRequest)WebRequest.Create(server.Url + "file")).DownloadFile(Path.Combine(dir, "b.bin"), (s, e) => e.Cancel = e.CompletedLength > 0);
				Assert.True(cancelled.Cancelled);
				Assert.True(cancelled.CompletedLength < 20000);
			}

			string source = Path.Combine(dir, "source.txt");
			File.WriteAllText(source, "from a file url");
			// A file URI goes through the same download path. 15 is the length of the source text.
			FileTransferResponse f = WebRequest.Create(new Uri(source)).DownloadFile((ICredentials)null, null, Path.Combine(dir, "copy.txt"));
			Assert.Equal("from a file url", File.ReadAllText(Path.Combine(dir, "copy.txt")));
			Assert.Equal(15, f.CompletedLength);
		}

		[Fact]
		public void UploadFiles()
		{
			string dir = TempDir();
			string pdf = Path.Combine(dir, "report.pdf");
			string txt = Path.Combine(dir, "notes.txt");
			// The PDF is 13 leading characters plus 9987 of filler, 10000 bytes. The text file is
			// 10 plus 5990, 6000 bytes, so 16000 in all.
			File.WriteAllText(pdf, "%PDF-1.4 data" + new string('x', 9987));
			File.WriteAllText(txt, "some notes" + new string('y', 5990));
			string received = null, contentType = null, header = null;
			using (LocalHttpServer server = new LocalHttpServer(c =>
			{
				contentType = c.Request.ContentType;
				header = c.Request.Headers["X-Test"];
				received = LocalHttpServer.ReadBody(c);
				LocalHttpServer.Write(c, Encoding.UTF8.GetBytes("stored"));
			}))
			{
				// MimeHelperType.List finds application/pdf from the file extension. The
				// NameValueCollection entries go out as request headers.
				FileTransferResponse one = ((HttpWebRequest)WebRequest.Create(server.Url)).UploadFile(new FileUploadInfo(pdf, "upload1", MimeHelperType.List), new System.Collections.Specialized.NameValueCollection { { "X-Test", "yes" } });
				Assert.Equal(200, one.StatusCode);
				Assert.Equal("yes", header);
				Assert.StartsWith("multipart/form-data; boundary=", contentType);
				Assert.Contains("name=\"upload1\"; filename=\"report.pdf\"\r\nContent-Type: application/pdf\r\n\r\n%PDF-1.4 dataxx", received);

				long responseBytes = 0;
				List<long> uploaded = new List<long>();
				FileTransferResponse two = ((HttpWebRequest)WebRequest.Create(server.Url)).UploadFiles(
					new List<FileUploadInfo> { new FileUploadInfo(pdf, "a", "application/pdf"), new FileUploadInfo(txt, "b", "text/plain") },
					(s, e) => uploaded.Add(e.CompletedLength), (s, e) => responseBytes = e.CompletedLength);
				// Progress counts file bytes only, in 4096-byte steps. The PDF gives 0, 4096, 8192
				// and 10000, then 10000 again as the text file starts, then 14096 and 16000.
				Assert.Equal(new long[] { 0, 4096, 8192, 10000, 10000, 14096, 16000 }, uploaded);
				Assert.Equal(16000, two.CompletedLength);
				// The response callback reports the six bytes of "stored".
				Assert.Equal(6, responseBytes);
				Assert.Contains("name=\"b\"; filename=\"notes.txt\"\r\nContent-Type: text/plain\r\n\r\nsome notesyy", received);
				Assert.EndsWith("--\r\n", received);
			}
		}

		[Fact]
		public void ByteSizesForDisplay()
		{
			// Sizes scale by 1024 per unit: 1536 is 1.5 KB, 1024 cubed is exactly 1 GB, and a
			// negative size keeps its sign.
			Assert.Equal("1.5 KB", WebRequestHelpers.FormatBytes(1536));
			Assert.Equal("1 GB", WebRequestHelpers.FormatBytes(1024d * 1024 * 1024));
			Assert.Equal("-3 MB", WebRequestHelpers.FormatBytes(-3 * 1024 * 1024));
		}

		[Fact]
		public void MimeTypeFromTheList()
		{
			// The extension is matched regardless of case. An unknown extension gives
			// application/unknown.
			Assert.Equal("application/pdf", MimeTypeHelper.FindMimeType("c:/docs/Report.PDF", MimeHelperType.List));
			Assert.Equal("image/png", MimeTypeHelper.FindMimeTypeFromList("a.png"));
			Assert.Equal("application/unknown", MimeTypeHelper.FindMimeTypeFromList("a.nothing"));
		}

		[Fact]
		public void ReverseDnsWithTimeout()
		{
			// Only the first label is compared, since the resolved name may carry a domain after
			// localhost.
			Assert.Equal("localhost", NetHelpers.GetReverseDNS(IPAddress.Loopback, 5000).Split('.')[0]);
			// A string that is not an IP address comes back unchanged.
			Assert.Equal("not an ip", NetHelpers.GetReverseDNS("not an ip", 2000));
		}

		[Fact]
		public void RaisingEvents()
		{
			List<string> calls = new List<string>();
			EventHandler<EventArgs> handler = (s, e) => calls.Add("one:" + s);
			handler += (s, e) => calls.Add("two:" + s);
			// Every attached handler is called in order with the given sender.
			handler.RaiseEvent("x", EventArgs.Empty);
			handler.RaiseEventOnUIThread("y", EventArgs.Empty);
			((EventHandler<EventArgs>)null).RaiseEvent("z", EventArgs.Empty);
			Assert.Equal(new[] { "one:x", "two:x", "one:y", "two:y" }, calls);
		}

		[Fact]
		public void CopyingADirectoryTree()
		{
			string source = TempDir(), dest = Path.Combine(TempDir(), "out");
			Directory.CreateDirectory(Path.Combine(source, "sub", "deeper"));
			File.WriteAllText(Path.Combine(source, "a.txt"), "a");
			File.WriteAllText(Path.Combine(source, "sub", "deeper", "b.txt"), "b");
			// With true the whole tree is copied, and the missing folders under the destination
			// are created.
			new DirectoryInfo(source).CopyTo(dest, true);
			Assert.Equal("b", File.ReadAllText(Path.Combine(dest, "sub", "deeper", "b.txt")));
			string flat = Path.Combine(TempDir(), "flat");
			// With false only the top-level files are copied, and sub is not created.
			new DirectoryInfo(source).CopyTo(flat, false);
			Assert.True(File.Exists(Path.Combine(flat, "a.txt")));
			Assert.False(Directory.Exists(Path.Combine(flat, "sub")));
			Assert.Throws<DirectoryNotFoundException>(() => new DirectoryInfo(Path.Combine(source, "none")).CopyTo(flat, true));
		}

		[Fact]
		public void XPathTextWithFallback()
		{
			XmlDocument doc = new XmlDocument();
			// The m prefix resolves in XPath only because the manager maps it to urn:m.
			doc.LoadXml("<r xmlns:m='urn:m'><m:a>text</m:a><b/></r>");
			XmlNamespaceManager ns = new XmlNamespaceManager(doc.NameTable);
			ns.AddNamespace("m", "urn:m");
			Assert.Equal("text", doc.GetNodeInnerText("/r/m:a", ns, "none"));
			// An empty element, a missing node and an invalid expression all return the fallback
			// instead of throwing.
			Assert.Equal("none", doc.GetNodeInnerText("/r/b", ns, "none"));
			Assert.Equal("none", doc.GetNodeInnerText("/r/c", ns, "none"));
			Assert.Equal("none", doc.GetNodeInnerText("/r/[", ns, "none"));
		}
	}
}
