using System;
using System.IO;
using System.Net;
using Melvimex.ExtensionMethods;

namespace Melvimex.Example
{
	/// <summary>
	/// Calls the Melvimex libraries the way a caller would and prints what comes back.
	/// </summary>
	public static class Program
	{
		public static int Main(string[] args)
		{
			ExtensionMethods();
			return 0;
		}

		private static void ExtensionMethods()
		{
			Console.WriteLine("== 004 ExtensionMethods");
			Console.WriteLine("Proper case: " + "mcdonald  SMITH".ToProperCase());
			string secret = "a secret".Encrypt("pass", "salt value");
			Console.WriteLine("Encrypted: " + secret + " -> " + secret.Decrypt("pass", "salt value"));
			Console.WriteLine("Week of 2024-02-15: " + new DateTime(2024, 2, 15).WeekOfYear());
			Console.WriteLine("1 GiB: " + WebRequestHelpers.FormatBytes(1024d * 1024 * 1024));
			Console.WriteLine("MIME of report.pdf: " + MimeTypeHelper.FindMimeType("report.pdf", MimeHelperType.List));
			var https = new WhereCondition<Uri, int>("Port", ComparisonOperatorTypes.Equals, 443);
			Console.WriteLine("https port matches: " + https.Matches(new Uri("https://example.org/")));
			string source = Path.GetTempFileName();
			File.WriteAllText(source, "downloaded through file://");
			string saved = source + ".copy";
			FileTransferResponse download = WebRequest.Create(new Uri(source)).DownloadFile((ICredentials)null, null, saved);
			Console.WriteLine("Download: " + download.CompletedLengthString + " -> " + File.ReadAllText(saved));
			Console.WriteLine("As XML: " + new DateRange { From = new DateTime(2024, 1, 1), To = new DateTime(2024, 12, 31) }.ToXml().Length + " characters");
		}

		public class DateRange
		{
			public DateTime From { get; set; }
			public DateTime To { get; set; }
		}
	}
}
